/*
 * Checks whether the PDF is corrupted. If it is, the user is alerted, the file is deleted and the
 * backup from the model's f_backup_path is copied into its place. The return value still reports
 * true after the restore.
 */
using zenteNix.Controllers;
using zenteNix.Models;
using solbeRel;
using System;
using System.Threading.Tasks;

namespace zenteNix.ViewModels
{
    public class PdfViewModel : FileViewModel
    {
        public async Task<bool> CheckPDFCorruptedAndRestoreWithBackup()
        {
            bool pdfFileIsCorrupted = await PdfController.PDFIsCorrupted(this);

            if (pdfFileIsCorrupted)
            {
                await MainController.Instance.ViewController.DisplayAlert("IS_error", "IS_problempdfcorrupt", "OK");
                // The delete runs before the copy, so the backup is written into an empty path.
                await FileIO.DeleteFileAsync(this.Path);
                await FileIO.CopyFileAsync(this.Model.f_backup_path, this.Path);
            }
            return pdfFileIsCorrupted;
        }
    }
}
