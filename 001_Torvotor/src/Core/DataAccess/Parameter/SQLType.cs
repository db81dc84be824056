/*
 * How SQLParameters sends a value: as text, or parsed into a 64-bit integer.
 */
namespace Torvotor.Core.DataAccess.Parameter
{
    public enum SQLType
    {
        String,
        Int
    }
}
