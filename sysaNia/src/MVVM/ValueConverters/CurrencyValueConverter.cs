/*
 * Shows a currency id as its symbol for WPF bindings, or "NA" when Currency.Get finds nothing;
 * converting back is not supported and throws.
 */
using sysaNia.Models;
using System.Globalization;
using System.Windows.Data;

namespace sysaNia.MVVM.ValueConverters
{
    public class CurrencyValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed int, or the cast throws.
            Currency currency = Currency.Get((int)value);
            return currency != null ? currency.Symbol : "NA";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
