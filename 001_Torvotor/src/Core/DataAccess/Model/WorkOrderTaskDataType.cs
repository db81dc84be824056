/*
 * The kind of value a task-data field takes; matched to stored text ignoring case.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public enum WorkOrderTaskDataType
    {
        String,
        Integer,
        Boolean,
        Date,
        Time,
        Datetime,
        Barcode,
        DataCollection
    }
}
