using zenteNix.Models;
using zenteNix.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace zenteNix.WebServices
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "https://norsarix/")]
    public class SetLogsRequest : Request
    {

        private System.Collections.Generic.List<Log> logsField;

        private System.Nullable<bool> multiPartFinish;

        private System.Nullable<bool> isMultiPart;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public System.Collections.Generic.List<Log> Logs
        {
            get
            {
                return this.logsField;
            }
            set
            {
                this.logsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Nullable<bool> MultiPartFinish
        {
            get
            {
                return this.multiPartFinish;
            }
            set
            {
                this.multiPartFinish = value;
                RaisePropertyChanged("MultiPartFinish");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Nullable<bool> IsMultiPart
        {
            get
            {
                return this.isMultiPart;
            }
            set
            {
                this.isMultiPart = value;
                RaisePropertyChanged("IsMultiPart");
            }
        }
    }
}
