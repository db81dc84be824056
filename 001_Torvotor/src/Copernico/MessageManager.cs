/*
 * Sends message objects to named broker topics and feeds a topic's messages back to a callback.
 * Publish serializes a message with its own Write into a bytes message that also carries the
 * message's class name. Subscribe's handler rebuilds the object from that name and Read. Both go
 * through getSession, which lazily opens one connection and session under a lock. It replaces them
 * whenever the computed broker URI changes.
 */
using System;
using System.IO;
using System.Text;
using Apache.NMS;
using Torvotor.Common.Logging;
using Torvotor.Copernico.Message;
using Torvotor.Copernico.Nms;
using Torvotor.Core.Service.Impl;

namespace Torvotor.Copernico
{
    /// <summary>
    /// Publishes Copernico messages on NMS topics and hands a topic's messages to its subscribers.
    /// The instance's broker is the one the settings server.address and nms.port name, read at
    /// each call.
    /// </summary>
    public class MessageManager
    {
        /// <summary>
        /// Carries the full type name that read uses to choose the class to instantiate.
        /// </summary>
        private const string MessageClassProperty = "CopernicoMessageClass";

        private static readonly MessageManager instance = new MessageManager();

        private readonly object sync = new object();
        private readonly string brokerAddress;
        /// <summary>
        /// URI of the open connection. It is null until the first connect, so the first getSession
        /// call always connects.
        /// </summary>
        private string brokerUri;
        private IConnection connection;
        private ISession session;

        private MessageManager()
        {
        }

        /// <summary>
        /// A manager of its own on the broker at the address (host:port), for a program that is
        /// not the app and has no settings.
        /// </summary>
        public MessageManager(string brokerAddress)
        {
            this.brokerAddress = brokerAddress;
        }

        public static MessageManager Instance
        {
            get { return instance; }
        }

        public void Publish(BaseCEMessage message, string topic)
        {
            byte[] body;
            using (MemoryStream stream = new MemoryStream())
            {
                // The writer is closed before ToArray so its output is flushed. leaveOpen keeps
                // the stream usable for that copy.
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
                {
                    message.Write(writer);
                }
                body = stream.ToArray();
            }
            ISession current = getSession();
            IBytesMessage nmsMessage = current.CreateBytesMessage(body);
            nmsMessage.Properties[MessageClassProperty] = message.GetType().FullName;
            using (IMessageProducer producer = current.CreateProducer(current.GetTopic(topic)))
            {
                producer.Send(nmsMessage);
            }
            ApplicationLogging.LogDebug("MessageManager :: Published on {0}: {1}", topic, message);
        }

        /// <summary>
        /// The listener gets each message published on the topic until the returned
        /// subscription is disposed.
        /// </summary>
        public IDisposable Subscribe(string topic, Action<BaseCEMessage> listener)
        {
            ISession current = getSession();
            IMessageConsumer consumer = current.CreateConsumer(current.GetTopic(topic));
            consumer.Listener += nmsMessage =>
            {
                // Failures in reading the message or in the listener are logged here instead of
                // propagating to the broker client.
                try
                {
                    listener(read((IBytesMessage)nmsMessage));
                }
                catch (Exception ex)
                {
                    ApplicationLogging.LogError("MessageManager :: Error handling a message of " + topic, ex);
                }
            };
            // The consumer itself is the subscription, and disposing it stops delivery.
            return consumer;
        }

        private static BaseCEMessage read(IBytesMessage nmsMessage)
        {
            // Only types in BaseCEMessage's assembly resolve, an unknown name throws, and the type
            // needs a public parameterless constructor. Read must consume the fields in the order
            // Write produced them.
            Type type = typeof(BaseCEMessage).Assembly.GetType((string)nmsMessage.Properties[MessageClassProperty], true);
            BaseCEMessage message = (BaseCEMessage)Activator.CreateInstance(type);
            using (BinaryReader reader = new BinaryReader(new MemoryStream(nmsMessage.Content), Encoding.UTF8))
            {
                message.Read(reader);
            }
            return message;
        }

        private ISession getSession()
        {
            string uri = brokerAddress != null ? "tcp://" + brokerAddress : String.Format("tcp://{0}:{1}",
                AppSettingsService.Instance.GetSafeSetting("server.address", ""), AppSettingsService.Instance.GetSafeSetting("nms.port", ""));
            lock (sync)
            {
                // A changed URI opens a new connection, and the old one is disposed only after the
                // new session exists. A failed connect therefore leaves the previous connection,
                // session and URI in place, and the next call tries again.
                if (uri != brokerUri)
                {
                    try
                    {
                        IConnection newConnection = new ConnectionFactory(uri).CreateConnection();
                        newConnection.Start();
                        session = newConnection.CreateSession();
                        if (connection != null)
                        {
                            connection.Dispose();
                        }
                        connection = newConnection;
                        brokerUri = uri;
                        ApplicationLogging.LogInfo("MessageManager :: Connected to {0}", uri);
                    }
                    catch (NMSException ex)
                    {
                        throw new CopernicoNmsException("MessageManager :: Cannot connect to " + uri, ex);
                    }
                }
                return session;
            }
        }
    }
}
