/*
 * The outcome SendLogFile returns: sent, file missing, or failed while sending.
 */
namespace Torvotor.Core.Facade.Impl
{
    public enum SendLogFileResponseCode
    {
        CompletedSuccessfully,
        FileNotFound,
        Error
    }
}
