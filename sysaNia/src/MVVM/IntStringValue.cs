/*
 * Pairs an integer with an optional label; ToString shows the label, or the number when the label
 * is null or empty.
 */
namespace sysaNia.MVVM
{
    public class IntStringValue
    {
        public int Value { get; set; }
        public string String { get; set; }
        public override string ToString()
            => string.IsNullOrEmpty(String) ? Value.ToString() : String;

        public IntStringValue(int value, string str)
        {
            Value = value;
            String = str;
        }
    }
}
