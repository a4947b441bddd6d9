/*
 * Lists the image files of a parent view model. The search bar is hidden, and the master FileType
 * filter is set to "img".
 */
using Newtonsoft.Json;


using zenteNix.Models;
using zenteNix.Components;

namespace zenteNix.ViewModels
{
    public class PictureListViewModel:BaseListViewModel<PictureViewModel>
    {
        public BaseViewModel ParentViewModel { get; private set; }

        public PictureListViewModel(BaseViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            IsSearchBarVisible = false;
            SearchFilters.MasterFilter["FileType"].Value = "img";
        }
    }
}
