using System;
using System.Threading.Tasks;
using solbeRel;
using Xamarin.Forms;
using zenteNix.Controllers;

namespace zenteNix.Views
{
    /// <summary>
    /// Body of every screen: hosted in a ContentPage by the device controller, with a
    /// pushing / pushed / popping / popped life cycle.
    /// </summary>
    public abstract class BaseView : ContentView
    {
        public event Action<BaseView> Popped;

        public string Title { get; set; }

        public Translator Translate => Translator.Instance;

        /// <summary>
        /// The page hosting this view, or null while the view is not on a page.
        /// </summary>
        public Page ParentPage
        {
            get
            {
                Element element = Parent;
                while (element != null && !(element is Page))
                {
                    element = element.Parent;
                }
                return (Page)element;
            }
        }

        /// <summary>
        /// Pushes the view on the navigation page (a root view is only made current), rebuilds the
        /// page's toolbar and runs OnAppearing. The callback gets whether the view was shown.
        /// </summary>
        public async Task Show(bool tabIsVisible = false, bool isRoot = false, Action<bool> callback = null)
        {
            try
            {
                RaisePushing();
                await MainController.Instance.DeviceController.PushDetail(this, isRoot);
                MainController.Instance.DeviceController.GenerateToolbarItems(MainController.Instance.ViewController.CurrentPage);
                RaisePushed();
                await OnAppearing();
            }
            catch
            {
                callback?.Invoke(false);
                throw;
            }
            callback?.Invoke(true);
        }

        public virtual Task OnAppearing()
        {
            return Task.CompletedTask;
        }

        public virtual void OnPushing() { }

        public virtual void OnPushed() { }

        public virtual void OnPopping() { }

        public virtual void OnPopped() { }

        public void RaisePushing()
        {
            OnPushing();
        }

        public void RaisePushed()
        {
            OnPushed();
        }

        public void RaisePopping()
        {
            OnPopping();
        }

        public void RaisePopped()
        {
            OnPopped();
            Popped?.Invoke(this);
        }
    }
}
