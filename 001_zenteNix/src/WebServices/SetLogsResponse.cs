#region Using Directives

using zenteNix.Models;
using zenteNix.Helpers;
using Newtonsoft.Json;
using System.Xml.Serialization;

#endregion

namespace zenteNix.WebServices
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "https://norsarix/")]
    public class SetLogsResponse : Response
    {

        private int lastSequenceNumberField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int LastSequenceNumber
        {
            get
            {
                return this.lastSequenceNumberField;
            }
            set
            {
                this.lastSequenceNumberField = value;
            }
        }
    }
}
