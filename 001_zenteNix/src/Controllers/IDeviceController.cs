using System.Threading.Tasks;
using Xamarin.Forms;
using zenteNix.Views;

namespace zenteNix.Controllers
{
    /// <summary>
    /// How screens are hosted and navigated on the device (PhoneController on phones).
    /// </summary>
    public interface IDeviceController
    {
        BaseView CurrentContentView { get; }
        BaseView DefaultContentView { get; }
        ContentPage CreateMasterPage();
        void SetMasterView(ContentPage contentPageMaster, BaseView contentViewMaster);
        Task InitPage(ContentPage p);
        Task PushDetail(BaseView view, bool isRoot);
        Task<eValidationResult> PopDetailView();
        void GenerateToolbarItems(ContentPage page);
    }
}
