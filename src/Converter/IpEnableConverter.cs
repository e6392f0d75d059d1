using System;
using System.Windows.Data;
using System.Windows.Controls;

namespace IXVEVO.SCCM.Setting.Converter
{
    public class IpEnableConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string in either slot becomes null, and the array needs at least two entries.
            String strIp = value[0] as String;
            String strOldIpAddress= value[1] as String;


            return strIp != null
                && strIp != ""
                && strIp !=strOldIpAddress;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

}
