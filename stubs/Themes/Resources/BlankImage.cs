// Stand-in for the maker's Themes images: one blank placeholder bitmap that the resource dictionaries use for every key.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Themes.Resources
{
    public static class BlankImage
    {
        /// <summary>
        /// A 1x1 transparent bitmap.
        /// </summary>
        public static readonly BitmapSource Bitmap = CreateBitmap();

        private static BitmapSource CreateBitmap()
        {
            BitmapSource bitmap = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
