// Stand-in for the Torvotor back-end server, a server that commands other machines and is not
// rebuilt. It keeps its rows in data.json in its folder (a user can edit them), answers a device's
// sync request with those rows as model updates, prints and keeps in received/ what devices send,
// applies to its rows what changes them (a worker's columns, a finished order),
// and on command pushes a work order, a call or a text message to a worker's device. It plays the
// other workers' phones in calls: over the app's signalling (the session's topic) their IceLink
// conferences join a call they place or answer, and leave it on a hang-up. It listens on the
// in-process broker at its own address (Address and NmsPort in data.json), never through the
// phone's settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using FM.IceLink;
using FM.IceLink.WebRTC;
using Torvotor.Copernico;
using Torvotor.Copernico.Message;
using Torvotor.Copernico.Message.Impl;
using Torvotor.Core.Facade.Dto;
using Torvotor.Core.Service.ModelUpdater.Dto;

namespace TorvotorServer
{
    public class Server
    {
        class Data
        {
            public string Tenant { get; set; }
            public string Address { get; set; } = "127.0.0.1";
            public int NmsPort { get; set; } = 61616;
            public int HttpPort { get; set; } = 8081;
            public List<ModelUpdate> Rows { get; set; }
        }

        /// <summary>
        /// A worker's phone in a call.
        /// </summary>
        class Phone
        {
            public string SessionId;
            public Conference Conference;
            public IDisposable Signalling;
        }

        class SyncRequest
        {
            public string Login { get; set; }
            public string Password { get; set; }
            public string ReplyTo { get; set; }
        }

        readonly string folder;
        readonly MessageManager messages;
        readonly List<IDisposable> subscriptions = new List<IDisposable>();
        readonly Dictionary<string, Phone> phones = new Dictionary<string, Phone>();
        readonly HashSet<string> callers = new HashSet<string>();
        int received;

        public Server(string folder)
        {
            this.folder = folder;
            messages = new MessageManager(data.Address + ":" + data.NmsPort);
        }

        /// <summary>
        /// Read anew at each use, so edits to data.json count at once.
        /// </summary>
        Data data
        {
            get { return JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(folder, "data.json"))); }
        }

        string userTopic(string workerId)
        {
            return string.Format("torvotor.mobile.user.{0}.{1}", data.Tenant, workerId);
        }

        public void Start()
        {
            string topic = "torvotor.server." + data.Tenant;
            subscriptions.Add(messages.Subscribe(topic, onMessage));
            Console.WriteLine("server: listening on {0} at {1}:{2}", topic, data.Address, data.NmsPort);

            answerCalls();
        }

        public void Stop()
        {
            subscriptions.ForEach(subscription => subscription.Dispose());
            subscriptions.Clear();
            callers.Clear();
        }

        /// <summary>
        /// "assign &lt;work order BizId&gt;": sends the order and its route rows to the workers the
        /// routes name. "call &lt;caller worker id&gt; &lt;called worker id&gt;": a call request from
        /// one worker to another, whose phone joins the call at once; what reaches the caller afterwards
        /// is printed, and at a hang-up (the empty text of a decline) its phone leaves the call.
        /// "hangup &lt;worker id&gt;": that worker's phone leaves its call.
        /// "message &lt;worker id&gt; &lt;text&gt;": a text message to the worker.
        /// </summary>
        public void Command(string[] args)
        {
            Data current = data;
            if (args.Length == 2 && args[0] == "assign")
            {
                ModelUpdate order = current.Rows.FirstOrDefault(row => row.Table == "WORK_ORDER" && value(row, "BIZ_ID") == args[1]);
                if (order == null)
                {
                    Console.WriteLine("server: no work order " + args[1]);
                    return;
                }
                List<ModelUpdate> routes = current.Rows.Where(row => row.Table == "ROUTE_ORDERS" && value(row, "WORK_ORDER_ID") == value(order, "UNIQUE_ID")).ToList();
                foreach (string workerId in routes.Select(route => value(route, "ASSIGNED_WORKER_ID")).Distinct())
                {
                    publish(userTopic(workerId), "workorder", new List<ModelUpdate> { order }.Concat(routes).ToList(), null);
                    Console.WriteLine("server: work order {0} sent to worker {1}", args[1], workerId);
                }
            }
            else if (args.Length == 3 && args[0] == "call")
            {
                ModelUpdate caller = current.Rows.FirstOrDefault(row => row.Table == "WORKER" && value(row, "UNIQUE_ID") == args[1]);
                if (caller == null)
                {
                    Console.WriteLine("server: no worker " + args[1]);
                    return;
                }
                string sessionId = new Random().Next(1000000).ToString("D6");
                join(args[1], sessionId);
                if (callers.Add(args[1]))
                {
                    subscriptions.Add(messages.Subscribe(userTopic(args[1]), message =>
                    {
                        Console.WriteLine("server: worker {0} got {1}: '{2}'", args[1], message.Properties["CopernicoTopic"], ((TextCEMessage)message).Text);
                        if (message.Properties["CopernicoTopic"] == "conference" && ((TextCEMessage)message).Text == "")
                        {
                            hangup(args[1]);
                        }
                    }));
                }
                publish(userTopic(args[2]), "conference", new { SessionId = sessionId, WorkerId = long.Parse(args[1]),
                    WorkerName = value(caller, "NAME") + " " + value(caller, "SURE_NAME") }, null);
                Console.WriteLine("server: call {0} from worker {1} to worker {2}", sessionId, args[1], args[2]);
            }
            else if (args.Length > 2 && args[0] == "message")
            {
                TextCEMessage message = new TextCEMessage(string.Join(" ", args.Skip(2)));
                message.Properties["CopernicoTopic"] = "message";
                messages.Publish(message, userTopic(args[1]));
                Console.WriteLine("server: message sent to worker " + args[1]);
            }
            else if (args.Length == 2 && args[0] == "hangup")
            {
                if (!hangup(args[1]))
                {
                    Console.WriteLine("server: worker {0}'s phone is in no call", args[1]);
                }
            }
            else
            {
                Console.WriteLine("server: commands: assign <work order BizId>, call <caller worker id> <called worker id>, message <worker id> <text>, hangup <worker id>");
            }
        }

        void onMessage(BaseCEMessage message)
        {
            string topic = message.Properties["CopernicoTopic"];
            string text = ((TextCEMessage)message).Text;
            Directory.CreateDirectory(Path.Combine(folder, "received"));
            File.WriteAllText(Path.Combine(folder, "received", string.Format("{0:yyyyMMdd-HHmmss}-{1}-{2}.json", DateTime.Now, ++received, topic)), text);
            Console.WriteLine("server: received {0}: {1}", topic, text.Length > 200 ? text.Substring(0, 200) + "..." : text);
            if (topic == "sync")
            {
                synchronize(JsonSerializer.Deserialize<SyncRequest>(text));
            }
            else if (topic == "worker.update" || topic == "workorder.finished")
            {
                apply(topic, JsonDocument.Parse(text).RootElement);
            }
        }

        /// <summary>
        /// Applies to its rows, in data.json, what changes them: a worker's columns (profile,
        /// password, block), or a finished order's status.
        /// </summary>
        void apply(string topic, JsonElement content)
        {
            Data current = data;
            ModelUpdate row;
            if (topic == "worker.update")
            {
                row = current.Rows.FirstOrDefault(r => r.Table == "WORKER" && value(r, "BIZ_ID") == content.GetProperty("BIZ_ID").GetString());
                foreach (JsonProperty column in row == null ? Enumerable.Empty<JsonProperty>() : content.EnumerateObject())
                {
                    row.Values[column.Name] = column.Value.GetString();
                }
            }
            else
            {
                row = current.Rows.FirstOrDefault(r => r.Table == "WORK_ORDER" && value(r, "BIZ_ID") == content.GetProperty("OrderKey").GetString());
                if (row != null)
                {
                    row.Values["STATUS"] = "FINISHED";
                }
            }
            if (row != null)
            {
                File.WriteAllText(Path.Combine(folder, "data.json"), JsonSerializer.Serialize(current,
                    new JsonSerializerOptions { WriteIndented = true, IndentSize = 1, DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
                Console.WriteLine("server: {0} {1} updated", row.Table, value(row, "BIZ_ID"));
            }
        }

        void synchronize(SyncRequest request)
        {
            List<ModelUpdate> rows = data.Rows;
            // Media lie in this folder and are served over HTTP (ServeMedia); the device downloads them from their URL.
            foreach (ModelUpdate media in rows.Where(row => row.Table == "ENTITY_MEDIA"))
            {
                media.Values["URL"] = new Uri(new Uri(httpPrefix), value(media, "URL")).AbsoluteUri;
            }
            bool known = rows.Any(row => row.Table == "WORKER" && string.Equals(value(row, "LOGIN"), request.Login, StringComparison.OrdinalIgnoreCase)
                && value(row, "PASSWORD") == request.Password);
            SynchronizeResponseCode code = known ? SynchronizeResponseCode.CompletedSuccessfully : SynchronizeResponseCode.UnableAuthenticateUser;
            publish(request.ReplyTo, "sync", known ? rows : new List<ModelUpdate>(), code.ToString());
            Console.WriteLine("server: sync for {0}: {1}, {2} rows", request.Login, code, known ? rows.Count : 0);
        }

        /// <summary>
        /// Where media are served: data.json's Address and HttpPort.
        /// </summary>
        string httpPrefix
        {
            get { return string.Format("http://{0}:{1}/", data.Address, data.HttpPort); }
        }

        /// <summary>
        /// Serves the files of media/ over HTTP on this machine at httpPrefix, printing each request;
        /// a sync gives each media row its URL there.
        /// </summary>
        public void ServeMedia()
        {
            string prefix = httpPrefix, media = Path.Combine(Path.GetFullPath(folder), "media") + Path.DirectorySeparatorChar;
            System.Net.HttpListener listener = new System.Net.HttpListener();
            listener.Prefixes.Add(prefix);
            try
            {
                listener.Start();
            }
            catch (System.Net.HttpListenerException e)
            {
                Console.WriteLine("server: cannot serve media at {0}: {1}", prefix, e.Message);
                return;
            }
            Console.WriteLine("server: serving media at " + prefix + "media/");
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (true)
                {
                    System.Net.HttpListenerContext context = await listener.GetContextAsync();
                    string path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                    bool found = path.StartsWith(media) && File.Exists(path);
                    Console.WriteLine("server: GET {0}: {1}", context.Request.Url.AbsolutePath, found ? "sent" : "not found");
                    context.Response.StatusCode = found ? 200 : 404;
                    if (found)
                    {
                        context.Response.OutputStream.Write(File.ReadAllBytes(path));
                    }
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Each worker's phone answers a call request sent to it by joining the call, unless one
        /// of these phones is in that call already (a call that the server placed).
        /// </summary>
        void answerCalls()
        {
            foreach (string workerId in data.Rows.Where(row => row.Table == "WORKER").Select(row => value(row, "UNIQUE_ID")))
            {
                subscriptions.Add(messages.Subscribe(userTopic(workerId), message =>
                {
                    if (!(message is JsonCEMessage) || message.Properties["CopernicoTopic"] != "conference")
                    {
                        return;
                    }
                    JsonElement request = JsonDocument.Parse(((JsonCEMessage)message).Text).RootElement;
                    string sessionId = request.GetProperty("SessionId").GetString();
                    lock (phones)
                    {
                        if (phones.Values.Any(phone => phone.SessionId == sessionId))
                        {
                            return;
                        }
                    }
                    JsonElement photo;
                    Console.WriteLine("server: worker {0}'s phone rings: {1}{2}", workerId, request.GetProperty("WorkerName").GetString(),
                        request.TryGetProperty("WorkerPhoto", out photo) && photo.ValueKind == JsonValueKind.String ? ", with a photo" : "");
                    join(workerId, sessionId);
                }));
            }
        }

        /// <summary>
        /// The worker's phone joins the call as the app does: it publishes its conference's
        /// candidate on the session's topic and links to each conference that publishes there later.
        /// When the other phone leaves, so does this one.
        /// </summary>
        void join(string workerId, string sessionId)
        {
            hangup(workerId);
            string topic = string.Format("torvotor.conference.{0}.{1}", data.Tenant, sessionId);
            Conference conference = new Conference(new LocalMediaStream());
            conference.OnLinkUp += peer => Console.WriteLine("server: worker {0}'s phone is linked in call {1}", workerId, sessionId);
            conference.OnLinkDown += peer =>
            {
                lock (phones)
                {
                    Phone phone;
                    if (!phones.TryGetValue(workerId, out phone) || phone.Conference != conference)
                    {
                        return;
                    }
                }
                Console.WriteLine("server: worker {0}'s phone sees the other phone leave call {1}", workerId, sessionId);
                hangup(workerId);
            };
            IDisposable signalling = messages.Subscribe(topic, message =>
            {
                string candidate = ((TextCEMessage)message).Text;
                if (candidate != conference.Candidate)
                {
                    conference.Link(candidate);
                }
            });
            lock (phones)
            {
                phones[workerId] = new Phone { SessionId = sessionId, Conference = conference, Signalling = signalling };
            }
            Console.WriteLine("server: worker {0}'s phone joins call {1}", workerId, sessionId);
            TextCEMessage candidateMessage = new TextCEMessage();
            candidateMessage.Text = conference.Candidate;
            candidateMessage.Properties["CopernicoTopic"] = "conference";
            candidateMessage.Properties["CopernicoMessageType"] = "TEXT";
            messages.Publish(candidateMessage, topic);
        }

        bool hangup(string workerId)
        {
            Phone phone;
            lock (phones)
            {
                if (!phones.TryGetValue(workerId, out phone))
                {
                    return false;
                }
                phones.Remove(workerId);
            }
            phone.Signalling.Dispose();
            Console.WriteLine("server: worker {0}'s phone leaves call {1}", workerId, phone.SessionId);
            phone.Conference.Leave();
            return true;
        }

        void publish(string topic, string copernicoTopic, object content, string syncCode)
        {
            JsonCEMessage message = new JsonCEMessage();
            message.SetContent(content);
            message.Properties["CopernicoTopic"] = copernicoTopic;
            message.Properties["CopernicoMessageType"] = "JSON";
            if (syncCode != null)
            {
                message.Properties["SynchronizeResponseCode"] = syncCode;
            }
            messages.Publish(message, topic);
        }

        static string value(ModelUpdate row, string column)
        {
            string result;
            row.Values.TryGetValue(column, out result);
            return result;
        }
    }
}
