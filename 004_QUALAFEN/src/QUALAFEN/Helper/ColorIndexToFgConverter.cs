/*
 * Turns an integer palette index into a WPF Brush for one-way bindings: the index selects an entry
 * in App.iColor, which is written as hex text and parsed by BrushConverter.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace QUALAFEN.Helper
{
    public class ColorIndexToFgConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                          System.Globalization.CultureInfo culture)
        {
            BrushConverter brCon = new BrushConverter();
            string strColor = "";
            int iColorVar = (int)value;

            if (targetType != typeof(System.Windows.Media.Brush))
                throw new InvalidOperationException("The target must be a Brush!");

            // Example: an entry of 0xFF336699 becomes "#FF336699", an opaque brush; ToString("X")
            // adds no leading zeros.
            strColor = "#" + App.iColor[iColorVar].ToString("X");
            return (Brush)brCon.ConvertFrom(strColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
