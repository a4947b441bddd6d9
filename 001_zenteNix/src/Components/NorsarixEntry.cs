/*
 * Extends the Xamarin.Forms single-line entry with bindable settings for alignment, placeholder
 * colour, length and decimal limits, capitalisation, auto-completion and uppercase, plus two swipe
 * callbacks. Of these settings, only Uppercase acts inside the class, through a TextChanged
 * handler that rewrites the text in capitals. The other properties are only stored with their
 * defaults. OnLeftSwipe and OnRightSwipe forward a swipe to whatever handler is held in LeftSwipe
 * or RightSwipe.
 */
using System;

using Xamarin.Forms;

namespace zenteNix.Components
{
    public class NorsarixEntry : Entry
    {

        public NorsarixEntry()
            : base()
        {
            this.TextChanged += NorsarixEntry_TextChanged;
        }

        private void NorsarixEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Uppercase)
            {
                // Assigning Text raises TextChanged again, but ToUpper then returns the same text.
                // The null-conditional call keeps a null Text null, and ToUpper follows the
                // current culture.
                this.Text = this.Text?.ToUpper();
            }
        }

        /// <summary>
        /// These are plain delegate fields rather than events, so any code holding the entry can
        /// replace or invoke them, and assigning with = drops handlers already attached.
        /// </summary>
        public EventHandler LeftSwipe;
        public EventHandler RightSwipe;
        #region Properties
        public static readonly BindableProperty XAlignProperty =
                BindableProperty.Create("XAlign", typeof(TextAlignment), typeof(NorsarixEntry), default(TextAlignment));

        public static readonly BindableProperty PlaceholderTextColorProperty =
                BindableProperty.Create("PlaceholderTextColor", typeof(Color), typeof(NorsarixEntry), Color.Default);

        /// <summary>
        /// Defaults to int.MaxValue, meaning no practical limit unless a value is set.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
                BindableProperty.Create("MaxLength", typeof(int), typeof(NorsarixEntry), int.MaxValue);

        /// <summary>
        /// Both decimal limits default to 0.
        /// </summary>
        public static readonly BindableProperty MaxDecimalDigitsNumberProperty =
        BindableProperty.Create("MaxDecimalDigitsNumber", typeof(int), typeof(NorsarixEntry), 0);

        public static readonly BindableProperty MaxDecimalNumberProperty =
        BindableProperty.Create("MaxDecimalNumber", typeof(int), typeof(NorsarixEntry), 0);


        public static readonly BindableProperty DisableAutoCapitalizeProperty =
                BindableProperty.Create("DisableAutoCapitalize", typeof(bool), typeof(NorsarixEntry), false);

        public static readonly BindableProperty DisableAutoCompletionProperty =
                BindableProperty.Create("DisableAutoCompletion", typeof(bool), typeof(NorsarixEntry), false);

        public static readonly BindableProperty UppercaseProperty =
                BindableProperty.Create("Uppercase", typeof(bool), typeof(NorsarixEntry), false);

        public bool DisableAutoCapitalize
        {
            set { SetValue(DisableAutoCapitalizeProperty, value); }
            get { return (bool)GetValue(DisableAutoCapitalizeProperty); }
        }

        public bool DisableAutoCompletion
        {
            set { SetValue(DisableAutoCompletionProperty, value); }
            get { return (bool)GetValue(DisableAutoCompletionProperty); }
        }

        public bool Uppercase
        {
            set { SetValue(UppercaseProperty, value); }
            get { return (bool)GetValue(UppercaseProperty); }
        }

        public int MaxLength
        {
            set { SetValue(MaxLengthProperty, value); }
            get { return (int)GetValue(MaxLengthProperty); }
        }

        public TextAlignment XAlign
        {
            set { SetValue(XAlignProperty, value); }
            get { return (TextAlignment)GetValue(XAlignProperty); }
        }

        public Color PlaceholderTextColor
        {
            set { SetValue(PlaceholderTextColorProperty, value); }
            get { return (Color)GetValue(PlaceholderTextColorProperty); }
        }

        public int MaxDecimalDigitsNumber
        {
            set { SetValue(MaxDecimalDigitsNumberProperty, value); }
            get { return (int)GetValue(MaxDecimalDigitsNumberProperty); }
        }

        public int MaxDecimalNumber
        {
            set { SetValue(MaxDecimalNumberProperty, value); }
            get { return (int)GetValue(MaxDecimalNumberProperty); }
        }
        #endregion

        public void OnLeftSwipe(object sender, EventArgs e)
        {
            // Has the EventHandler shape, so it can be subscribed to a swipe event directly. It
            // passes the entry rather than the original sender, and does nothing when no handler
            // is set.
            LeftSwipe?.Invoke(this, e);
        }

        public void OnRightSwipe(object sender, EventArgs e)
        {
            RightSwipe?.Invoke(this, e);
        }
    }
}
