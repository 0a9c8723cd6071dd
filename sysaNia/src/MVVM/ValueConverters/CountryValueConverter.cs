using sysaNia.Models;
using System.Globalization;
using System.Windows.Data;

namespace sysaNia.MVVM.ValueConverters
{
    public class CountryValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Country cntr = Country.Get((int)value);
            return cntr != null ? cntr.Name : "NA";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable<Country> counties = Country.GetList();
            return !counties.Where(x => x.Name == (string)value).Any() ? 0 : counties.Where(x => x.Name == (string)value).First().Id;
        }
    }
}
