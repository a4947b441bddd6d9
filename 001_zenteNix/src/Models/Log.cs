using zenteNix.Controllers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Util = zenteNix.Helpers;
using SQLite.Net.Attributes;
using System.Runtime.CompilerServices;

namespace zenteNix.Models
{
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [XmlType(Namespace = "https://norsarix/")]
    [DisableLog]
    [GuidColumn("LogGuid", null)]
    public class Log : BaseModel, INotifyPropertyChanged
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DateTime CreationDate
        {
            get
            {
                return GetValue("CreationDate");
            }
            set
            {
                SetValue(value, "CreationDate");
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DataAfter
        {
            get { return GetValue("DataAfter"); }
            set { SetValue(value, "DataAfter"); }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DataBefore
        {
            get { return GetValue("DataBefore"); }
            set { SetValue(value, "DataBefore"); }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Guid DataGuid
        {
            get { return GetValue("DataGuid"); }
            set { SetValue(value, "DataGuid"); }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DataType
        {
            get { return GetValue("DataType"); }
            set { SetValue(value, "DataType"); }
        }

        [PrimaryKey]
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Guid LogGuid
        {
            get
            {
                return GetValue("LogGuid");
            }
            set
            {
                SetValue(value, "LogGuid");
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OperationType
        {
            get
            {
                return GetValue("OperationType");
            }
            set
            {
                SetValue(value, "OperationType");
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int Sequence
        {
            get { return GetValue("Sequence"); }
            set { SetValue(value, "Sequence"); }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int ApplicationId
        {
            get { return GetValue("ApplicationId"); }
            set { SetValue(value, "ApplicationId"); }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ApplicationVersion
        {
            get { return GetValue("ApplicationVersion"); }
            set { SetValue(value, "ApplicationVersion"); }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int CustomerId
        {
            get { return GetValue("CustomerId"); }
            set { SetValue(value, "CustomerId"); }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MfrUser
        {
            get { return GetValue("MfrUser"); }
            set { SetValue(value, "MfrUser"); }
        }

        [Indexed]
        public bool Uploaded { get; set; }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.OnPropertyChanged(propertyName);
        }

        public Dictionary<string, object> GetDataAfter()
        {
            if (!String.IsNullOrWhiteSpace(DataAfter))
            {
                try
                {
                    var model = (BaseModel)Util.NorsarixJsonConvert.DeserializeObject(DataAfter, MainController.Instance.ModelTypesByName[DataType]);
                    return model.GetInitValues();
                }
                catch (Exception ex)
                {
                    ex.Data.Add("GUID", GUID);
                    ex.Data.Add("DataAfter", DataAfter);
                    throw ex;
                }
            }
            else
                return new Dictionary<string, object>();
        }

        public Dictionary<string, object> GetDataBefore()
        {
            if (!String.IsNullOrWhiteSpace(DataBefore))
            {
                var model = (BaseModel)Util.NorsarixJsonConvert.DeserializeObject(DataBefore, MainController.Instance.ModelTypesByName[DataType]);
                return model.GetInitValues();
            }
            else
                return new Dictionary<string, object>();
        }

        public override string ToDebug()
        {
            return string.Format("{0}#{1}#{2}#{3}#{4}", GetType().Name, GUID.ToString(), OperationType, DataType, Sequence);
        }
    }
}
