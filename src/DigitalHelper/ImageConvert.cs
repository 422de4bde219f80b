/*
 * Makes a grayscale copy of an avatar brush by converting its bitmap to Gray32Float. The brush's
 * image source must be a BitmapSource, or the cast throws.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Solredex.CC.DigitalHelper
{
    /// <summary>
    /// 头像图片转换
    /// </summary>
    public static class ImageConvert
    {
        /// <summary>
        /// 转为灰度头像（离线）
        /// </summary>
        public static ImageBrush SetImageGray32Float(ImageBrush brush)
        {
            return new ImageBrush(
                new FormatConvertedBitmap((BitmapSource)brush.ImageSource, PixelFormats.Gray32Float, null, 0));
        }
    }
}
