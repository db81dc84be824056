/*
 * Declares a message carrying a readable and writable text body.
 */
namespace Torvotor.Copernico.Message
{
    public interface ITextCEMessage
    {
        string Text { get; set; }
    }
}
