/*
 * Declares a callback that receives conference details as a single string.
 */
namespace Torvotor.App.Android.Services.WebRTC
{
	public delegate void OnConferenceCallReceived(string conferenceInfo);
}
