/*
 * Lists the PDF files of a parent view model. The search bar is hidden, and the master FileType
 * filter is set to "pdf".
 */
using Newtonsoft.Json;


using zenteNix.Models;
using zenteNix.Components;
using zenteNix.Controllers;

namespace zenteNix.ViewModels
{
    public class PdfListViewModel : BaseListViewModel<PdfViewModel>
    {
        public BaseViewModel ParentViewModel { get; private set; }

        public PdfListViewModel(BaseViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            IsSearchBarVisible = false;
            SearchFilters.MasterFilter["FileType"].Value = "pdf";
        }
    }
}
