using Torvotor.Copernico;
using Torvotor.Copernico.Message.Impl;

namespace Torvotor.Core.Runtime
{
    public static class ServerChannel
    {
        /// <summary>
        /// Publishes the content as a JSON message on the server's topic; copernicoTopic says
        /// what it is (CopernicoTopic property).
        /// </summary>
        public static void Send(string copernicoTopic, object content)
        {
            JsonCEMessage message = new JsonCEMessage();
            message.SetContent(content);
            message.Properties["CopernicoTopic"] = copernicoTopic;
            message.Properties["CopernicoMessageType"] = "JSON";
            MessageManager.Instance.Publish(message, TorvotorProperties.ServerTopic);
        }
    }
}
