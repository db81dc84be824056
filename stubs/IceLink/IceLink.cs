// Stand-in for Frozen Mountain IceLink: conferences that join a session id through the in-process
// signalling link to each other's peers, and local media whose video is a line of text naming the camera.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace FM.IceLink
{
	public abstract class Stream { }

	public class Conference
	{
		static readonly Dictionary<string, List<Conference>> sessions = new Dictionary<string, List<Conference>>();
		readonly List<Conference> links = new List<Conference>();

		public Conference(params Stream[] streams) { Streams = streams; }

		public Stream[] Streams { get; }
		public string SessionId { get; private set; }
		public event Action<Conference> OnLinkDown;

		// Links to every peer already in the session.
		public void Join(string sessionId)
		{
			lock (sessions)
			{
				SessionId = sessionId;
				if (!sessions.TryGetValue(sessionId, out var peers)) sessions[sessionId] = peers = new List<Conference>();
				foreach (var p in peers) { Link(p); p.Link(this); }
				peers.Add(this);
			}
		}

		public void Leave()
		{
			lock (sessions)
			{
				if (SessionId == null || !sessions.TryGetValue(SessionId, out var peers)) return;
				peers.Remove(this);
				if (peers.Count == 0) sessions.Remove(SessionId);
				foreach (var p in links.ToList()) { p.Unlink(this); Unlink(p); }
				SessionId = null;
			}
		}

		void Link(Conference peer) => links.Add(peer);
		void Unlink(Conference peer) { if (links.Remove(peer)) OnLinkDown?.Invoke(peer); }
	}
}

namespace FM.IceLink.WebRTC
{
	public static class DefaultProviders
	{
		public static Context AndroidContext { get; set; }
	}

	// The microphone and cameras of DefaultProviders.AndroidContext.
	public class LocalMediaStream : Stream
	{
		static readonly string[] cameras = { "front camera", "back camera" };
		int camera;
		bool paused;

		public LocalMediaStream()
		{
			if (DefaultProviders.AndroidContext == null) throw new InvalidOperationException("DefaultProviders.AndroidContext is not set.");
			VideoControl = new TextView(DefaultProviders.AndroidContext);
			Show();
		}

		public View VideoControl { get; }
		public void UseNextVideoDevice() { camera = (camera + 1) % cameras.Length; Show(); }
		public void PauseVideo() { paused = true; Show(); }
		public void ResumeVideo() { paused = false; Show(); }
		public void Stop() => (VideoControl.Parent as ViewGroup)?.RemoveView(VideoControl);

		void Show() => ((TextView)VideoControl).Text = "local video: " + cameras[camera] + (paused ? " (paused)" : "");
	}
}
