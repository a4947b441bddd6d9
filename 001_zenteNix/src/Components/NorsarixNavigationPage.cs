using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using zenteNix.Views;

namespace zenteNix.Components
{
    public class NorsarixNavigationEventArgs : EventArgs
    {
        public NorsarixNavigationEventArgs(Page page)
        {
            Page = page;
        }

        /// <summary>
        /// The page about to be popped.
        /// </summary>
        public Page Page { get; }

        /// <summary>
        /// Set by a handler: the pop goes on only if this ends true.
        /// </summary>
        public Task<bool> TaskResult { get; set; }
    }

    /// <summary>
    /// Navigation page whose pops the current page can veto through Popping (the platform
    /// renderer routes every pop through RaisePopping).
    /// </summary>
    public class NorsarixNavigationPage : NavigationPage
    {
        public event EventHandler<NorsarixNavigationEventArgs> Popping;

        public NorsarixNavigationPage(Page root) : base(root)
        {
        }

        /// <summary>
        /// Raises Popping, waits for the answer, then tells the popped view and runs the pop;
        /// returns false when the pop was refused.
        /// </summary>
        public async Task<bool> RaisePopping(Page page, Func<Task<bool>> pop)
        {
            var args = new NorsarixNavigationEventArgs(page);
            Popping?.Invoke(this, args);
            if (args.TaskResult != null && !await args.TaskResult)
            {
                return false;
            }
            ((page as ContentPage)?.Content as BaseView)?.RaisePopping();
            return await pop();
        }
    }
}
