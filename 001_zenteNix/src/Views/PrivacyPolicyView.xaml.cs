using zenteNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyView : BaseView
    {
        public PrivacyPolicyView()
        {
            // Builds the compiled XAML; its bindings resolve only once BindingContext is set.
            InitializeComponent();
        }
    }
}
