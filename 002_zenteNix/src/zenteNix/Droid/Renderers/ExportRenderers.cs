using Xamarin.Forms;
using zenteNix.Components;
using zenteNix.Droid.Renderers;

// Each custom element is drawn by the renderer of the same name.
[assembly: ExportRenderer(typeof(NorsarixEntry), typeof(NorsarixEntryRenderer))]
[assembly: ExportRenderer(typeof(NorsarixNumBox), typeof(NorsarixNumBoxRenderer))]
[assembly: ExportRenderer(typeof(NorsarixLabel), typeof(NorsarixLabelRenderer))]
[assembly: ExportRenderer(typeof(NorsarixSearchBar), typeof(NorsarixSearchBarRenderer))]
[assembly: ExportRenderer(typeof(NorsarixListView), typeof(NorsarixListViewRenderer))]
[assembly: ExportRenderer(typeof(NorsarixNavigationPage), typeof(NorsarixNavigationRenderer))]
