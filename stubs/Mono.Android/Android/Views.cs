// Stands in for Android's Android.Graphics, Android.Text, Android.Views and Android.Widget (Mono.Android): the native
// views behind the app's renderers, with the text input filters applied as on the device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Java.Lang;

namespace Android.Graphics
{
	public struct Color
	{
		public Color(int argb)
		{
			ToArgb = argb;
		}

		public int ToArgb { get; }

		public static Color ParseColor(string colorString)
		{
			// Only hex is read, with or without a leading '#': a six-digit value gets alpha FF, so
			// "#336699" gives 0xFF336699, while a colour name such as "red", which Android
			// accepts, throws here.
			var hex = colorString.TrimStart('#');
			long value = long.Parse(hex, NumberStyles.HexNumber);
			return new Color((int)(hex.Length == 6 ? value | 0xFF000000 : value));
		}

		public static implicit operator int(Color color) => color.ToArgb;
	}

	public class Typeface : Java.Lang.Object
	{
		public static Typeface Monospace { get; } = new Typeface();
	}

	[Flags]
	public enum PaintFlags { UnderlineText = 0x8, StrikeThruText = 0x10 }
}

namespace Android.Graphics.Drawables
{
	/// <summary>
	/// Only named by an import of the app.
	/// </summary>
	public class Drawable : Java.Lang.Object
	{
	}
}

namespace Android.Text
{
	public interface IInputFilter
	{
		ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}

	public interface ISpanned : ICharSequence
	{
	}

	public class SpannedString : Java.Lang.Object, ISpanned
	{
		readonly string _Text;

		public SpannedString(string text)
		{
			_Text = text;
		}

		public char CharAt(int index) => _Text[index];
		public int Length() => _Text.Length;
		public override string ToString() => _Text;
		public IEnumerator<char> GetEnumerator() => _Text.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
	{
		public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			var text = source.ToString().Substring(start, end - start);
			var upper = text.ToUpperInvariant();
			return upper == text ? null : new Java.Lang.String(upper);
		}
	}

	public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		readonly int _Max;

		public InputFilterLengthFilter(int max)
		{
			_Max = max;
		}

		public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			int keep = _Max - (dest.Length() - (dend - dstart));
			if (keep <= 0)
				return new Java.Lang.String("");
			if (keep >= end - start)
				return null;
			keep += start;
			if (char.IsHighSurrogate(source.CharAt(keep - 1)) && --keep == start)
				return new Java.Lang.String("");
			return new Java.Lang.String(source.ToString().Substring(start, keep - start));
		}
	}

	[Flags]
	public enum InputTypes { ClassText = 0x1, ClassNumber = 0x2, TextVariationPassword = 0x80, NumberFlagSigned = 0x1000, NumberFlagDecimal = 0x2000 }
}

namespace Android.Text.Method
{
	/// <summary>
	/// Only named by an import of the app.
	/// </summary>
	public class DigitsKeyListener : Java.Lang.Object
	{
	}
}

namespace Android.Views
{
	[Flags]
	public enum GravityFlags { NoGravity = 0, CenterHorizontal = 0x1, Left = 0x3, Right = 0x5, Start = 0x800003, End = 0x800005 }

	public class View : Java.Lang.Object
	{
		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		/// <summary>
		/// Defaults to 0, not Android's NO_ID of -1, so FindViewById(0) returns a view whose id was
		/// never set.
		/// </summary>
		public int Id { get; set; }
		/// <summary>
		/// Always null, the value Android gives for a view not attached to a window.
		/// </summary>
		public Android.OS.IBinder WindowToken => null;
		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public virtual View FindViewById(int id)
		{
			return Id == id ? this : null;
		}

		protected virtual void OnDetachedFromWindow()
		{
		}

		internal void DetachFromWindow() => OnDetachedFromWindow();

		internal void RaiseFocusChange(bool hasFocus) => FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus));

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; }
		}
	}

	public class ViewGroup : View
	{
		readonly List<View> _Children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public void AddView(View child) => _Children.Add(child);

		public override View FindViewById(int id)
		{
			return base.FindViewById(id) ?? _Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
		}
	}
}

namespace Android.Views.InputMethods
{
	[Flags]
	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }

	public class InputMethodManager : Java.Lang.Object
	{
		/// <summary>
		/// There is no soft keyboard on the desktop: nothing to hide.
		/// </summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
	}
}

namespace Android.Widget
{
	using Android.Graphics;
	using Android.Text;
	using Android.Views;

	public class TextView : View
	{
		string _Text = "";
		IInputFilter[] _Filters = new IInputFilter[0];

		public TextView(Context context) : base(context)
		{
		}

		internal event Action TextChanged;

		/// <summary>
		/// setText: the whole text goes through the input filters.
		/// </summary>
		public string Text
		{
			get { return _Text; }
			set { Replace(0, _Text.Length, value ?? "", new SpannedString(""), 0, 0); }
		}

		public Typeface Typeface { get; set; }
		public PaintFlags PaintFlags { get; set; }
		public GravityFlags Gravity { get; set; }
		public InputTypes InputType { get; set; }
		public Color HintTextColor { get; private set; }
		public int MaxLines { get; private set; } = int.MaxValue;
		public bool SelectAllOnFocus { get; private set; }

		public void SetHintTextColor(Color color) => HintTextColor = color;
		public void SetMaxLines(int maxLines) => MaxLines = maxLines;
		public void SetSelectAllOnFocus(bool selectAllOnFocus) => SelectAllOnFocus = selectAllOnFocus;
		public void SetRawInputType(InputTypes type) => InputType = type;
		public IInputFilter[] GetFilters() => _Filters;
		public void SetFilters(IInputFilter[] filters) => _Filters = filters;

		/// <summary>
		/// Typing: the field's text is deleted, then each character is inserted at the end, every edit going through
		/// the filters with the current text as destination.
		/// </summary>
		internal void Type(string text)
		{
			Replace(0, _Text.Length, "", new SpannedString(_Text), 0, _Text.Length);
			foreach (char c in text ?? "")
				Replace(_Text.Length, _Text.Length, c.ToString(), new SpannedString(_Text), _Text.Length, _Text.Length);
		}

		void Replace(int start, int end, string source, ISpanned dest, int dstart, int dend)
		{
			ICharSequence text = new Java.Lang.String(source);
			foreach (var filter in _Filters)
				text = filter.FilterFormatted(text, 0, text.Length(), dest, dstart, dend) ?? text;
			var result = _Text.Substring(0, start) + text.ToString() + _Text.Substring(end);
			// An edit that leaves the text as it was raises no TextChanged, whereas Android
			// notifies its text watchers on every setText.
			if (result == _Text)
				return;
			_Text = result;
			TextChanged?.Invoke();
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}

		public int SelectionStart { get; private set; }

		/// <summary>
		/// The index is stored unchecked, where Android throws IndexOutOfBoundsException for an
		/// index beyond the text.
		/// </summary>
		public void SetSelection(int index) => SelectionStart = index;
	}

	public class ListView : View
	{
		public ListView(Context context) : base(context)
		{
		}

		public int SelectedPosition { get; private set; }

		public void SetSelection(int position) => SelectedPosition = position;
		/// <summary>
		/// Moves the selection too, while Android only scrolls toward the position.
		/// </summary>
		public void SmoothScrollToPosition(int position) => SelectedPosition = position;
	}

	public class SearchView : ViewGroup
	{
		public SearchView(Context context) : base(context)
		{
			AddView(new EditText(context) { Id = context.Resources.GetIdentifier("android:id/search_src_text", null, null) });
		}

		internal EditText QueryField => (EditText)FindViewById(Context.Resources.GetIdentifier("android:id/search_src_text", null, null));
	}
}
