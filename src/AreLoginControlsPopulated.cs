/*
 * Multi-binding converter that returns true only when every bound value is a non-empty string, for
 * enabling login controls; ConvertBack throws.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;

namespace ValvaVan
{
    public class AreLoginControlsPopulated : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value yields false, while an empty values array yields true
            // because All is true on no elements.
            return values.All(v => (v is string) && ((v as string).Length > 0));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
