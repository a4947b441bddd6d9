/*
 * Android renderer for NorsarixNumBox, a numeric entry. When a new element is attached, it sets a
 * signed decimal keyboard, appends a DecimalDigitsInputFilter that checks each edit through the
 * component's ConvertToDecimal, and selects all text on focus. Alignment, placeholder color and
 * maximum length are mapped through a property-name-to-action dictionary. All of those actions run
 * on attachment, and only the matching one runs on a property change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Text;
using Android.Views;
using zenteNix;
using zenteNix.Components;
using zenteNix.Droid.Renderers;
using Xamarin.Forms.Platform.Android;

namespace zenteNix.Droid.Renderers
{
	public class NorsarixNumBoxRenderer : Xamarin.Forms.Platform.Android.EntryRenderer
	{
		public NorsarixNumBox NumBox { get { return (zenteNix.Components.NorsarixNumBox)Element; } }

		Dictionary<string, Action> _ActionsByProperty = new Dictionary<string, Action>();

		/// <summary>
		/// Holds the native control only while an element is attached. It is cleared on every
		/// element change and set again below.
		/// </summary>
		Android.Widget.EditText _Control;

		public NorsarixNumBoxRenderer(Context context) : base(context)
		{
			_ActionsByProperty.Add(NorsarixNumBox.XAlignProperty.PropertyName, SetTextAlignment);
			_ActionsByProperty.Add(NorsarixNumBox.PlaceholderTextColorProperty.PropertyName, SetPlaceHolderTextColor);
			_ActionsByProperty.Add(NorsarixNumBox.MaxLengthProperty.PropertyName, SetMaxLength);
		}

		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
		{
			base.OnElementChanged(e);
			if (_Control != null)
				_Control = null;
			if (Control != null && e.NewElement != null)
			{
				_Control = Control;
				// The signed-number input type is set before the filter, then the raw input type
				// adds decimals to the keyboard and keeps the sign.
				_Control.InputType = global::Android.Text.InputTypes.NumberFlagSigned;
				// The filter reads its digit limits from NumBox when it is constructed, so later
				// changes to those limits do not change it.
				NorsarixEntryRenderer.AddFilter(_Control, new DecimalDigitsInputFilter(NumBox));
				_Control.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned);
				Control.SetSelectAllOnFocus(true);
			}

			if (e.NewElement != null)
				foreach (var handleProperty in _ActionsByProperty.Values)
					handleProperty();
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (_ActionsByProperty.ContainsKey(e.PropertyName))
				_ActionsByProperty[e.PropertyName]();
					
		}

		#region Properties mapping

		private void SetTextAlignment()
		{
			var xamarinNumBox = Element as zenteNix.Components.NorsarixNumBox;
			if (xamarinNumBox != null)
			{
				switch (xamarinNumBox.XAlign)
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
					// Any alignment value that is not mapped clears the gravity to NoGravity.
					default:
						Control.Gravity = GravityFlags.NoGravity;
						break;
				}
			}
		}

		private void SetPlaceHolderTextColor()
		{
			var xamarinNumBox = Element as zenteNix.Components.NorsarixNumBox;
			if (xamarinNumBox != null && xamarinNumBox.PlaceholderTextColor != Xamarin.Forms.Color.Default)
				Control.SetHintTextColor(xamarinNumBox.PlaceholderTextColor.ToAndroid());
		}

		private void SetMaxLength()
		{
			var xamarinEntry = (NorsarixNumBox)Element;
			int maxLength = xamarinEntry.MaxLength;
			if (maxLength > 0)
			{
				// The allowance covers the separator plus the decimal digits. For example,
				// MaxLength 5 with 2 decimal digits gives a limit of 5 + 2 + 1 = 8 characters.
				if (xamarinEntry.MaxDecimalDigitsNumber > 0)
				{
					//Add length of dependent , and digits.
					maxLength += xamarinEntry.MaxDecimalDigitsNumber + 1;
				}

				InputFilterLengthFilter lengthFilter = new InputFilterLengthFilter(maxLength);

				// The length filter set before is replaced, so a changed MaxLength takes effect.
				Control.SetFilters(Control.GetFilters().Where(f => !(f is InputFilterLengthFilter)).ToArray());
				AddFilter(Control, lengthFilter);
			}
		}

		/// <summary>
		/// Same behavior as NorsarixEntryRenderer.AddFilter: the new filter is added after the
		/// existing ones.
		/// </summary>
		public static void AddFilter(Android.Widget.TextView textView, Android.Text.IInputFilter filter)
		{
			var existingFilters = new List<Android.Text.IInputFilter>(textView.GetFilters());
			existingFilters.Add(filter);
			textView.SetFilters(existingFilters.ToArray());
		}
		#endregion
	}
}
