/*
 * WPF value converter mapping true to Visible and false to Hidden, so a hidden element still keeps
 * its layout space, unlike Collapsed.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace ValvaVan
{
    #region VisibilityHiddenConverter

    /// <summary>
    /// Converts a bool to Visibility.Hidden instead of Visibility.Collapsed in XAML
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class VisibilityHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-bool input, including null, returns null instead of a Visibility.
            if (!(value is bool))
                return null;

            return ((bool)value) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported and always returns null.
            return null;
        }
    }
    #endregion
}
