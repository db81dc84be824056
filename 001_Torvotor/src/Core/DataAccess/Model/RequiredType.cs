/*
 * Whether a task-data field must be filled; parsed from text ignoring case.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public enum RequiredType
    {
        No,
        Yes
    }
}
