using System;
using Xamarin.Forms;

namespace zenteNix.Components
{
    /// <summary>
    /// List view whose platform renderer supplies ScrollToTop.
    /// </summary>
    public class NorsarixListView : ListView
    {
        /// <summary>
        /// Asks for one cell kept per item, which the default RetainElement caching of the list
        /// already gives, so rows holding inputs keep their state while scrolling.
        /// </summary>
        public static readonly BindableProperty CellsInDicoProperty =
                BindableProperty.Create("CellsInDico", typeof(bool), typeof(NorsarixListView), false);

        public bool CellsInDico
        {
            set { SetValue(CellsInDicoProperty, value); }
            get { return (bool)GetValue(CellsInDicoProperty); }
        }

        public Action ScrollToTop { get; set; }
    }
}
