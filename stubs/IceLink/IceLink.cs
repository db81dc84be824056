// Stand-in for Frozen Mountain IceLink: a conference links to a peer only through the candidate that
// the app's signalling hands it (an address on this process's stand-in network, where the conference
// stays reachable until it leaves). Linked peers send each other their camera's frame, which arrives
// as a Java fm.video.Buffer made through the JNI stand-in, and a link goes down on both sides when
// either leaves. Local media's video is a line of text naming the camera.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Context = Android.Content.Context;

namespace FM.IceLink
{
	public abstract class Stream
	{
		// The size of the video frame the stream sends now, if any.
		internal virtual (int width, int height)? Video => null;
	}

	public class Conference
	{
		static readonly ConcurrentDictionary<string, Conference> network = new ConcurrentDictionary<string, Conference>();
		static IntPtr bufferClass;
		readonly List<Conference> links = new List<Conference>();

		public Conference(params Stream[] streams)
		{
			Streams = streams;
			Candidate = Guid.NewGuid().ToString("N");
			network[Candidate] = this;
		}

		Stream[] Streams { get; }
		// Where peers reach this conference: the signalling carries it to them.
		public string Candidate { get; }
		// The peer's candidate; a video frame comes as the JNI handle of an fm.video.Buffer.
		public event Action<string> OnLinkUp;
		public event Action<string> OnLinkDown;
		public event Action<string, IntPtr> OnLinkVideoFrame;

		// Links to the peer whose candidate the signalling handed over, unless it left or is linked already.
		public void Link(string candidate)
		{
			if (!network.TryGetValue(candidate, out var peer) || peer == this) return;
			lock (network)
			{
				if (links.Contains(peer)) return;
				links.Add(peer);
				peer.links.Add(this);
			}
			OnLinkUp?.Invoke(peer.Candidate);
			peer.OnLinkUp?.Invoke(Candidate);
			peer.Receive(this);
			Receive(peer);
		}

		public void Leave()
		{
			network.TryRemove(Candidate, out _);
			List<Conference> peers;
			lock (network)
			{
				peers = links.ToList();
				links.Clear();
				peers.ForEach(p => p.links.Remove(this));
			}
			foreach (var p in peers)
			{
				p.OnLinkDown?.Invoke(Candidate);
				OnLinkDown?.Invoke(p.Candidate);
			}
		}

		void Receive(Conference from)
		{
			var handler = OnLinkVideoFrame;
			if (handler == null) return;
			var init = JNIEnv.GetMethodID(JNIEnv.FindClass("fm/video/Buffer", ref bufferClass), "<init>", "(II)V");
			foreach (var video in from.Streams.Select(s => s?.Video).Where(v => v != null))
				handler(from.Candidate, JNIEnv.NewObject(bufferClass, init, new JValue(video.Value.width), new JValue(video.Value.height)));
		}
	}
}

namespace FM.IceLink.WebRTC
{
	public static class DefaultProviders
	{
		public static Context AndroidContext { get; set; }
	}

	// The microphone and cameras; its video shows on DefaultProviders.AndroidContext.
	public class LocalMediaStream : Stream
	{
		static readonly (string name, int width, int height)[] cameras = { ("front camera", 640, 480), ("back camera", 1280, 720) };
		int camera;
		bool paused;
		TextView view;

		public View VideoControl
		{
			get
			{
				if (view != null) return view;
				if (DefaultProviders.AndroidContext == null) throw new InvalidOperationException("DefaultProviders.AndroidContext is not set.");
				view = new TextView(DefaultProviders.AndroidContext);
				Show();
				return view;
			}
		}
		public void UseNextVideoDevice() { camera = (camera + 1) % cameras.Length; Show(); }
		public void PauseVideo() { paused = true; Show(); }
		public void ResumeVideo() { paused = false; Show(); }
		public void Stop() => (view?.Parent as ViewGroup)?.RemoveView(view);
		internal override (int width, int height)? Video => paused ? null : (cameras[camera].width, cameras[camera].height);

		void Show() { if (view != null) view.Text = "local video: " + cameras[camera].name + (paused ? " (paused)" : ""); }
	}
}
