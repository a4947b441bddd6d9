using System.Collections.Generic;
using System.Xml.Serialization;
using zenteNix.Models;
using zenteNix.Helpers;
using Newtonsoft.Json;

namespace zenteNix.WebServices
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "https://norsarix/")]
    public class SetAcknowledgementsRequest : Request
    {
        private System.Collections.Generic.List<Acknowledgement> acknowledgementsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public System.Collections.Generic.List<Acknowledgement> Acknowledgements
        {
            get
            {
                return this.acknowledgementsField;
            }
            set
            {
                this.acknowledgementsField = value;
            }
        }
    }
}
