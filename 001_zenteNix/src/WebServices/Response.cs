/*
 * Base class for service responses: a result flag, error code, error message and record count,
 * each written as an unqualified XML element. EnsureSuccessCode turns a false Result into an
 * exception that names the concrete response type.
 */
using System.Xml.Serialization;
using zenteNix.Helpers;

namespace zenteNix.WebServices
{
    public class Response
    {

        private int errorCodeField;

        private string errorMessageField;

        /// <summary>
        /// Defaults to false, so a response whose Result element was never set fails
        /// EnsureSuccessCode.
        /// </summary>
        private bool resultField;

        private int numberOfRecordsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int ErrorCode
        {
            get
            {
                return this.errorCodeField;
            }
            set
            {
                this.errorCodeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ErrorMessage
        {
            get
            {
                return this.errorMessageField;
            }
            set
            {
                this.errorMessageField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Result
        {
            get
            {
                return this.resultField;
            }
            set
            {
                this.resultField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int NumberOfRecords
        {
            get
            {
                return this.numberOfRecordsField;
            }
            set
            {
                this.numberOfRecordsField = value;
            }
        }

        /// <summary>
        /// GetType reports the runtime subclass, so a failed SetLogsResponse throws with
        /// "SetLogsResponse" alongside its ErrorCode and ErrorMessage. A true Result returns
        /// without checking ErrorCode.
        /// </summary>
        public void EnsureSuccessCode()
        {
            if (!this.Result)
            {
                throw new Helpers.NorsarixHttpResponseException(this.GetType().Name, this.ErrorCode, this.ErrorMessage);
            }
        }
    }
}
