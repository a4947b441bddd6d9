using System;
using System.Text.RegularExpressions;
using Android.Runtime;
using Android.Text;
using zenteNix.Components;
using Java.Lang;

namespace zenteNix.Droid.Renderers
{
	/// <summary>
	/// Rejects any edit whose resulting text the NumBox cannot convert to a decimal.
	/// </summary>
	public class DecimalDigitsInputFilter : Java.Lang.Object, IInputFilter
	{

		/// <summary>
		/// Returning an empty sequence drops the typed characters; returning null keeps them.
		/// </summary>
		private static ICharSequence _Empty = CharSequence.ArrayFromStringArray(new string[] { string.Empty })[0];

		private Regex _Regex;

		private NorsarixNumBox _Numbox;

		public DecimalDigitsInputFilter(NorsarixNumBox numbox)
		{
			_Numbox = numbox;

			string decimalMark = ".";
			string decimalDigitsRegex;
			// With zero allowed decimal digits the fraction group is left out, so only integers
			// match.
			if (numbox.MaxDecimalDigitsNumber > 0)
			{
				decimalMark = Regex.Escape(decimalMark);
				decimalDigitsRegex = "([" + decimalMark + "]?)" + "([0-9]{0," + numbox.MaxDecimalDigitsNumber.ToString() + "})";
			}
			else
				decimalDigitsRegex = null;
			string regex;
			// With MaxDecimalNumber 3 and MaxDecimalDigitsNumber 2 the pattern is
			// ^([-]?)[0-9]{1,3}([\.]?)([0-9]{0,2})$.
			if (numbox.MaxDecimalNumber > 0)
			{
				regex = "^([-]?)[0-9]{1," + numbox.MaxDecimalNumber.ToString() + "}" +
							decimalDigitsRegex +
						"$";
			}
			else
			{
				regex = "^([-]?)[0-9]{1,}" +
						decimalDigitsRegex +
							  "$";
			}
			_Regex = new Regex(regex);
		}

		//Android overrides the non-formatted version with analogous behavior (so we don't need to).
		ICharSequence IInputFilter.FilterFormatted(ICharSequence source, int start, int end,
		Android.Text.ISpanned dest, int dstart, int dend)
		{
			string outputValue = dest.ToString();
			// Builds the text as it would be after the edit, e.g. "12" with "3" typed at position
			// 2 gives "123".
			outputValue = outputValue.Substring(0, dstart) + source?.ToString() + outputValue.Substring(dend, outputValue.Length - dend);

			//If cannot convert to decimal (-> wrong dynamic regex), return empty string.
			if (!_Numbox.ConvertToDecimal(outputValue, out outputValue))
				return _Empty;

			//Else, return same as source in order to accept the input.
			return null;
		}

		protected override void Dispose(bool disposing)
		{
			// The reference is dropped so the Java peer does not keep the Forms element alive.
			_Numbox = null;
			base.Dispose(disposing);
		}

	}
}
