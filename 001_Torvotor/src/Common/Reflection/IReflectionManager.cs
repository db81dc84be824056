/*
 * Declares creating an object from a type name and reading a named property.
 */
namespace Torvotor.Common.Reflection
{
    public interface IReflectionManager
    {
        object CreateInstance(string typeName);

        object GetProperty(object instance, string name);
    }
}
