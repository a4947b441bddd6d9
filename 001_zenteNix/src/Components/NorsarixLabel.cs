/*
 * Adds bindable FontMonospace and Underline flags to a Label, both false by default; the class
 * itself only stores them and reacts to no change.
 */
using Xamarin.Forms;

namespace zenteNix.Components
{
    /// <summary>
    /// Label with monospace and underline options that the platform renderer applies.
    /// </summary>
    public class NorsarixLabel : Label
    {
        /// <summary>
        /// No propertyChanged callback: a change is seen only by whoever reads the property.
        /// </summary>
        public static readonly BindableProperty FontMonospaceProperty =
                BindableProperty.Create("FontMonospace", typeof(bool), typeof(NorsarixLabel), false);

        public static readonly BindableProperty UnderlineProperty =
                BindableProperty.Create("Underline", typeof(bool), typeof(NorsarixLabel), false);

        public bool FontMonospace
        {
            set { SetValue(FontMonospaceProperty, value); }
            get { return (bool)GetValue(FontMonospaceProperty); }
        }

        public bool Underline
        {
            set { SetValue(UnderlineProperty, value); }
            get { return (bool)GetValue(UnderlineProperty); }
        }
    }
}
