// Stands in for the company's web service (the "i2c" DMS): reads the SOAP 1.1 requests the app's WebServices classes
// serialise (elements matched by local name, the payload found as the element holding <Interface>) and writes the answers
// the app's XmlSerializer reads (operation element in the service namespace by prefix, fields unqualified).
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace SyncServer
{
    public static class Soap
    {
        public const string ServiceNamespace = "https://norsarix/";
        private const string _SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace _Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public static XElement Child(XElement element, string name) => element?.Elements().FirstOrDefault(e => e.Name.LocalName == name);

        /// <summary>The element's text, null when absent or xsi:nil.</summary>
        public static string Value(XElement element, string name)
        {
            XElement child = Child(element, name);
            return child == null || (string)child.Attribute(_Xsi + "nil") == "true" ? null : child.Value;
        }

        /// <summary>The operation name and its request payload; throws XmlException on a body that is not XML.</summary>
        public static (string Operation, XElement Payload) Read(string body, string soapAction)
        {
            XElement root = XDocument.Parse(body).Root;
            XElement content = root.Name.LocalName == "Envelope" ? Child(root, "Body") : root;
            XElement payload = content?.DescendantsAndSelf().FirstOrDefault(e => Child(e, "Interface") != null);
            string operation = content?.Elements().FirstOrDefault()?.Name.LocalName;
            if (operation != "GetLogs" && operation != "SetLogs")
            {
                operation = soapAction?.Trim('"').Split('/').LastOrDefault();
            }

            if ((operation != "GetLogs" && operation != "SetLogs") && payload != null)
            {
                operation = payload.Name.LocalName.Replace("Request", "");
            }

            return (operation, payload);
        }

        public static List<UploadedLog> Logs(XElement payload)
        {
            return (Child(payload, "Logs")?.Elements() ?? Enumerable.Empty<XElement>()).Select(log => new UploadedLog
            {
                LogGuid = Value(log, "LogGuid"),
                DataGuid = Value(log, "DataGuid"),
                DataType = Value(log, "DataType"),
                OperationType = Value(log, "OperationType"),
                DataAfter = Value(log, "DataAfter")
            }).ToList();
        }

        /// <summary>A Response of the operation: Result, ErrorCode, ErrorMessage, NumberOfRecords, then the extra fields.</summary>
        public static string Response(string operation, bool result, int errorCode, string errorMessage, int numberOfRecords, Action<XmlWriter> fields)
        {
            return Envelope(writer =>
            {
                writer.WriteStartElement("n", operation + "Response", ServiceNamespace);
                writer.WriteStartElement(operation + "Result", "");
                writer.WriteElementString("ErrorCode", "", errorCode.ToString());
                if (errorMessage != null)
                {
                    writer.WriteElementString("ErrorMessage", "", errorMessage);
                }

                writer.WriteElementString("Result", "", result ? "true" : "false");
                writer.WriteElementString("NumberOfRecords", "", numberOfRecords.ToString());
                fields?.Invoke(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            });
        }

        public static void WriteLogs(XmlWriter writer, IEnumerable<JournalEntry> entries, string dmsVersion)
        {
            writer.WriteStartElement("Logs", "");
            foreach (JournalEntry entry in entries)
            {
                writer.WriteStartElement("Log", "");
                writer.WriteElementString("CreationDate", "", entry.CreationDate.ToString("yyyy-MM-ddTHH:mm:ss"));
                if (entry.DataAfter != null)
                {
                    writer.WriteElementString("DataAfter", "", entry.DataAfter);
                }

                writer.WriteElementString("DataGuid", "", entry.DataGuid);
                writer.WriteElementString("DataType", "", entry.DataType);
                writer.WriteElementString("LogGuid", "", entry.LogGuid);
                writer.WriteElementString("OperationType", "", entry.OperationType);
                writer.WriteElementString("Sequence", "", entry.Sequence.ToString());
                writer.WriteElementString("ApplicationId", "", "29");
                writer.WriteElementString("ApplicationVersion", "", dmsVersion);
                writer.WriteElementString("CustomerId", "", "1");
                writer.WriteElementString("MfrUser", "", entry.MfrUser);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        public static string Fault(string code, string message)
        {
            return Envelope(writer =>
            {
                writer.WriteStartElement("soap", "Fault", _SoapNamespace);
                writer.WriteElementString("faultcode", "", "soap:" + code);
                writer.WriteElementString("faultstring", "", message);
                writer.WriteEndElement();
            });
        }

        private static string Envelope(Action<XmlWriter> body)
        {
            using MemoryStream stream = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("soap", "Envelope", _SoapNamespace);
                writer.WriteStartElement("soap", "Body", _SoapNamespace);
                body(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
