/*
 * The outcome of a synchronization: success, failed authentication, or a communication error.
 */
namespace Torvotor.Core.Facade.Dto
{
    public enum SynchronizeResponseCode
    {
        CompletedSuccessfully,
        UnableAuthenticateUser,
        CommunicationError
    }
}
