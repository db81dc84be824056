using System.IO;
using Android.Graphics;
using Android.Media;

namespace Torvotor.App.Android.Helpers
{
    /// <summary>
    /// Pictures scaled down, keeping their proportions: to MaxSize pixels a side as PNG for upload,
    /// to PreviewSize for the lists.
    /// </summary>
    public static class ImageHelper
    {
        private const int MaxSize = 1024;
        private const int PreviewSize = 200;

        public static Stream GetCompressedImageStream(string path)
        {
            using (var bitmap = decode(path))
            {
                return GetCompressedImageStream(bitmap, null);
            }
        }

        /// <summary>
        /// The stream is rewound, ready to read. The original's EXIF data is not carried over.
        /// </summary>
        public static Stream GetCompressedImageStream(Bitmap bitmap, ExifInterface exif)
        {
            var stream = new MemoryStream();
            using (var scaled = scale(bitmap, MaxSize))
            {
                scaled.Compress(Bitmap.CompressFormat.Png, 100, stream);
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Null when the file is missing or is not a picture.
        /// </summary>
        public static Bitmap GetPreview(Java.IO.File file)
        {
            if (file == null || !file.Exists())
                return null;
            using (var bitmap = decode(file.Path))
            {
                return bitmap == null ? null : scale(bitmap, PreviewSize);
            }
        }

        private static Bitmap decode(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return BitmapFactory.DecodeStream(stream);
            }
        }

        /// <summary>
        /// Always a new bitmap, so the caller may dispose it.
        /// </summary>
        private static Bitmap scale(Bitmap bitmap, int maxSize)
        {
            float ratio = System.Math.Min(1f, (float)maxSize / System.Math.Max(bitmap.Width, bitmap.Height));
            return Bitmap.CreateScaledBitmap(bitmap, System.Math.Max(1, (int)(bitmap.Width * ratio)), System.Math.Max(1, (int)(bitmap.Height * ratio)), true);
        }
    }
}
