/*
 * Adds a bindable PlaceholderTextColor to a SearchBar; it defaults to Color.Default and is only
 * stored here, with no change callback.
 */
using Xamarin.Forms;

namespace zenteNix.Components
{
    /// <summary>
    /// Search bar whose placeholder colour the platform renderer applies.
    /// </summary>
    public class NorsarixSearchBar : SearchBar
    {
        public static readonly BindableProperty PlaceholderTextColorProperty =
                BindableProperty.Create("PlaceholderTextColor", typeof(Color), typeof(NorsarixSearchBar), Color.Default);

        public Color PlaceholderTextColor
        {
            set { SetValue(PlaceholderTextColorProperty, value); }
            get { return (Color)GetValue(PlaceholderTextColorProperty); }
        }
    }
}
