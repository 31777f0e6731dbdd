/*
 * Three one-way value converters for bindings: one turns any value into a visibility flag, one
 * passes amounts to App.ConvertText, and one maps a status string to a colour. Each ConvertBack
 * throws, so none of them can be used on a two-way binding.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TelviVex
{
    /// <summary>
    /// True (visible) when the value's text is not empty.
    /// </summary>
    public class StringNullOrEmptyBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives null text and so false. A string of spaces is not empty, so it
            // gives true.
            return !string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows an amount as App.ConvertText does for type N; the parameter picks the form.
    /// </summary>
    public class CurConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing parameter is passed on as an empty string rather than null.
            return App.ConvertText("N", value, parameter?.ToString() ?? "");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Colours an order line by its STATUS text.
    /// </summary>
    public class ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The text is trimmed and upper-cased first, so " approved " matches APPROVED. Null
            // and unknown text fall through to black.
            switch ((value?.ToString() ?? "").Trim().ToUpperInvariant())
            {
                case "PENDING":
                    return Color.DarkOrange;
                case "APPROVED":
                case "DISPATCHED":
                    return Color.Green;
                case "CANCELLED":
                case "REJECTED":
                    return Color.Red;
                default:
                    return Color.Black;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
