/*
 * Reads and writes key-value settings in the local database through SettingDao, opening a
 * connection for each call and closing it before returning. Reads never throw, because any failure
 * is logged and the default is returned. SaveOrUpdateSetting adds a key that is not yet stored,
 * while UpdateSetting only changes rows that already exist.
 */
#region Using

using System;
using System.Data;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;

#endregion

namespace Torvotor.Core.Service.Impl
{
    /// <summary>
    /// The app's settings, kept in the local database.
    /// </summary>
    public class AppSettingsService
    {
        /// <summary>
        /// The single instance is created when the class is first used, and the private constructor
        /// keeps any other from being made.
        /// </summary>
        private static readonly AppSettingsService instance = new AppSettingsService();

        private AppSettingsService()
        {
        }

        public static AppSettingsService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The default when the setting is not stored or cannot be read.
        /// </summary>
        public string GetSafeSetting(string key, string defaultValue)
        {
            try
            {
                using (IDbConnection connection = DataBaseConnection.Open())
                {
                    // When GetSetting returns null, defaultValue is returned in its place.
                    return SettingDao.Instance.GetSetting(key, connection) ?? defaultValue;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError("AppSettingsService :: Error reading setting " + key, ex);
                return defaultValue;
            }
        }

        public void SaveOrUpdateSetting(string key, string value)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                // The update runs first and the insert only when it changed no row, so a stored
                // key is overwritten instead of being added again.
                if (SettingDao.Instance.UpdateSetting(key, value, connection) == 0)
                {
                    SettingDao.Instance.InsertSetting(key, value, connection);
                }
            }
        }

        /// <summary>
        /// Changes a stored setting; a setting not stored stays unstored.
        /// </summary>
        public void UpdateSetting(string key, string value)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                if (SettingDao.Instance.UpdateSetting(key, value, connection) == 0)
                {
                    ApplicationLogging.LogInfo("AppSettingsService :: Setting {0} is not stored", key);
                }
            }
        }
    }
}
