/*
 * Looks up one profile by its numeric id or its business id. Both public methods build a
 * parameterized SELECT of UNIQUE_ID, BIZ_ID, CAPTION and ACTIVE and pass it to executeQuery.
 * executeQuery reads at most the first row, maps it with loadProfile, closes the reader, and
 * returns null when nothing matches.
 */
#region Using

using System.Data;
using Torvotor.Core.DataAccess.Model;

#endregion

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    internal class ProfileDao : IProfileDao
    {
        private static readonly ProfileDao instance = new ProfileDao();

        private ProfileDao()
        {
        }

        public static ProfileDao Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// No column is null-checked, so a NULL in BIZ_ID, CAPTION or ACTIVE makes GetString or
        /// GetBoolean throw; the positions follow the SELECT order used by both callers.
        /// </summary>
        private static Profile loadProfile(IDataReader dataReader)
        {
            return new Profile
            {
                UniqueId = dataReader.GetInt64(0),
                BizId = dataReader.GetString(1),
                Caption = dataReader.GetString(2),
                Active = dataReader.GetBoolean(3)
            };
        }

        /// <summary>
        /// The reader is closed in finally even if mapping throws; the caller's using block
        /// disposes the command.
        /// </summary>
        private static Profile executeQuery(IDbCommand sql)
        {
            Profile profile = null;

            IDataReader reader = null;
            try
            {
                reader = SQLCommandHelper.ExecuteQuery(sql);
                // Rows after the first are ignored, so a BIZ_ID shared by several profiles returns
                // only the first one the database yields.
                if (reader.Read())
                {
                    profile = loadProfile(reader);
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return profile;
        }

        public Profile GetById(long profileId, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = @"SELECT UNIQUE_ID, BIZ_ID, CAPTION, ACTIVE  
                FROM PROFILE WHERE UNIQUE_ID = @UNIQUE_ID";
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@UNIQUE_ID", profileId, DbType.Int64);
                return executeQuery(sqlCommand);
            }
        }

        public Profile GetByBizId(string bizId, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = @"SELECT UNIQUE_ID, BIZ_ID, CAPTION, ACTIVE  
                                        FROM PROFILE WHERE BIZ_ID = @BIZ_ID";
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@BIZ_ID", bizId, DbType.String);
                return executeQuery(sqlCommand);
            }
        }
    }
}
