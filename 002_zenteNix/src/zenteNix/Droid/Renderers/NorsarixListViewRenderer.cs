/*
 * Android renderer for NorsarixListView that hands the component a ScrollToTop delegate. Calling
 * that delegate selects the first row of the native list and scrolls smoothly to it.
 */
using Android.Content;
using Android.Runtime;
using Android.Widget;
using zenteNix.Components;
using zenteNix.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using ListView = Xamarin.Forms.ListView;

namespace zenteNix.Droid.Renderers
{
	public class NorsarixListViewRenderer : ListViewRenderer
	{
		public NorsarixListViewRenderer(Context context) : base(context)
		{
		}

        /// <summary>
        /// The delegate is assigned on every element change, so it always points at this renderer's
        /// control.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
			((NorsarixListView)Element).ScrollToTop = ScrollToTop;
		}

		private void ScrollToTop()
		{
			Control.SetSelection(0);
			Control.SmoothScrollToPosition(0);
		}

	}
}
