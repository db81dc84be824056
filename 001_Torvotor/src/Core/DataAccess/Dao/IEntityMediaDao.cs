/*
 * Declares listing the media records attached to one entity, chosen by entity type and id.
 */
using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface IEntityMediaDao
    {
        List<EntityMedia> GetEntityMedia(EntityType entityType, long entityId, IDbConnection connection);
    }
}
