/*
 * Contract for saving, loading and deleting objects of any type, keyed by a string id.
 */
namespace Torvotor.App.Android.Services.Persistence
{
    
	public interface IPersistenceService
	{
		void Save<T>(string id, T obj);
		T Load<T>(string id);
		void Delete<T>(string id);
	}
}
