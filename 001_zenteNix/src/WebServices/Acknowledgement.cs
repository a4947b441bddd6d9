using System;
using System.Xml.Serialization;

namespace zenteNix.WebServices
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "https://norsarix/")]
    public class Acknowledgement
    {

        private EAcknowledgementAction actionField;

        private string gUIDField;

        private EAcknowledgementType typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EAcknowledgementAction Action
        {
            get
            {
                return this.actionField;
            }
            set
            {
                this.actionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string GUID
        {
            get
            {
                return this.gUIDField;
            }
            set
            {
                this.gUIDField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EAcknowledgementType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
    }

    /// <summary>
    /// Operation of the acknowledged log, as in Log.OperationType.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "https://norsarix/")]
    public enum EAcknowledgementAction
    {
        C,
        U,
        D
    }

    /// <summary>
    /// Whether the acknowledged log carried a data row or a file.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "https://norsarix/")]
    public enum EAcknowledgementType
    {
        Data,
        File
    }
}
