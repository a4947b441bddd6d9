using zenteNix.Models;
using System.IO;

namespace zenteNix.ViewModels
{
    class PdfViewerViewModel : BaseViewModel
    {
        PdfViewModel _PdfViewModel;
        public PdfViewModel PdfViewModel
        {
            get { return _PdfViewModel; }
            set
            {
                _PdfViewModel = value;
                RaisePropertyChanged(nameof(PdfViewModel));
            }
        }

        Stream _PdfDocumentStream;
        public Stream PdfDocumentStream
        {
            get { return _PdfDocumentStream; }
            set
            {
                _PdfDocumentStream = value;
                RaisePropertyChanged(nameof(PdfDocumentStream));
            }
        }

        bool _Edit;
        public bool Edit
        {
            get { return _Edit; }
            set
            {
                _Edit = value;
                RaisePropertyChanged(nameof(Edit));
            }
        }

        /// <summary>
        /// The whole file (unless a document is given) is read into memory when the view model is
        /// built, so a missing file or a read failure happens here, not at display time.
        /// </summary>
        public PdfViewerViewModel(PdfViewModel pdfViewModel, bool edit, byte[] document = null)
        {
            // Fields are set directly, with no change notification, because nothing is bound yet.
            this._PdfViewModel = pdfViewModel;
            byte[] documentBytes = document ?? solbeRel.DependencyServices.PlatformServices.Get<solbeRel.DependencyServices.IDS_FileIO>().ReadAllBytes(pdfViewModel.Path);
            _PdfDocumentStream = new MemoryStream(documentBytes);
            this._Edit = edit;
        }
    }
}
