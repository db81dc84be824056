// Stand-in for IceLink's Java video classes (package fm.video) that 003's binding reaches through the
// JNI stand-in: no rendering. The view keeps what it is given (its scale, the last frame's size, the
// frames drawn) and shows it as its text on the device's screen.
using Android.Content;

namespace fm.video
{
	public enum Scale { Contain }

	public class Buffer
	{
		public Buffer(int width, int height) { Width = width; Height = height; }
		public int Width { get; }
		public int Height { get; }
	}

	public class AndroidOpenGLView
	{
		readonly Scale scale;
		Buffer last;
		int frames;

		public AndroidOpenGLView(Context context, Scale scale) { this.scale = scale; }

		public void Render(Buffer buffer) { last = buffer; frames++; }

		public override string ToString() => $"scale {scale}, " + (last == null ? "no frame yet" : $"frame {last.Width}x{last.Height}, {frames} drawn");
	}
}
