using System;
using System.IO;
using solbeRel;
using zenteNix.Models;

namespace zenteNix.Helpers
{
    /// <summary>
    /// Exception meant for the user: shown as an information toast and not reported. A message
    /// that is a text key (IS_…) is translated.
    /// </summary>
    public class NorsarixException : Exception
    {
        public NorsarixException(string message, Exception inner = null) : base(Translator.Instance[message], inner)
        {
        }
    }

    public class NorsarixNoConnectionException : NorsarixException
    {
        public NorsarixNoConnectionException() : base("IS_NoNetwork")
        {
        }
    }

    /// <summary>
    /// The web service refused the login or the password.
    /// </summary>
    public class InvalidUserOrPasswordException : NorsarixException
    {
        public InvalidUserOrPasswordException(Exception inner = null) : base("IS_invalid_user_or_password", inner)
        {
        }
    }

    /// <summary>
    /// The web service did not answer in time (unlike a cancel asked by the user).
    /// </summary>
    public class TimeOutException : NorsarixException
    {
        public TimeOutException(Exception inner = null) : base("IS_timeout", inner)
        {
        }
    }

    /// <summary>
    /// A web-service answer with Result = false.
    /// </summary>
    public class NorsarixHttpResponseException : NorsarixException
    {
        public NorsarixHttpResponseException(string responseTypeName, int errorCode, string errorMessage)
            : base($"{responseTypeName} : error {errorCode} : {errorMessage}")
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Upload of one log row failed.
    /// </summary>
    public class UploadLogDataException : NorsarixException
    {
        public UploadLogDataException(Log log, Exception inner)
            : base($"Upload of {log.DataType} {log.DataGuid} ({log.OperationType}) failed : {inner?.Message}", inner)
        {
        }
    }

    public class SyncFileException : NorsarixException
    {
        public SyncFileException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A PDF that cannot be read or saved; its path and size go into Data for the report.
    /// </summary>
    public class ProblemPdfException : NorsarixException
    {
        public ProblemPdfException(string message, string pdfPath, Stream content, Exception inner = null) : base(message, inner)
        {
            Data["PdfPath"] = pdfPath;
            Data["ContentLength"] = content != null && content.CanSeek ? content.Length.ToString() : "unknown";
        }
    }
}
