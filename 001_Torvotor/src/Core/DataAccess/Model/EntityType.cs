/*
 * Names four kinds of entity: customer, site, installation and work order.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public enum EntityType
    {
        Customer,
        Site,
        Installation,
        WorkOrder
    }
}
