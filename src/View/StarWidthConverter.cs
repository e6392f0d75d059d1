/*
 * Returns the width left over in a ListView for one column, used in one-way bindings because
 * ConvertBack returns null. The list's width has every column with a set Width subtracted, and
 * then a further 20. For example, a 500-wide list with columns of 100 and NaN gives 500 - 100 - 20
 * = 380.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace IXVEVO.SCCM.Setting.View
{
    public class StarWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ListView list = value as ListView;
            // A list sized by layout has no Width (NaN), so its laid-out width is used instead.
            double width = double.IsNaN(list.Width) ? list.ActualWidth : list.Width;

            GridView gridView = list.View as GridView;
            for (int i = 0; i < gridView.Columns.Count; i++)
            {
                // Columns whose Width is NaN are auto-sized and are not subtracted.
                if (!double.IsNaN(gridView.Columns[i].Width))
                {
                    width -= gridView.Columns[i].Width;
                }
            }

            return width-20;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
