using Android.OS;
using Torvotor.Common.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using Android.App;

namespace Torvotor.App.Android.Services.Persistence
{
    /// <summary>
    /// Stores each object as a JSON file named by id and type in the app data folder; every error is
    /// logged and swallowed, never thrown.
    /// </summary>
    public class FilePersistenceService : IPersistenceService
    {
        private static readonly IPersistenceService instance = new FilePersistenceService();

        // private constructor
        private FilePersistenceService() { }

        public static IPersistenceService Instance
        {
            get
            {
                return instance;
            }
        }

        public void Save<T>(string id, T obj)
        {
            try
            {
                // get location and set filename
                string location = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                // The id and the type name make the file name, so the id must be valid in a file
                // name; a path in it would leave the data folder.
                string fileName = Path.Combine(location, id + "." + typeof(T));

                // serialize settings
                JsonSerializerSettings serializeSettings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateParseHandling = DateParseHandling.DateTime,
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc
                };

                // serialize and save to file
                string serializedContent = JsonConvert.SerializeObject(obj, serializeSettings);
                // WriteAllText replaces any older file with the same id in full.
                File.WriteAllText(fileName, serializedContent);
            }
            catch (Exception e)
            {
                ApplicationLogging.LogError("FilePersistenceService :: Error saving", e);
            }
        }

        /// <summary>
        /// Returns default(T) when the file is missing, unreadable or not valid JSON, so callers
        /// cannot tell a failure from an absent entry.
        /// </summary>
        public T Load<T>(string id)
        {
            T result = default(T);

            try
            {
                // get location and set filename
                string location = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                // Load must use the same settings as Save; TypeNameHandling.Objects writes type
                // names that deserialization relies on to rebuild derived types.
                string fileName = Path.Combine(location, id + "." + typeof(T));

                // verify if file exists
                if (File.Exists(fileName))
                {
                    // open file stream
                    using (FileStream fileStream = File.Open(fileName, FileMode.OpenOrCreate))
                    {
                        using (StreamReader streamReader = new StreamReader(fileStream))
                        {
                            // json settings
                            JsonSerializerSettings serializeSettings = new JsonSerializerSettings
                            {
                                TypeNameHandling = TypeNameHandling.Objects,
                                DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                                DateParseHandling = DateParseHandling.DateTime,
                                DateTimeZoneHandling = DateTimeZoneHandling.Utc
                            };

                            // deserialize file object
                            result = JsonConvert.DeserializeObject<T>(streamReader.ReadToEnd(), serializeSettings);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A corrupt file is not deleted, so each later load fails the same way.
                ApplicationLogging.LogError("FilePersistenceService :: Error loading", e);
            }

            return result;
        }

        public void Delete<T>(string id)
        {
            try
            {
                // get location and set filename
                string location = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                string fileName = Path.Combine(location, id + "." + typeof(T));
                // File.Delete does not throw when the file is absent, so deleting a missing id is
                // silent.
                File.Delete(fileName);
            }
            catch (Exception e)
            {
                ApplicationLogging.LogError("FilePersistenceService :: Error deleting", e);
            }
        }
    }
}
