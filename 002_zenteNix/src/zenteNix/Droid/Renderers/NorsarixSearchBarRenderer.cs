/*
 * Android renderer for NorsarixSearchBar that applies PlaceholderTextColor to the hint of the
 * search field inside the native search view. It runs when an element is attached and whenever
 * that property changes.
 */
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using zenteNix.Components;
using zenteNix.Droid.Renderers;
using Xamarin.Forms;

using Xamarin.Forms.Platform.Android;
using SearchBar = Xamarin.Forms.SearchBar;

namespace zenteNix.Droid.Renderers
{
	public class NorsarixSearchBarRenderer : SearchBarRenderer
	{
		public NorsarixSearchBarRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
		{
			base.OnElementChanged(e);

			var xamarinSearchBar = (NorsarixSearchBar)Element;
			SetPlaceholderTextColor(xamarinSearchBar);
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			var xamarinSearchBar = (NorsarixSearchBar)Element;

			if (e.PropertyName == NorsarixSearchBar.PlaceholderTextColorProperty.PropertyName)
				SetPlaceholderTextColor(xamarinSearchBar);
		}

		private void SetPlaceholderTextColor(NorsarixSearchBar xamarinSearchBar)
		{
			// Color.Default leaves the platform hint color in place.
			if (xamarinSearchBar.PlaceholderTextColor != Xamarin.Forms.Color.Default)
			{
				// The inner text field is found through the framework's search_src_text view id
				// and then cast to EditText.
				int resourceIdentifier = Control.Context.Resources.GetIdentifier("android:id/search_src_text", null, null);
				EditText autoComplete = (Control.FindViewById(resourceIdentifier)) as EditText;
				autoComplete.SetHintTextColor(xamarinSearchBar.PlaceholderTextColor.ToAndroid());
			}
		}
	}
}
