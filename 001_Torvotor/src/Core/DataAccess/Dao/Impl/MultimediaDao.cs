/*
 * Stores, reads and removes binary attachments in MULTIMEDIA_TEMP_DATA, one row per EUID_HASH
 * holding a MIME type, byte size, connection type and the raw bytes. Insert copies the whole
 * MultimediaData stream into a byte array, writes it as a binary parameter and records its length
 * in SIZE. GetMultimediaData reads SIZE back to size the buffer that DATA is copied into, then
 * wraps the bytes in a new MemoryStream. Every statement is parameterized and runs on the given
 * connection with no transaction; insert and delete throw DataBaseException when no row is
 * affected.
 */
using System;
using System.Data;
using System.IO;
using Torvotor.Copernico;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    public class MultimediaDao : IMultimediaDao
    {
        private static readonly MultimediaDao instance = new MultimediaDao();

        private MultimediaDao()
        {
        }

        public static MultimediaDao Instance
        {
            get { return instance; }
        }


        /// <summary>
        /// The stream is rewound to position 0 first, so the whole content is stored whatever
        /// position an earlier reader left it at. Length and Position need a seekable stream, such
        /// as a MemoryStream. The stream is not closed here.
        /// </summary>
        public void InsertMultimediaData(MultimediaData multimediaData, string dataId, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText =
                        "INSERT INTO MULTIMEDIA_TEMP_DATA (EUID_HASH, MIME_TYPE, DATA, SIZE, CONNECTION_TYPE) VALUES (@EUID_HASH, @MIME_TYPE, @DATA, @SIZE, @CONNECTION_TYPE) ";
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@EUID_HASH", dataId, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@MIME_TYPE", multimediaData.MimeType, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@CONNECTION_TYPE", multimediaData.ConnectionType,
                                                 DbType.Int32);
                byte[] data = new byte[multimediaData.Data.Length];
                multimediaData.Data.Position = 0;
                multimediaData.Data.Read(data, 0, data.Length);
                multimediaData.Data.Flush();
                IDbDataParameter blobParameter = sqlCommand.CreateParameter();
                blobParameter.ParameterName = "@DATA";
                blobParameter.Value = data;
                blobParameter.DbType = DbType.Binary;
                sqlCommand.Parameters.Add(blobParameter);
                // SIZE is taken from the buffer that was actually bound, so it always equals the
                // stored byte count that GetMultimediaData relies on.
                SQLCommandHelper.InsertParameter(sqlCommand, "@SIZE", data.Length, DbType.Int64);
                int rowsAffected = SQLCommandHelper.ExecuteNoQuerySQL(sqlCommand);
                // Zero affected rows is treated as a failed insert and raised as
                // DataBaseException.
                if (rowsAffected == 0)
                {
                    throw new DataBaseException("The multimedia data Inserted");
                }
            }
        }


        public void DeleteMultimediaData(string dataId, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = "DELETE FROM MULTIMEDIA_TEMP_DATA WHERE EUID_HASH=@EUID_HASH ; ";
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@EUID_HASH", dataId, DbType.String);
                // Deleting an id with no stored row affects zero rows and so throws, rather than
                // being ignored.
                int rowsAffected = SQLCommandHelper.ExecuteNoQuerySQL(sqlCommand);
                if (rowsAffected == 0)
                {
                    throw new DataBaseException("The multimedia data Inserted");
                }
            }
        }


        /// <summary>
        /// Returns null when no row has this EUID_HASH.
        /// </summary>
        public MultimediaData GetMultimediaData(string dataId, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText =
                        "SELECT M.MIME_TYPE, M.SIZE, M.DATA, M.CONNECTION_TYPE FROM MULTIMEDIA_TEMP_DATA AS M WHERE M.EUID_HASH=@EUID_HASH ";
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@EUID_HASH", dataId, DbType.String);
                MultimediaData multimediaData = getMultimediaData(sqlCommand);
                return multimediaData;
            }
        }


        /// <summary>
        /// Column positions follow the SELECT: 0 MIME_TYPE, 1 SIZE, 2 DATA, 3 CONNECTION_TYPE. Only
        /// the first matching row is used, and the reader is closed in finally.
        /// </summary>
        private MultimediaData getMultimediaData(IDbCommand command)
        {
            IDataReader reader = null;
            MultimediaData data = null;
            try
            {
                reader = SQLCommandHelper.ExecuteQuery(command);
                if (reader.Read())
                {
                    string mimetype = reader.GetString(0);
                    long size = reader.GetInt64(1);
                    // Enum.ToObject accepts any integer, including values with no named
                    // ConnectionType member, without checking them.
                    var connectionType = (ConnectionType) Enum.ToObject(typeof (ConnectionType), reader.GetInt32(3));
                    long length = 0;
                    var byteData = new byte[size];
                    // With SIZE 0, the loop never runs and an empty stream is returned.
                    while (length < size)
                    {
                        length += reader.GetBytes(2, 0, byteData, 0, byteData.Length);
                    }
                    data = new MultimediaData(mimetype, new MemoryStream(byteData), connectionType);
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return data;
        }
    }
}
