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
        /// The stream is rewound, ready to read. The picture is turned by the orientation that the
        /// original's EXIF gives; the EXIF data itself is not carried over.
        /// </summary>
        public static Stream GetCompressedImageStream(Bitmap bitmap, ExifInterface exif)
        {
            var stream = new MemoryStream();
            var matrix = new Matrix();
            matrix.PostRotate(degrees(exif));
            using (var scaled = scale(bitmap, MaxSize))
            using (var turned = Bitmap.CreateBitmap(scaled, 0, 0, scaled.Width, scaled.Height, matrix, true))
            {
                turned.Compress(Bitmap.CompressFormat.Png, 100, stream);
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

        private static int degrees(ExifInterface exif)
        {
            switch (exif == null ? Orientation.Normal : (Orientation)exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal))
            {
                case Orientation.Rotate90:
                    return 90;
                case Orientation.Rotate180:
                    return 180;
                case Orientation.Rotate270:
                    return 270;
                default:
                    return 0;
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
