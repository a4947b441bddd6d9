// Stands in for Syncfusion PDF (Syncfusion.Pdf, Syncfusion.Pdf.Interactive, Syncfusion.Pdf.Parsing): the members the app
// calls on a loaded PDF and its AcroForm fields, done with PdfSharpCore.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.AcroForms;
using PdfSharpCore.Pdf.IO;
using PdfSharpCore.Pdf.IO.enums;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.Pdf
{
    public class PdfException : Exception
    {
        public PdfException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class PdfFileStructure
    {
        // PdfSharpCore always writes the whole file, so saving behaves as with IncrementalUpdate = false.
        public bool IncrementalUpdate { get; set; } = true;
    }
}

namespace Syncfusion.Pdf.Interactive
{
    public abstract class PdfField
    {
        internal readonly PdfAcroField _Field;

        internal PdfField(PdfAcroField field, string name)
        {
            _Field = field;
            Name = name;
        }

        public string Name { get; }

        public bool ReadOnly
        {
            get { return _Field.ReadOnly; }
            set { _Field.ReadOnly = value; }
        }
    }
}

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedDocument : IDisposable
    {
        private readonly PdfDocument _Document;
        private PdfLoadedForm _Form;

        public PdfLoadedDocument(Stream file) : this(file, false)
        {
        }

        public PdfLoadedDocument(byte[] file) : this(new MemoryStream(file), false)
        {
        }

        /// <summary>
        /// Reads the whole stream from its start. With openAndRepair the cross-reference table is
        /// rebuilt first and the reader is lenient. A file that cannot be read raises PdfException.
        /// </summary>
        public PdfLoadedDocument(Stream file, bool openAndRepair)
        {
            MemoryStream _Bytes = new MemoryStream();
            if (file.CanSeek)
            {
                file.Position = 0;
            }
            file.CopyTo(_Bytes);
            _Bytes.Position = 0;
            try
            {
                _Document = openAndRepair
                    ? PdfReader.Open(Repair(_Bytes.ToArray()), PdfDocumentOpenMode.Modify, PdfReadAccuracy.Moderate)
                    : PdfReader.Open(_Bytes, PdfDocumentOpenMode.Modify);
            }
            catch (Exception e)
            {
                throw new PdfException(e.Message, e);
            }
        }

        /// <summary>
        /// Appends a cross-reference table listing the last "n g obj" found for each object number,
        /// with a trailer naming the document catalog.
        /// </summary>
        private static MemoryStream Repair(byte[] pdf)
        {
            Encoding _Latin1 = Encoding.GetEncoding("ISO-8859-1");
            string _Text = _Latin1.GetString(pdf);
            Dictionary<int, Match> _Objects = new Dictionary<int, Match>();
            foreach (Match _Match in Regex.Matches(_Text, @"(?<![\d.])(\d+)\s+(\d+)\s+obj\b"))
            {
                _Objects[int.Parse(_Match.Groups[1].Value)] = _Match;
            }
            // The catalog is the last trailer's /Root, else the last object holding /Type /Catalog.
            MatchCollection _Roots = Regex.Matches(_Text, @"/Root\s+(\d+\s+\d+\s+R)");
            string _Root = _Roots.Count > 0 ? _Roots[_Roots.Count - 1].Groups[1].Value : null;
            int _Catalog = _Text.LastIndexOf("/Catalog");
            if (_Root == null && _Catalog >= 0)
            {
                Match _Object = _Objects.Values.Where(o => o.Index < _Catalog).OrderBy(o => o.Index).LastOrDefault();
                _Root = _Object == null ? null : _Object.Groups[1].Value + " " + _Object.Groups[2].Value + " R";
            }
            if (_Root == null)
            {
                throw new InvalidOperationException("No catalog to repair.");
            }
            int _Size = _Objects.Keys.Max() + 1;
            StringBuilder _Xref = new StringBuilder("\nxref\n0 " + _Size + "\n");
            for (int i = 0; i < _Size; i++)
            {
                _Xref.Append(_Objects.TryGetValue(i, out Match _Object)
                    ? _Object.Index.ToString("D10") + " " + int.Parse(_Object.Groups[2].Value).ToString("D5") + " n\r\n"
                    : "0000000000 65535 f\r\n");
            }
            _Xref.Append("trailer\n<</Size " + _Size + "/Root " + _Root + ">>\nstartxref\n" + (pdf.Length + 1) + "\n%%EOF\n");
            MemoryStream _Repaired = new MemoryStream();
            _Repaired.Write(pdf, 0, pdf.Length);
            byte[] _XrefBytes = _Latin1.GetBytes(_Xref.ToString());
            _Repaired.Write(_XrefBytes, 0, _XrefBytes.Length);
            _Repaired.Position = 0;
            return _Repaired;
        }

        public PdfFileStructure FileStructure { get; } = new PdfFileStructure();

        /// <summary>
        /// Null when the document has no AcroForm.
        /// </summary>
        public PdfLoadedForm Form
        {
            get
            {
                if (_Form == null && _Document.AcroForm != null)
                {
                    _Form = new PdfLoadedForm(_Document.AcroForm);
                }
                return _Form;
            }
        }

        public int PageCount
        {
            get { return _Document.PageCount; }
        }

        public void Save(Stream stream)
        {
            _Document.Save(stream, false);
        }

        public void Close()
        {
            _Document.Close();
        }

        public void Dispose()
        {
            _Document.Dispose();
        }
    }

    public class PdfLoadedForm
    {
        private readonly PdfAcroForm _AcroForm;

        internal PdfLoadedForm(PdfAcroForm acroForm)
        {
            _AcroForm = acroForm;
            AddFields(acroForm.Fields, null);
        }

        /// <summary>
        /// The terminal fields, named by their full (dotted) names.
        /// </summary>
        public List<PdfField> Fields { get; } = new List<PdfField>();

        /// <summary>
        /// With false, viewers are told to build the field appearances from the values (NeedAppearances).
        /// </summary>
        public void SetDefaultAppearance(bool applyDefault)
        {
            _AcroForm.Elements.SetBoolean("/NeedAppearances", !applyDefault);
        }

        private void AddFields(PdfAcroField.PdfAcroFieldCollection fields, string prefix)
        {
            for (int i = 0; i < fields.Elements.Count; i++)
            {
                PdfAcroField _AcroField = fields[i];
                string _Name = prefix == null ? _AcroField.Name : prefix + "." + _AcroField.Name;
                // Kids without a /T are only the field's widgets; kids with one are fields.
                if (_AcroField.HasKids && _AcroField.Fields[0].Elements.ContainsKey("/T"))
                {
                    AddFields(_AcroField.Fields, _Name);
                }
                else
                {
                    Fields.Add(CreateField(_AcroField, _Name));
                }
            }
        }

        private static PdfField CreateField(PdfAcroField acroField, string name)
        {
            // The field type may be inherited from a parent field.
            string _Type = "";
            for (PdfDictionary _Dictionary = acroField; _Dictionary != null && _Type == ""; _Dictionary = _Dictionary.Elements.GetDictionary("/Parent"))
            {
                _Type = _Dictionary.Elements.GetName("/FT");
            }
            switch (_Type)
            {
                case "/Tx":
                    return new PdfLoadedTextBoxField(acroField, name);
                case "/Ch":
                    // Field flag 18 (Combo) tells a combo box from a list box.
                    if ((acroField.Elements.GetInteger("/Ff") & (1 << 17)) != 0)
                    {
                        return new PdfLoadedComboBoxField(acroField, name);
                    }
                    return new PdfLoadedListBoxField(acroField, name);
                default:
                    return new PdfLoadedField(acroField, name);
            }
        }
    }

    /// <summary>
    /// Any field that is neither a text box, a combo box nor a list box.
    /// </summary>
    public class PdfLoadedField : PdfField
    {
        internal PdfLoadedField(PdfAcroField field, string name) : base(field, name)
        {
        }
    }

    public class PdfLoadedTextBoxField : PdfLoadedField
    {
        internal PdfLoadedTextBoxField(PdfAcroField field, string name) : base(field, name)
        {
        }

        /// <summary>
        /// Setting the value draws no appearance: the form's NeedAppearances is set so viewers draw it.
        /// </summary>
        public string Text
        {
            get { return _Field.Elements.GetString("/V"); }
            set
            {
                _Field.Elements.SetString("/V", value);
                _Field.Owner.AcroForm.Elements.SetBoolean("/NeedAppearances", true);
            }
        }
    }

    public class PdfLoadedComboBoxField : PdfLoadedField
    {
        internal PdfLoadedComboBoxField(PdfAcroField field, string name) : base(field, name)
        {
        }
    }

    public class PdfLoadedListBoxField : PdfLoadedField
    {
        internal PdfLoadedListBoxField(PdfAcroField field, string name) : base(field, name)
        {
        }
    }
}
