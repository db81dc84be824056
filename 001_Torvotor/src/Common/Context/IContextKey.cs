/*
 * Declares a key that exposes a root name and a root element property.
 */
namespace Torvotor.Common.Context
{
    public interface IContextKey
    {
        string RootName { get; }

        KeyElementProperty Root { get; }
    }
}
