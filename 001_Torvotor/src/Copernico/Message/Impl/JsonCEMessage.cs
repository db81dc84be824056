using System.Text.Json;

namespace Torvotor.Copernico.Message.Impl
{
    /// <summary>
    /// A text message whose text is an object written as JSON.
    /// </summary>
    public class JsonCEMessage : TextCEMessage
    {
        public void SetContent(object content)
        {
            Text = JsonSerializer.Serialize(content, content.GetType());
        }

        public T GetContent<T>()
        {
            return JsonSerializer.Deserialize<T>(Text);
        }
    }
}
