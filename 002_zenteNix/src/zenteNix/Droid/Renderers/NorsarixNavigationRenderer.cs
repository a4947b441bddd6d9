/*
 * Android navigation renderer for NorsarixNavigationPage. Pushes go straight to the base class.
 * Pops are sent through the page's RaisePopping, with the base pop wrapped in a delegate.
 * Detaching from the window is passed to the base class only while an element is still attached.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.View;
using zenteNix.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms.Platform.Android.FastRenderers;
using Page = Xamarin.Forms.Page;
using Xamarin.Forms.Internals;
using zenteNix;
using zenteNix.Components;

namespace zenteNix.Droid.Renderers
{
    public class NorsarixNavigationRenderer : NavigationPageRenderer
    {
        public NorsarixNavigationRenderer(Context context) : base(context)
        {

        }

        #region Local methods

        public zenteNix.Components.NorsarixNavigationPage NorsarixNavigationPage
        {
            get { return (zenteNix.Components.NorsarixNavigationPage)Element; }
        }

        protected override Task<bool> OnPushAsync(Page view, bool animated)
        {
            return base.OnPushAsync(view, animated);
        }

        protected override Task<bool> OnPopViewAsync(Page page, bool animated)
        {
            // The base pop is not called directly. It is wrapped in an async delegate passed to
            // RaisePopping, and the task that RaisePopping returns becomes the result of the pop.
            return NorsarixNavigationPage.RaisePopping(page, async () =>
            {
                return await base.OnPopViewAsync(page, animated);
            });
        }

        protected override void OnDetachedFromWindow()
        {
            // With no element attached, the base detach logic is skipped.
            if (Element == null)
                return;

            base.OnDetachedFromWindow();
        }

        #endregion
    }
}
