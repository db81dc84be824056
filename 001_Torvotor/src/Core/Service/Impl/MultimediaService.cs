/*
 * Returns the media records stored locally for one entity, read through EntityMediaDao on a
 * connection that is opened for the call and closed before the list is returned.
 */
#region Using

using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;
using Torvotor.Core.DataAccess.Model;

#endregion

namespace Torvotor.Core.Service.Impl
{
    public class MultimediaService
    {
        private static readonly MultimediaService instance = new MultimediaService();

        private MultimediaService()
        {
        }

        public static MultimediaService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The server's files for one customer, site, installation or work order.
        /// </summary>
        public List<EntityMedia> GetEntityMediaById(EntityType entityType, long entityId)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                // The result is a List, fully built before the using block closes the connection.
                return EntityMediaDao.Instance.GetEntityMedia(entityType, entityId, connection);
            }
        }
    }
}
