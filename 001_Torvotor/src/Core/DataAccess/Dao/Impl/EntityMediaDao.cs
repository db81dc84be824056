/*
 * Lists the media rows stored for one entity, ordered by name, and maps each row's five columns
 * onto an EntityMedia. No match gives an empty list.
 */
#region Using

using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess.Model;

#endregion

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    internal class EntityMediaDao : IEntityMediaDao
    {
        private static readonly EntityMediaDao instance = new EntityMediaDao();

        private EntityMediaDao()
        {
        }

        public static EntityMediaDao Instance
        {
            get { return instance; }
        }

        public List<EntityMedia> GetEntityMedia(EntityType entityType, long entityId, IDbConnection connection)
        {
            List<EntityMedia> media = new List<EntityMedia>();
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                // The caller's connection is only borrowed; the command and reader are disposed
                // here.
                sqlCommand.CommandText = @"SELECT UNIQUE_ID, BIZ_ID, NAME, MIME_TYPE, URL FROM ENTITY_MEDIA
                    WHERE ENTITY_TYPE = @ENTITY_TYPE AND ENTITY_ID = @ENTITY_ID ORDER BY NAME";
                // The enum member's name is what gets matched, so ENTITY_TYPE must hold those
                // exact names. Renaming a member changes which rows match.
                SQLCommandHelper.InsertParameter(sqlCommand, "@ENTITY_TYPE", entityType.ToString(), DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@ENTITY_ID", entityId, DbType.Int64);
                using (IDataReader reader = SQLCommandHelper.ExecuteQuery(sqlCommand))
                {
                    while (reader.Read())
                    {
                        // UNIQUE_ID is read directly as an Int64, so it must be non-null.
                        media.Add(new EntityMedia
                        {
                            UniqueId = reader.GetInt64(0),
                            BizId = SQLCommandHelper.StringValue(reader, 1),
                            Name = SQLCommandHelper.StringValue(reader, 2),
                            MimeType = SQLCommandHelper.StringValue(reader, 3),
                            Url = SQLCommandHelper.StringValue(reader, 4)
                        });
                    }
                }
            }
            return media;
        }
    }
}
