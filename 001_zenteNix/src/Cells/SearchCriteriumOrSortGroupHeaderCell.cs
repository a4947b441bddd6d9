using Xamarin.Forms;

namespace zenteNix.Cells
{
    /// <summary>
    /// Header of a category of the filter editor's criteria and sort fields.
    /// </summary>
    public class SearchCriteriumOrSortGroupHeaderCell : ViewCell
    {
        public SearchCriteriumOrSortGroupHeaderCell()
        {
            var labelKey = new Label { TextColor = Color.Black, FontAttributes = FontAttributes.Bold, FontSize = 18, VerticalOptions = LayoutOptions.CenterAndExpand };
            labelKey.SetBinding(Label.TextProperty, "Key");
            View = new StackLayout { BackgroundColor = Color.FromHex("#E8E8E8"), Padding = 5, Children = { labelKey } };
        }
    }
}
