// Stands in for the company's web service (the "i2c" DMS): reads the seed it starts from, with dates written as
// {today}, {today+N} or {today-N} relative to the day the server starts, and makes the PDF report forms it names.
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Advanced;

namespace SyncServer
{
    public static class SeedLoader
    {
        public static JObject Read(string path) => Store.ParseJson(ResolveDates(File.ReadAllText(path)));

        public static string ResolveDates(string text)
        {
            return Regex.Replace(text, @"\{today([+-]\d+)?\}", match =>
                DateTime.Today.AddDays(match.Groups[1].Success ? int.Parse(match.Groups[1].Value) : 0).ToString("yyyy-MM-dd"));
        }

        /// <summary>A one-page PDF with a labelled AcroForm text field for each name in the row's "pdfFields".</summary>
        public static byte[] PdfForm(JObject row)
        {
            PdfDocument document = new PdfDocument();
            PdfPage page = document.AddPage();
            PdfDictionary font = new PdfDictionary(document);
            font.Elements["/Type"] = new PdfName("/Font");
            font.Elements["/Subtype"] = new PdfName("/Type1");
            font.Elements["/BaseFont"] = new PdfName("/Helvetica");
            document.Internals.AddObject(font);
            PdfDictionary fonts = new PdfDictionary(document);
            fonts.Elements["/Helv"] = font.Reference;
            PdfDictionary resources = new PdfDictionary(document);
            resources.Elements["/Font"] = fonts;

            StringBuilder text = new StringBuilder("BT /Helv 14 Tf 50 780 Td (" + (string)row["f_filename"] + ") Tj ET\n");
            PdfArray fields = new PdfArray(document);
            PdfArray annotations = new PdfArray(document);
            double top = 740;
            foreach (string name in row["pdfFields"].Values<string>())
            {
                text.Append("BT /Helv 11 Tf 50 " + (top + 6) + " Td (" + name + ") Tj ET\n");
                PdfDictionary field = new PdfDictionary(document);
                field.Elements["/Type"] = new PdfName("/Annot");
                field.Elements["/Subtype"] = new PdfName("/Widget");
                field.Elements["/FT"] = new PdfName("/Tx");
                field.Elements["/T"] = new PdfString(name);
                field.Elements["/V"] = new PdfString("");
                field.Elements["/F"] = new PdfInteger(4);
                field.Elements["/DA"] = new PdfString("/Helv 11 Tf 0 g");
                field.Elements["/Rect"] = new PdfArray(document, new PdfReal(200), new PdfReal(top), new PdfReal(540), new PdfReal(top + 22));
                field.Elements["/P"] = page.Reference;
                document.Internals.AddObject(field);
                fields.Elements.Add(field.Reference);
                annotations.Elements.Add(field.Reference);
                top -= 40;
            }

            page.Elements["/Annots"] = annotations;
            page.Elements["/Resources"] = resources;
            page.Contents.CreateSingleContent().Stream.Value = Encoding.ASCII.GetBytes(text.ToString());
            PdfDictionary form = new PdfDictionary(document);
            form.Elements["/Fields"] = fields;
            form.Elements["/DA"] = new PdfString("/Helv 11 Tf 0 g");
            form.Elements["/DR"] = resources;
            document.Internals.AddObject(form);
            document.Internals.Catalog.Elements["/AcroForm"] = form.Reference;

            using MemoryStream stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }
    }
}
