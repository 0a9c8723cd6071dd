/*
 * Shows a product id as its translated name for WPF bindings; converting back throws.
 */
using sysaNia.Models;
using System.Globalization;
using System.Windows.Data;

namespace sysaNia.MVVM.ValueConverters
{
    public class ProductNameValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int productId = (int)value;
            // Builds a key such as "product_7" for id 7, looks it up in the Translate.CzLangId
            // language, then passes the text through RemoveSpacialChars.
            return Translate.RemoveSpacialChars(Translate.Get(Translate.CzLangId, $"product_{productId}"));

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
