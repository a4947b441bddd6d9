#region Using Directives
using Newtonsoft.Json;
using zenteNix.Helpers;
using System.Xml.Serialization;

#endregion

namespace zenteNix.WebServices
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "https://norsarix/")]
    public class SetAcknowledgementsResponse : Response
    {
    }
}
