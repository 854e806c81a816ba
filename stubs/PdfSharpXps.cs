// Stand-in for PdfSharp.Xps (the XPS to PDF converter for PDFsharp; not served by any registry).
// A plain converter on the served PDFsharp: it reads the XPS package that XpsDocumentWriter wrote
// and writes a PDF with one page per fixed page, of the same size, drawing the text of each
// Glyphs element at its origin and size. Pictures, paths and the fonts' faces are left out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace PdfSharp.Xps.XpsModel
{
    /// <summary>
    /// An XPS package read from a stream: its fixed documents, each a list of fixed pages.
    /// </summary>
    public class XpsDocument
    {
        internal List<List<XElement>> Documents = new List<List<XElement>>();

        /// <summary>
        /// Reads the whole package from the start of the stream, whatever its position.
        /// </summary>
        public static XpsDocument Open(Stream stream)
        {
            stream.Position = 0;
            XpsDocument document = new XpsDocument();
            using (Package package = Package.Open(stream, FileMode.Open, FileAccess.Read))
            {
                PackageRelationship root = package.GetRelationshipsByType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation").First();
                Uri sequenceUri = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), root.TargetUri);
                foreach (Uri documentUri in References(package, sequenceUri, "DocumentReference"))
                {
                    document.Documents.Add(References(package, documentUri, "PageContent").Select(pageUri => Load(package, pageUri).Root).ToList());
                }
            }
            return document;
        }

        static IEnumerable<Uri> References(Package package, Uri partUri, string elementName)
        {
            return Load(package, partUri).Descendants().Where(e => e.Name.LocalName == elementName)
                .Select(e => PackUriHelper.ResolvePartUri(partUri, new Uri((string)e.Attribute("Source"), UriKind.Relative))).ToList();
        }

        static XDocument Load(Package package, Uri partUri)
        {
            using (Stream partStream = package.GetPart(partUri).GetStream(FileMode.Open, FileAccess.Read))
            {
                return XDocument.Load(partStream);
            }
        }
    }
}

namespace PdfSharp.Xps
{
    using PdfSharp.Xps.XpsModel;

    /// <summary>
    /// Writes the fixed pages of an XPS document as PDF pages.
    /// </summary>
    public static class XpsConverter
    {
        const string FontFamily = "Arial";

        public static void Convert(XpsDocument xpsDocument, string pdfFilename, int docIndex)
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new InstalledFontResolver();
            }

            using (PdfDocument pdf = new PdfDocument())
            {
                foreach (XElement fixedPage in xpsDocument.Documents[docIndex])
                {
                    PdfPage page = pdf.AddPage();
                    // XPS measures in 1/96 inch, PDF in points.
                    page.Width = XUnit.FromPoint(Number(fixedPage, "Width") * 0.75);
                    page.Height = XUnit.FromPoint(Number(fixedPage, "Height") * 0.75);
                    using (XGraphics gfx = XGraphics.FromPdfPage(page))
                    {
                        gfx.ScaleTransform(0.75);
                        DrawChildren(gfx, fixedPage, XMatrix.Identity);
                    }
                }
                pdf.Save(pdfFilename);
            }
        }

        /// <summary>
        /// Walks canvases with their render transforms down to the Glyphs elements.
        /// </summary>
        static void DrawChildren(XGraphics gfx, XElement parent, XMatrix transform)
        {
            foreach (XElement element in parent.Elements())
            {
                XMatrix matrix = Matrix((string)element.Attribute("RenderTransform"));
                matrix.Append(transform);
                if (element.Name.LocalName == "Canvas")
                {
                    DrawChildren(gfx, element, matrix);
                }
                else if (element.Name.LocalName == "Glyphs" && !string.IsNullOrEmpty((string)element.Attribute("UnicodeString")))
                {
                    XPoint origin = matrix.Transform(new XPoint(Number(element, "OriginX"), Number(element, "OriginY")));
                    double size = Number(element, "FontRenderingEmSize") * Math.Abs(matrix.M22);
                    string text = ((string)element.Attribute("UnicodeString")).Replace("{}", "");
                    gfx.DrawString(text, new XFont(FontFamily, size), XBrushes.Black, origin.X, origin.Y);
                }
            }
        }

        static XMatrix Matrix(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return XMatrix.Identity;
            }
            double[] m = value.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new XMatrix(m[0], m[1], m[2], m[3], m[4], m[5]);
        }

        static double Number(XElement element, string attribute)
        {
            return double.Parse((string)element.Attribute(attribute) ?? "0", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Gives PDFsharp the font file of an installed font: the first whose file name starts with the
    /// family's name, else the first TrueType file found.
    /// </summary>
    class InstalledFontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(familyName);
        }

        public byte[] GetFont(string faceName)
        {
            string[] folders = { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts" };
            List<string> files = folders.Where(f => f.Length > 0 && Directory.Exists(f))
                .SelectMany(f => Directory.GetFiles(f, "*.ttf", SearchOption.AllDirectories)).ToList();
            string file = files.FirstOrDefault(f => Path.GetFileName(f).StartsWith(faceName.Replace(" ", ""), StringComparison.OrdinalIgnoreCase))
                ?? files.First();
            return File.ReadAllBytes(file);
        }
    }
}
