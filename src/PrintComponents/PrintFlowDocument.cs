/*
 * Turns the flow document from an IPrintFlowDocument into a fixed document with a page-number line
 * on each page, then prints it, saves it as PDF or shows a preview. Each public entry point first
 * stores a print queue, because GetFixedDocument reads the page area and media size from it. The
 * fixed document is rebuilt on every call. The two templates pick an invoice or correction view
 * for a document, trim its signature or VAT parts by the document settings, and return themselves
 * as the IPrintFlowDocument this printer consumes.
 */
using FakturaMVVM.Interfaces;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Components;
using FakturaMVVM.Properties;
using FakturaMVVM.ViewModels;
using static FakturaMVVM.FakturaSettings;
using Microsoft.Win32;
using PdfSharp.Xps;
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace FakturaMVVM.PrintComponents
{
    public class PrintFlowDocument
    {        
        /// <summary>
        /// Source content captured once in the constructor; every output is paginated from it.
        /// </summary>
        FlowDocument flowDcoument;
        System.Printing.PrintQueue printQueue;
        string fileDialogFileName; 
              
        public PrintFlowDocument(IPrintFlowDocument iPrint)
        {
            this.flowDcoument = iPrint.GetPrintFlowDocument();
            this.fileDialogFileName = iPrint.FileDialogFileName;
        }

        /// <summary>
        /// Builds the fixed pages once and sends them count times, one job per copy; a count of 0
        /// or less prints nothing.
        /// </summary>
        public void PrintFlowDocWithPageNumbers(int count, System.Printing.PrintQueue printQueue)
        {
            this.printQueue = printQueue;

            FixedDocument fixedDoc = GetFixedDocument();
            XpsDocumentWriter xpsdw;

            for (int i = 0; i < count; i++)
            {
                xpsdw = System.Printing.PrintQueue.CreateXpsDocumentWriter(printQueue);
                if (xpsdw != null)
                {
                    xpsdw.Write(fixedDoc);
                }
            }
        }

        public void SaveToPDF()
        {
            // Page metrics for the PDF come from the default printer, since no queue is passed in.
            this.printQueue = System.Printing.LocalPrintServer.GetDefaultPrintQueue();

            FixedDocument fixedDoc = GetFixedDocument();
            DocumentPaginator paginator = fixedDoc.DocumentPaginator;

            MemoryStream stream = new MemoryStream();
            Package package = Package.Open(stream, FileMode.Create);
            XpsDocument doc = new XpsDocument(package);
            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
            writer.Write(paginator);
            // Closing the document and the package flushes the whole XPS package into the memory
            // stream before PdfSharp reads it.
            doc.Close();
            package.Close();

            FileDialog fd = new SaveFileDialog();
            fd.Title = "Save PDF";
            fd.DefaultExt = @"pdf";
            fd.FileName = this.fileDialogFileName;
            fd.Filter = @"Pliki pdf (*.pdf)|*.pdf|Wszystkie pliki (*.*)|*.*";
            // If the dialog is cancelled, the XPS in memory is dropped and no file is written.
            if (fd.ShowDialog() == true)
            {
                PdfSharp.Xps.XpsModel.XpsDocument fromDoc = PdfSharp.Xps.XpsModel.XpsDocument.Open(stream);
                XpsConverter.Convert(fromDoc, fd.FileName, 0);
            }
            
        }

        public void ShowPreview(System.Printing.PrintQueue printQueue)
        {
            this.printQueue = printQueue;

            FixedDocument fixedDoc = GetFixedDocument();
            DocumentPaginator paginator = fixedDoc.DocumentPaginator;

            MemoryStream stream = new MemoryStream();
            Package package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);
            System.Uri uri = new System.Uri("pack://temp.xps");
            // AddPackage throws if the URI is already registered, so any package left under it is
            // removed first.
            PackageStore.RemovePackage(uri);
            PackageStore.AddPackage(uri, package);
            // The package is registered in PackageStore under this URI so the XPS document's parts
            // can be resolved by pack URI while the preview reads them.
            XpsDocument doc = new XpsDocument(package, CompressionOption.NotCompressed, uri.ToString());
            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
            writer.Write(paginator);

            Views.PrintPreviewView printView = new Views.PrintPreviewView(doc.GetFixedDocumentSequence());
            printView.Owner = Application.Current.MainWindow;
            printView.ShowDialog();
            // The document is closed only after the modal preview returns, because the viewer
            // reads from it while it is open.
            doc.Close();
            package.Close();
            PackageStore.RemovePackage(uri);
        }

        FixedDocument GetFixedDocument()
        {
            System.Printing.PageImageableArea area = printQueue.GetPrintCapabilities().PageImageableArea;
            System.Printing.PageMediaSize media = printQueue.CurrentJobSettings.CurrentPrintTicket.PageMediaSize;

            // creates new document paginator
            DocumentPaginator paginator = ((IDocumentPaginatorSource)flowDcoument).DocumentPaginator;
            // Body pages are 100 units shorter than the printable height, leaving 50 above and 50
            // below to match the headerFooterHeight of 50 passed on. With an ExtentHeight of 1000
            // the body is 900 high and is drawn from 50 to 950, and the page number sits at 950.
            paginator.PageSize = new Size(793.68, area.ExtentHeight - 100);
            // PageCount is reliable only after pagination, and BuildFixedDocument loops over it.
            if (!paginator.IsPageCountValid)
            {
                paginator.ComputePageCount();
            }
            return BuildFixedDocument(flowDcoument, area, media, paginator, 50);
        }

        /// <summary>
        /// Produces one fixed page per source page, each a canvas holding the page number and a
        /// view of that source page.
        /// </summary>
        FixedDocument BuildFixedDocument(FlowDocument myFlowDoc, System.Printing.PageImageableArea area, System.Printing.PageMediaSize media, DocumentPaginator sourceFlowDocPaginator, int headerFooterHeight)
        {
            FixedDocument outputFixedDoc = new FixedDocument();
            for (int i = 0; i < sourceFlowDocPaginator.PageCount; i++)
            {
                Canvas pageCanvas = new Canvas();
                AddHeaderAndFooter(myFlowDoc, area, sourceFlowDocPaginator, headerFooterHeight, i, pageCanvas);
                AddPageBody(sourceFlowDocPaginator, headerFooterHeight, i, pageCanvas);
                AddPageToDocument(media, outputFixedDoc, pageCanvas);
            }

            return outputFixedDoc;
        }

        /// <summary>
        /// Adds a right-aligned page-number line built from the resource strings, such as Page 2 of
        /// 5 for pageNo 1 in a five-page document. It is placed headerFooterHeight above the bottom
        /// of the printable area and aligned within a width 40 units less than the body page.
        /// </summary>
        private void AddHeaderAndFooter(FlowDocument myFlowDoc, System.Printing.PageImageableArea area, DocumentPaginator sourceFlowDocPaginator, int headerFooterHeight, int pageNo, Canvas pageCanvas)
        {
            TextBlock tbkPageNo = new TextBlock();
            tbkPageNo.Text = string.Format("{0} {1} {2} {3}", InvoiceResources.Page,
                pageNo + 1,
                InvoiceResources.of,
                sourceFlowDocPaginator.PageCount);
            tbkPageNo.TextAlignment = TextAlignment.Right;
            tbkPageNo.FontFamily = myFlowDoc.FontFamily;
            tbkPageNo.Width = sourceFlowDocPaginator.PageSize.Width - 40;
            Canvas.SetTop(tbkPageNo, area.ExtentHeight - headerFooterHeight);
            pageCanvas.Children.Add(tbkPageNo);
        }

        private void AddPageBody(DocumentPaginator sourceFlowDocPaginator, int headerFooterHeight, int pageNo, Canvas pageCanvas)
        {
            // DocumentPageView renders page pageNo of the source paginator, shifted down by
            // headerFooterHeight to clear the top margin.
            DocumentPageView pageView = new DocumentPageView();
            pageView.DocumentPaginator = sourceFlowDocPaginator;
            pageView.PageNumber = pageNo;
            Canvas.SetTop(pageView, headerFooterHeight);
            pageCanvas.Children.Add(pageView);
        }

        /// <summary>
        /// Wraps the canvas in a FixedPage sized to the printer's media and adds it through a
        /// PageContent, which takes its page via IAddChild.
        /// </summary>
        private void AddPageToDocument(System.Printing.PageMediaSize media, FixedDocument outputFixedDoc, Canvas pageCanvas)
        {
            // Fixed Page Width and Height
            FixedPage newFixedPage = new FixedPage();
            // Value throws if the print ticket gives no media width or height.
            newFixedPage.Width = media.Width.Value;
            newFixedPage.Height = media.Height.Value;
            newFixedPage.Children.Add(pageCanvas);
            PageContent newPageContent = new PageContent();
            ((System.Windows.Markup.IAddChild)newPageContent).AddChild(newFixedPage);
            outputFixedDoc.Pages.Add(newPageContent);
        }
    }

    /// <summary>
    /// First template: builds an InvoiceView or an InvoiceCorrectionView1 and trims its flow
    /// document by the settings. GetIPrintFlowDocument must run before the IPrintFlowDocument
    /// members, since they read the document it stores.
    /// </summary>
    public class PrintTemplate1 : IPrintTemplate, IPrintFlowDocument
    {
        FakturaMVVM.Views.Interfaces.IFlowDocument iFlowDocument;
        Document document;        

        public int TemplateID { get { return 1; } }
        public string TemplateName { get { return string.Format("{0} {1}", MessageResources.PrintTemplate, 1); } }
        public Models.Document Document { get { return document; } }

        public override string ToString()
        {
            return this.TemplateName;
        }

        // interface IPrintFlowDocument
        public string FileDialogFileName
        {
            // Slashes in the number become underscores so the result is a usable file name. For
            // example, Name Invoice, contractor Client and number 5/03 give
            // Invoice_Client_5_03.pdf.
            get { return string.Format("{0}_{1}_{2}.pdf", Document.Name, Document.ContractorName, Document.Number.Replace("/", "_")); }
        }

        public FlowDocument GetPrintFlowDocument()
        {
            return document.GetFlowDocument(iFlowDocument);
        }

        public FlowDocument GetDisplayFlowDocument()
        {
            return GetPrintFlowDocument();
        }

        // interface IPrintTemplate
        public IPrintFlowDocument GetIPrintFlowDocument(Document document)
        {
            this.document = document;

            // Corrections get their own view; every other document type uses the invoice view.
            if (document is Correction)
                iFlowDocument = new FakturaMVVM.Views.InvoiceCorrectionView1();
            else
                iFlowDocument = new FakturaMVVM.Views.InvoiceView();

            modifyTemplate(iFlowDocument.FlowDocument);
            // The view window is closed once its flow document has been edited; the view object
            // itself stays in iFlowDocument.
            iFlowDocument.View.Close();

            return this;
        }

        private void modifyTemplate(FlowDocument flowDocument)
        {
            if (!DocumentSettings.DisplaySignatures)
            {
                // Relies on the signatures being the flow document's last block; whatever block is
                // last gets removed.
                Block section = flowDocument.Blocks.LastBlock;
                flowDocument.Blocks.Remove(section);
            }

            if (!DocumentSettings.DisplayVAT)
            {
                // Hiding VAT removes the tableSummary table from the cellSummary cell; both are
                // looked up by name in the view's markup.
                var cellSummary = flowDocument.FindName("cellSummary");
                var tableSummargy = flowDocument.FindName("tableSummary");

                (cellSummary as TableCell).Blocks.Remove(tableSummargy as Table);
            }
        }
    }

    /// <summary>
    /// Second template: same flow as the first, but with InvoiceView2 and InvoiceCorrectionView2.
    /// It hides VAT by collapsing list view columns instead of removing a table.
    /// </summary>
    public class PrintTemplate2 : IPrintTemplate, IPrintFlowDocument
    {        
        FakturaMVVM.Views.Interfaces.IFlowDocument iFlowDocument;
        Document document;

        public int TemplateID { get { return 2; } }
        public string TemplateName { get { return string.Format("{0} {1}", MessageResources.PrintTemplate, 2); } }
        public Models.Document Document { get { return document; } }

        public override string ToString()
        {
            return this.TemplateName;
        }

        // interface IPrintFlowDocument
        public string FileDialogFileName
        {
            get { return string.Format("{0}_{1}_{2}.pdf", Document.Name, Document.ContractorName, Document.Number.Replace("/", "_")); }
        }

        public FlowDocument GetPrintFlowDocument()
        {
            return document.GetFlowDocument(iFlowDocument);
        }

        public FlowDocument GetDisplayFlowDocument()
        {
            return GetPrintFlowDocument();
        }

        // interface IPrintTemplate
        public IPrintFlowDocument GetIPrintFlowDocument(Document document)
        {
            this.document = document;

            if (document is Correction)
                iFlowDocument = new FakturaMVVM.Views.InvoiceCorrectionView2();
            else
                iFlowDocument = new FakturaMVVM.Views.InvoiceView2();
                        
            modifyTemplate(iFlowDocument.FlowDocument);
            iFlowDocument.View.Close();

            return this;
        }

        private void modifyTemplate(FlowDocument flowDocument)
        {            
            if (!DocumentSettings.DisplaySignatures)
            {
                Block section = flowDocument.Blocks.LastBlock;
                flowDocument.Blocks.Remove(section);
            }

            if (!DocumentSettings.DisplayVAT)
            {
                ListView productsListView = flowDocument.FindName("productsListView") as ListView;
                // Columns 6 and 7 of the product list are collapsed and their width is moved to
                // column 1.
                hideListViewColumns(productsListView);

                ListView summaryListView = flowDocument.FindName("summaryListView") as ListView;
                GridView summaryGridView = summaryListView.View as GridView;
                // The summary list shrinks to 174 wide, columns 0 and 2 go to zero width, and
                // column 1 loses its header.
                summaryListView.Width = 174;
                summaryGridView.Columns[0].Width = summaryGridView.Columns[2].Width = 0;
                summaryGridView.Columns[1].Header = string.Empty;

                ListView correctionListView = flowDocument.FindName("correctionListView") as ListView;
                // A null result means the view has no element of that name, and the
                // correction-only steps are skipped.
                if (correctionListView != null)
                {
                    // The header style is taken from the list's own resources; FindResource throws
                    // if myHeaderStyle cannot be found.
                    summaryGridView.ColumnHeaderContainerStyle = summaryListView.FindResource("myHeaderStyle") as Style;

                    hideListViewColumns(correctionListView);

                    ListView summaryCorrectionListView = flowDocument.FindName("summaryCorrectionListView") as ListView;
                    GridView summaryCorrectionGridView = summaryCorrectionListView.View as GridView;
                    summaryCorrectionListView.Width = 220;
                    summaryCorrectionGridView.Columns[1].Width = summaryCorrectionGridView.Columns[2].Width =
                        summaryCorrectionGridView.Columns[3].Width = 0;
                }
            }
            else
            {
                // With VAT shown, the no-VAT summary section is dropped instead.
                var noVatsummarySection = flowDocument.FindName("noVatsummarySection");
                flowDocument.Blocks.Remove(noVatsummarySection as Block);
            }
        }

        private void hideListViewColumns(ListView listView)
        {
            GridView headerGridView = listView.View as GridView;
            // The widths of the two hidden columns are added to column 1 so the table's total
            // width stays the same. For example, hiding columns of 60 and 40 next to a column 1 of
            // 200 makes column 1 300 wide.
            double StaS = headerGridView.Columns[6].Width + headerGridView.Columns[7].Width;
            headerGridView.Columns[6].Width = headerGridView.Columns[7].Width = 0;
            headerGridView.Columns[1].Width = headerGridView.Columns[1].Width + StaS;
        }

        /// <summary>
        /// Sets the list to 105 wide and zeroes columns 0 to 2.
        /// </summary>
        private void hideListViewSummariesColumns(ListView listView)
        {
            GridView headerGridView = listView.View as GridView;
            listView.Width = 105;
            GridViewColumn gvc0 = headerGridView.Columns[0];
            headerGridView.Columns[1].Width = headerGridView.Columns[2].Width = 0;
            gvc0.Width = 0;
        }
    }

    public class PrintTemplates : System.Collections.Generic.List<IPrintTemplate>
    {
    }
}
