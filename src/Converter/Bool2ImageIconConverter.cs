/*
 * Turns a bound bool into a 16-pixel-wide status icon, where true gives the passed image and false
 * the error image. Any value that is not a bool yields null, so the target shows no image.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace IXVEVO.SCCM.Setting.Converter
{
    public class Bool2ImageIconConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// These URIs are shared by every call, but each conversion still builds its own new
        /// BitmapImage from them.
        /// </summary>
        private static readonly Uri ValidIcon = new Uri("pack://application:,,,/IXVEVO.SCCM.Asset;component/Images/status-passed.png", UriKind.Absolute);
        private static readonly Uri InvalidIcon = new Uri("pack://application:,,,/IXVEVO.SCCM.Asset;component/Images/status-error.png", UriKind.Absolute);
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool))
                return null;

            BitmapImage oBitmapImage = new BitmapImage();
            Uri oUri = null;

            if ((bool)value)
                oUri = ValidIcon;
            else
                oUri = InvalidIcon;

            if (oUri != null)
            {
                oBitmapImage.BeginInit();
                // Properties must be set between BeginInit and EndInit. Only the width is fixed
                // here, so the height follows the image's own aspect ratio.
                oBitmapImage.DecodePixelWidth = 16;
                oBitmapImage.CreateOptions = BitmapCreateOptions.DelayCreation;
                oBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                oBitmapImage.UriSource = oUri;
                oBitmapImage.EndInit();
            }
            return oBitmapImage;
        }

        /// <summary>
        /// One-way only: turning an image back into a bool is rejected.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
