using Newtonsoft.Json;

namespace Torvotor.App.Android.Model
{
    /// <summary>
    /// The call notice sent to the called worker as JSON: who calls and which session to join.
    /// </summary>
    public class ConferenceRequest
    {
        public string SessionId { get; set; }

        public long WorkerId { get; set; }

        public string WorkerName { get; set; }

        public byte[] WorkerPhoto { get; set; }

        public static ConferenceRequest Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<ConferenceRequest>(json);
        }
    }
}
