// Stand-in for ZXing.Net.Mobile's camera scanner: the code read is the text the user types (`scan <text>`).
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;

namespace ZXing
{
	public class Result
	{
		public Result(string text) { Text = text; }
		public string Text { get; }
	}
}

namespace ZXing.Mobile
{
	public class MobileBarcodeScanner
	{
		public MobileBarcodeScanner(Context context) { }

		// Null when the user backs out.
		public async Task<Result> Scan()
		{
			var text = await DeviceHost.ReadBarcode();
			return text == null ? null : new Result(text);
		}
	}
}
