using System.Text.RegularExpressions;

namespace zenteNix.Components
{
    /// <summary>
    /// Numeric entry: at most MaxDecimalNumber integer digits (0 = no limit) and
    /// MaxDecimalDigitsNumber decimals, with a dot as decimal mark.
    /// </summary>
    public class NorsarixNumBox : NorsarixEntry
    {
        /// <summary>
        /// Whether the text is a number within the limits, or the start of one ("", "-", "12.");
        /// result is the text with a comma read as the decimal mark.
        /// </summary>
        public bool ConvertToDecimal(string text, out string result)
        {
            result = text?.Replace(',', '.');
            if (string.IsNullOrEmpty(result) || result == "-")
            {
                return true;
            }
            string integerDigits = MaxDecimalNumber > 0 ? "{1," + MaxDecimalNumber + "}" : "+";
            string decimals = MaxDecimalDigitsNumber > 0 ? @"(\.[0-9]{0," + MaxDecimalDigitsNumber + "})?" : "";
            return Regex.IsMatch(result, "^-?[0-9]" + integerDigits + decimals + "$");
        }
    }
}
