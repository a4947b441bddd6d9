/*
 * Common base of the XML-serialised web-service requests. It carries the interface setup, a page
 * size and an offset as unqualified elements in the service namespace. Each setter stores its
 * field and then raises PropertyChanged with the property's name.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using zenteNix.Controllers;

namespace zenteNix.WebServices
{
    /// <summary>
    /// Base of the web-service requests: the tablet's interface setup and the paging of the journal.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "https://norsarix/")]
    public class Request : INotifyPropertyChanged
    {

        /// <summary>
        /// Set by the constructor; null when MainController or its SynchroController is missing. In
        /// that case the serialised request has no Interface element.
        /// </summary>
        private InterfaceSetup interfaceField;

        /// <summary>
        /// Page size; 0 unless the caller sets it.
        /// </summary>
        private int limitSizeField;

        /// <summary>
        /// Starts at 0 like LimitSize; the two together select the page.
        /// </summary>
        private int offsetField;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Interface is taken from the setup and the device when the request is built.
        /// </summary>
        public Request()
        {
            // Read once at construction, so a request built before the setup exists keeps null
            // even if the setup appears later; the setter can replace it.
            this.interfaceField = MainController.Instance?.SynchroController?.InterfaceSetup;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public InterfaceSetup Interface
        {
            get
            {
                return this.interfaceField;
            }
            set
            {
                this.interfaceField = value;
                RaisePropertyChanged("Interface");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int LimitSize
        {
            get
            {
                return this.limitSizeField;
            }
            set
            {
                this.limitSizeField = value;
                RaisePropertyChanged("LimitSize");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int Offset
        {
            get
            {
                return this.offsetField;
            }
            set
            {
                this.offsetField = value;
                RaisePropertyChanged("Offset");
            }
        }

        /// <summary>
        /// A null name, the default, tells listeners that every property may have changed.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
