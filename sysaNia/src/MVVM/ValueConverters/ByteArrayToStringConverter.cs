/*
 * Turns a bool into one of two fixed captions for WPF bindings: false gives the "ИМЕЕТСЯ" caption,
 * true the "ОТСУТСТВУЕТ" one; back-conversion throws.
 */
using System.Globalization;
using System.Windows.Data;

namespace sysaNia.MVVM.ValueConverters
{
    public class ByteArrayToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(bool)value ? "ПРИГЛАШКА ИМЕЕТСЯ" : "ПРИГЛАШКА ОТСУТСТВУЕТ";
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
