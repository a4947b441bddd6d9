// Stands in for Syncfusion's SfPdfViewer for Xamarin.Forms: pages are not drawn; the loaded document's text fields are
// shown as a name Label and an Entry each, and SaveDocumentAsync writes the entered values back into the PDF.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public enum PageViewMode
    {
        PageByPage,
        Continuous
    }

    public class FormFieldValueChangedEventArgs : EventArgs
    {
    }

    public class Toolbar
    {
        private readonly Dictionary<string, bool> _ItemVisibility = new Dictionary<string, bool>();

        public void SetToolbarItemVisibility(string toolbarKey, bool isVisible)
        {
            // Only records the setting, and nothing in this stub reads it, so no item is hidden or
            // shown, unlike Syncfusion's viewer, whose toolbar does hide or show the item.
            _ItemVisibility[toolbarKey] = isVisible;
        }
    }

    public class SfPdfViewer : ContentView
    {
        public static readonly BindableProperty InputFileStreamProperty = BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfPdfViewer)bindable).LoadDocument((Stream)newValue));

        private byte[] _Document;
        private readonly Dictionary<string, Entry> _Entries = new Dictionary<string, Entry>();

        public Stream InputFileStream
        {
            get { return (Stream)GetValue(InputFileStreamProperty); }
            set { SetValue(InputFileStreamProperty, value); }
        }

        public bool EnableFormFilling { get; set; } = true;

        /// <summary>
        /// This flag, BookmarkNavigationEnabled and PageViewMode are only stored; this stub draws
        /// no toolbar, bookmarks or pages, whatever they are set to, unlike Syncfusion's viewer.
        /// </summary>
        public bool IsToolbarVisible { get; set; } = true;

        public bool BookmarkNavigationEnabled { get; set; } = true;

        public Toolbar Toolbar { get; } = new Toolbar();

        public PageViewMode PageViewMode { get; set; } = PageViewMode.Continuous;

        public event EventHandler<FormFieldValueChangedEventArgs> FormFieldValueChanged;

        /// <summary>
        /// Lists the text fields; read-only fields (or all, without form filling) cannot be edited.
        /// </summary>
        private void LoadDocument(Stream stream)
        {
            StackLayout _Fields = new StackLayout();
            _Entries.Clear();
            _Document = null;
            if (stream != null)
            {
                MemoryStream _Bytes = new MemoryStream();
                stream.Position = 0;
                stream.CopyTo(_Bytes);
                _Document = _Bytes.ToArray();
                using (PdfLoadedDocument _LoadedDocument = new PdfLoadedDocument(_Document))
                {
                    foreach (PdfField _Field in _LoadedDocument.Form?.Fields ?? new List<PdfField>())
                    {
                        if (_Field is PdfLoadedTextBoxField _TextBox)
                        {
                            Entry _Entry = new Entry { Placeholder = _TextBox.Name, Text = _TextBox.Text, IsReadOnly = _TextBox.ReadOnly || !EnableFormFilling };
                            _Entry.TextChanged += (sender, e) => FormFieldValueChanged?.Invoke(this, new FormFieldValueChangedEventArgs());
                            _Fields.Children.Add(new Label { Text = _TextBox.Name });
                            _Fields.Children.Add(_Entry);
                            _Entries[_TextBox.Name] = _Entry;
                        }
                    }
                }
            }
            Content = new ScrollView { Content = _Fields };
        }

        /// <summary>
        /// The loaded document with the values of the editable entries, as a new stream at position 0.
        /// </summary>
        public Task<Stream> SaveDocumentAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            MemoryStream _Saved = new MemoryStream();
            using (PdfLoadedDocument _LoadedDocument = new PdfLoadedDocument(_Document))
            {
                foreach (PdfField _Field in _LoadedDocument.Form?.Fields ?? new List<PdfField>())
                {
                    if (_Field is PdfLoadedTextBoxField _TextBox && _Entries.TryGetValue(_TextBox.Name, out Entry _Entry)
                        && !_Entry.IsReadOnly && (_Entry.Text ?? "") != _TextBox.Text)
                    {
                        _TextBox.Text = _Entry.Text ?? "";
                    }
                }
                _LoadedDocument.Save(_Saved);
            }
            _Saved.Position = 0;
            return Task.FromResult<Stream>(_Saved);
        }
    }
}
