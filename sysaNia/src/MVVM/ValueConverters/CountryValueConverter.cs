/*
 * Shows a country id as its name, and maps a name back to its id, for WPF bindings. Convert looks
 * the id up with Country.Get and shows "NA" when nothing is found.
 */
using sysaNia.Models;
using System.Globalization;
using System.Windows.Data;

namespace sysaNia.MVVM.ValueConverters
{
    public class CountryValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Country country = Country.Get((int)value);
            return country != null ? country.Name : "NA";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable<Country> countries = Country.GetList();
            // Needs an exact, case-sensitive name match in Country.GetList; the first match's Id
            // wins, and an unknown name, including "NA", gives 0.
            return !countries.Where(x => x.Name == (string)value).Any() ? 0 : countries.Where(x => x.Name == (string)value).First().Id;
        }
    }
}
