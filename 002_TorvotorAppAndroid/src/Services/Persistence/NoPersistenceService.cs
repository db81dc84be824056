/*
 * Implements the persistence interface without storing anything. Save and Delete do nothing, and
 * Load returns default(T), which is null for reference types. Callers can therefore run without
 * touching any files.
 */
using Torvotor.Common.Logging;
using Newtonsoft.Json;
using Android.OS;
using Android.App;

namespace Torvotor.App.Android.Services.Persistence
{
    public class NoPersistenceService : IPersistenceService
    {
        // private constructor
        private NoPersistenceService() { }
        private static readonly IPersistenceService instance = new NoPersistenceService();

        public static IPersistenceService Instance
        {
            get
            {
                return instance;
            }
        }

        public void Save<T>(string id, T obj)
        {
        }

        public T Load<T>(string id)
        {
            return default(T);
        }

        public void Delete<T>(string id)
        {
        }
    }
}
