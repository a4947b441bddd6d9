/*
 * Base view-model for a stored file record. Each mapped property reads and writes a named value
 * through the base class input store, and its Input attribute gives the model column. Path is the
 * exception: it reads the model field directly. FileNameWithoutExtension is computed from Path and
 * FileName, so the FileName setter also sends a change notice for it. On deletion, the record's
 * database row is removed first, then the file at the model path, using the platform file service.
 */
using solbeRel.DependencyServices;
using System;
using System.IO;
using zenteNix.Models;
using Xamarin.Forms.Xaml;
using zenteNix.Controllers;
using zenteNix.Components;

namespace zenteNix.ViewModels
{
    public abstract class FileViewModel : BaseViewModel<file>
    {
        #region Public Variables

        [Input(null, null, null, null, null, null, null, null, "f_fk_guid", false, null, false, null)]
        public Guid CheckGuid
        {
            get { return GetInputValue("CheckGuid"); }
            set { SetInputValue(value, "CheckGuid"); }
        }

        /// <summary>
        /// CheckGuid and Check both name f_fk_guid as their column argument, so the key and the
        /// CheckViewModel point at the same column.
        /// </summary>
        [Input(null, null, null, null, null, null, null, null, "f_fk_guid", false, null, false, null)]
        public CheckViewModel Check
        {
            get { return GetInputValue("Check"); }
            set { SetInputValue(value, "Check"); }
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        [Input(null, null, null, null, null, null, null, null, "f_filename", false, null, false, null)]
        public string FileName
        {
            get { return GetInputValue("FileName"); }
            // The second notification is needed because FileNameWithoutExtension has no setter of
            // its own; without it, bound views would keep showing the old name.
            set { SetInputValue(value, "FileName"); RaisePropertyChanged("FileNameWithoutExtension", false); }
        }

        public string FileNameWithoutExtension
        {
            // Computed again on every read: Path and FileName are joined with the platform
            // separator, for example "docs" and "a.pdf" give "docs/a.pdf", and the result goes to
            // the platform file service to drop the extension.
            get { return PlatformServices.Get<IDS_FileIO>().GetFileNameWithoutExtension(System.IO.Path.Combine(Path, FileName)); }
        }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        /// <value>The creation date.</value>
        [Input(null, null, null, null, null, null, null, null, "f_creationdate", false, null, false, null)]
        public DateTime? CreationDate
        {
            get { return GetInputValue("CreationDate"); }
            set { SetInputValue(value, "CreationDate"); }
        }

        /// <summary>
        /// Gets or sets the modification date.
        /// </summary>
        /// <value>The modification date.</value>
        [Input(null, null, null, null, null, null, null, null, "f_modificationdate", false, null, false, null)]
        public DateTime? ModificationDate
        {
            get { return GetInputValue("ModificationDate"); }
            set { SetInputValue(value, "ModificationDate"); }
        }

        /// <summary>
        /// Gets or sets the type of the file.
        /// </summary>
        /// <value>The type of the file.</value>
        [Input(null, null, null, null, null, null, null, null, "f_type", false, null, false, null)]
        public string FileType
        {
            get { return GetInputValue("FileType"); }
            set { SetInputValue(value, "FileType"); }
        }

        [Input(null, null, null, null, null, null, null, null, "f_main", false, null, false, null)]
        public bool IsMain
        {
            get { return GetInputValue("IsMain"); }
            set { SetInputValue(value, "IsMain"); }
        }
        #endregion
        public string Path
        {
            // This goes straight to the model rather than through the input store, and this class
            // gives it no setter.
            get { return Model.f_path; }
        }


        public override void OnDeleted()
        {
            base.OnDeleted();

            // The row is deleted only after the base step has run. The file is handled last, and
            // DeleteFile is called only when something exists at f_path, so a missing file skips
            // that call.
            MainController.Instance.DBConnection.Delete(Model);

            if (PlatformServices.Get<IDS_FileIO>().FileExists(Model.f_path))
                PlatformServices.Get<IDS_FileIO>().DeleteFile(Model.f_path);
        }
    }
}
