/*
 * Content view whose constructor only loads its layout, adding no behavior.
 */
namespace zenteNix.Views {
    public partial class CommentOutItemView : global::Xamarin.Forms.ContentView {
        
        public CommentOutItemView() {
            this.InitializeComponent();
        }
    }
}
