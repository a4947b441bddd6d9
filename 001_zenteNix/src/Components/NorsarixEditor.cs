/*
 * Extends the Xamarin.Forms multiline editor with bindable settings for alignment, maximum length,
 * auto-completion and uppercase, and re-measures itself whenever its text changes. This class only
 * stores those settings; unlike NorsarixEntry, it does not apply Uppercase to the text itself.
 */
using Xamarin.Forms;

namespace zenteNix.Components
{
    public class NorsarixEditor : Editor
    {
        public static readonly BindableProperty XAlignProperty =
                BindableProperty.Create("XAlign", typeof(TextAlignment), typeof(NorsarixEditor), default(TextAlignment));

        /// <summary>
        /// Defaults to int.MaxValue, which leaves length effectively unlimited until a value is
        /// set.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
                BindableProperty.Create("MaxLength", typeof(int), typeof(NorsarixEditor), int.MaxValue);

        public static readonly BindableProperty DisableAutoCompletionProperty =
                BindableProperty.Create("DisableAutoCompletion", typeof(bool), typeof(NorsarixEditor), false);

        public static readonly BindableProperty UppercaseProperty =
                BindableProperty.Create("Uppercase", typeof(bool), typeof(NorsarixEditor), false);

        public NorsarixEditor()
            : base()
        {
            TextChanged += (sender, e) =>
            {
                // A text edit can change the number of lines, so the layout is asked to measure
                // the editor again and its height follows the content.
                InvalidateMeasure();
            };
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
    }
}
