using System;
using System.Windows.Data;

namespace IceShell
{
    /// <summary>
    /// Converts a boolean to a dependency property type
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    public class BoolToValueConverter<TValue> : IValueConverter
    {
        /// <summary>
        /// False value. For styling datarow header text wrapping and row details.
        /// </summary>
        public TValue FalseValue { get; set; }

        /// <summary>
        /// True value. For styling datarow header text wrapping and row details.
        /// </summary>
        public TValue TrueValue { get; set; }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null source, such as an unset binding, maps to FalseValue instead of failing the
            // cast below.
            if (value == null)
                return this.FalseValue;

            // Any non-null value that is not a bool throws InvalidCastException here.
            bool flag = (bool)value;
            return flag ? this.TrueValue : this.FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a value equal to TrueValue converts back to true; FalseValue and any other
            // value give false.
            return null != value ? value.Equals(this.TrueValue) : false;
        }

        #endregion
    }
}
