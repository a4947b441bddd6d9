/*
 * Android renderer for NorsarixEntry that pushes the component's custom properties onto the native
 * EditText and limits what can be typed. A dictionary maps each handled property name to a
 * parameterless action that reads the current Element and updates Control. When a new element is
 * attached, every action runs; later, a property change runs only the matching action. On first
 * attachment the renderer also hides the soft keyboard on focus loss, turns on select-all on
 * focus, and appends input filters. DecimalFilter tests the text as it would read after the edit
 * against a pattern built from the digit limits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using zenteNix;
using zenteNix.Components;
using zenteNix.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Math = System.Math;

namespace zenteNix.Droid.Renderers
{
	public  class NorsarixEntryRenderer : Xamarin.Forms.Platform.Android.EntryRenderer
	{
		/// <summary>
		/// Keys are bindable property names and values are the actions that apply them.
		/// OnElementChanged runs all of them and OnElementPropertyChanged runs one, so each action
		/// must read its value from Element rather than from arguments.
		/// </summary>
		Dictionary<string, Action> _ActionsByProperty = new Dictionary<string, Action>();

		public NorsarixEntryRenderer(Context context) : base(context)
		{
			_ActionsByProperty.Add(NorsarixEntry.XAlignProperty.PropertyName, SetTextAlignment);
			_ActionsByProperty.Add(NorsarixEntry.PlaceholderTextColorProperty.PropertyName, SetPlaceholderTextColor);
			_ActionsByProperty.Add(NorsarixEntry.MaxLengthProperty.PropertyName, SetMaxLength);
			_ActionsByProperty.Add(NorsarixEntry.UppercaseProperty.PropertyName, SetUppercase);
		}

		/// <summary>
		/// The native control is the NorsarixFormsEditText subclass instead of the stock
		/// FormsEditText.
		/// </summary>
		protected override FormsEditText CreateNativeControl()
		{
			return new NorsarixFormsEditText(Context);
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);
			// This setup runs only when there was no previous element, so the focus handler and
			// the filters below are added when a fresh element is first attached.
			if (e.OldElement == null)
			{
				var nativeEditText = Control;
				nativeEditText.FocusChange += nativeEditText_FocusChange;

				nativeEditText.SetSelectAllOnFocus(true);

				var xamarinEditText = Element as NorsarixEntry;
				if (xamarinEditText != null && nativeEditText != null)
				{
					// The decimal filter is added only when a decimal-digit limit is set. Its
					// pattern is built once from MaxDecimalNumber and MaxDecimalDigitsNumber as
					// they are at this moment.
					if (xamarinEditText.MaxDecimalDigitsNumber > 0)
						AddFilter(nativeEditText, new DecimalFilter(xamarinEditText.MaxDecimalNumber, xamarinEditText.MaxDecimalDigitsNumber));
					if (xamarinEditText.Uppercase)
						AddFilter(nativeEditText, new InputFilterAllCaps());
				}

				nativeEditText.SetSelectAllOnFocus(true);
			}

			// Running every mapped action copies values that were set before the renderer existed
			// onto the native control.
			if (e.NewElement != null)
				foreach (var handleProperty in _ActionsByProperty.Values)
					handleProperty();
		}

		/// <summary>
		/// When the control loses focus, the soft keyboard attached to its window is hidden.
		/// Gaining focus does nothing here.
		/// </summary>
		private void nativeEditText_FocusChange(object sender, FocusChangeEventArgs e)
		{
			if (!e.HasFocus)
			{
				var nativeEditText = Control;
				var inputMethodManager = (InputMethodManager)nativeEditText.Context.GetSystemService(Context.InputMethodService);
				inputMethodManager.HideSoftInputFromWindow(nativeEditText.WindowToken, HideSoftInputFlags.None);
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);


			// Only property names in the dictionary are handled here; all others are left to the
			// base renderer.
			if (_ActionsByProperty.ContainsKey(e.PropertyName))
				_ActionsByProperty[e.PropertyName]();

		}

		private void xamarinEditText_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			var xamarinEntry = (NorsarixEntry)sender;

			//New Text is properly checked and formatted before. Simply check for decimals / digits limits.
			decimal val;
			if (decimal.TryParse(e.NewTextValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out val))
			{
				//Integer part
				decimal integerPart = Math.Floor(val);
				//Decimal part
				decimal decimalPart = val - integerPart;

				//Max decimals before .
				if (xamarinEntry.MaxDecimalNumber > 0)
				{
					if (((int)integerPart).ToString().Length > xamarinEntry.MaxDecimalNumber)
					{
						xamarinEntry.Text = e.OldTextValue;
						var nativeEditText = this.Control;
						if (nativeEditText != null)
						{
							nativeEditText.Text = e.OldTextValue;
							nativeEditText.SetSelection(nativeEditText.Text.Length);
						}
					}
				}

				//Max decimals after .
				if (decimalPart > 0 && decimalPart.ToString().Length > xamarinEntry.MaxDecimalDigitsNumber + 2) //+2 because it counts 0. and comma.
				{
					xamarinEntry.Text = e.OldTextValue;
					var nativeEditText = this.Control;
					if (nativeEditText != null)
					{
						nativeEditText.Text = e.OldTextValue;
						nativeEditText.SetSelection(nativeEditText.Text.Length);
					}
				}
			}
		}

		/// <summary>
		/// Only Center, End and Start are mapped to a gravity; any other value leaves the current
		/// gravity as it is.
		/// </summary>
		private void SetTextAlignment()
		{
			switch (((NorsarixEntry)Element).XAlign)
			{
				case Xamarin.Forms.TextAlignment.Center:
					Control.Gravity = GravityFlags.CenterHorizontal;
					break;
				case Xamarin.Forms.TextAlignment.End:
					Control.Gravity = GravityFlags.End;
					break;
				case Xamarin.Forms.TextAlignment.Start:
					Control.Gravity = GravityFlags.Start;
					break;
			}
		}

		private void SetPlaceholderTextColor()
		{
			var xamarinEntry = (NorsarixEntry)Element;
			// Color.Default leaves the platform's own hint color in place.
			if (xamarinEntry.PlaceholderTextColor != Color.Default)
				Control.SetHintTextColor(xamarinEntry.PlaceholderTextColor.ToAndroid());
		}

		private void SetMaxLength()
		{
			var xamarinEntry = (NorsarixEntry)Element;
			// A MaxLength of 0 or less changes nothing, so a length filter set earlier stays on
			// the control.
			if (xamarinEntry.MaxLength > 0)
			{
				// The length filter replaces the one set before; the other filters on the control stay in place.
				InputFilterLengthFilter maxLength = new InputFilterLengthFilter(xamarinEntry.MaxLength);
				FormsEditText androidEditText = Control;
				List<IInputFilter> currentFilters = androidEditText.GetFilters().Where(f => !(f is InputFilterLengthFilter)).ToList();
				currentFilters.Add(maxLength);
				androidEditText.SetFilters(currentFilters.ToArray());
			}
		}

		private void SetAutoCapitalize()
		{
			var xamarinEntry = (NorsarixEntry)Element;
			var nativeEditText = Control;
			if (xamarinEntry != null && nativeEditText != null && xamarinEntry.DisableAutoCapitalize)
			{
				if (xamarinEntry.IsPassword)
					nativeEditText.InputType = global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextVariationPassword;
				else
					nativeEditText.InputType = global::Android.Text.InputTypes.ClassText;
			}
		}

		private void SetIsPassword()
		{
			var xamarinEntry = (NorsarixEntry)Element;

			if (xamarinEntry.IsPassword)
				xamarinEntry.DisableAutoCapitalize = true;
		}

		private void SetAutoCompletion()
		{
			var xamarinEntry = Element as Components.NorsarixEntry;
			var nativeEditText = Control;
			if (xamarinEntry != null && nativeEditText != null)
			{
				if (xamarinEntry.DisableAutoCompletion)
				{

				}
			}
		}

		/// <summary>
		/// True appends an all-caps filter; false adds nothing and removes nothing.
		/// </summary>
		private void SetUppercase()
		{
			var xamarinEntry = Element as Components.NorsarixEntry;
			var nativeEditText = Control;
			if (xamarinEntry != null && nativeEditText != null)
			{
				if (xamarinEntry.Uppercase)
					AddFilter(nativeEditText, new InputFilterAllCaps());
			}
		}

		/// <summary>
		/// The current filters are copied into a list and the new one is added at the end, so
		/// earlier filters keep their order. Android runs the filters in array order, and each one
		/// sees the result of the one before it.
		/// </summary>
		public static void AddFilter(TextView textView, IInputFilter filter)
		{
			var existingFilters = new List<IInputFilter>(textView.GetFilters());
			existingFilters.Add(filter);
			textView.SetFilters(existingFilters.ToArray());
		}
	}

	/// <summary>
	/// Adds no behavior of its own; it is the concrete type returned by CreateNativeControl.
	/// </summary>
	public class NorsarixFormsEditText : FormsEditText
	{
		public NorsarixFormsEditText(Context context) : base(context)
		{
		}
	}

	/// <summary>
	/// Accepts the input only when the text as it would be after the edit matches the pattern;
	/// otherwise it inserts nothing.
	/// </summary>
	public class DecimalFilter : Java.Lang.Object, Android.Text.IInputFilter
	{
		string regex;
		/// <summary>
		/// The pattern is built in the constructor. For example, (3, 2) gives
		/// ^([0-9]{1,3})([,.][0-9]{0,2})?$, which accepts "123,45" and "12." but rejects "1234" and
		/// "1.234". With digitBeforeZero 0 or less, both parts take any number of digits and
		/// digitsAfterZero is ignored. The pattern has no sign, and the text must start with a
		/// digit.
		/// </summary>
		public DecimalFilter(int digitBeforeZero, int digitsAfterZero)
		{
			var before = "([0-9]+)";
			var after = "[0-9]*)";
			if (digitBeforeZero > 0)
			{
				before = "([0-9]{1," + digitBeforeZero.ToString() + "})";
				after = "[0-9]{0," + digitsAfterZero.ToString() + "})";
			}

			this.regex = "^" + before + "([,.]" + after + "?"+"$";
		}

		public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, Android.Text.ISpanned destination, int dstart, int dend)
		{
			// The destination with its range dstart to dend replaced by the typed part of the source.
			string text = destination.ToString();
			text = text.Substring(0, dstart) + source.ToString().Substring(start, end - start) + text.Substring(dend);
			// Returning the source keeps the typed text. Returning an empty string drops it. For a
			// deletion the source is already empty, so the empty result still lets the deletion go
			// through.
			if (System.Text.RegularExpressions.Regex.IsMatch(text, regex))
			{
				return source;
			}
			else
			{
				return new Java.Lang.String(string.Empty);
			}
		}
	}
}
