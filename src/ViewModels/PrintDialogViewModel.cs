/*
 * Drives the print dialog for a single document. It builds a printable flow document from the
 * chosen print template, lists the installed printers, validates a page range, and exposes
 * preview, print and PDF commands. The document-taking constructor fills the template list, picks
 * the template whose ID matches the saved setting, and asks it for the flow-document source.
 * Changing PrintTemplate later replaces that source and drops the cached PrintFlowDocument, so the
 * next command rebuilds it. Each command reaches the printer through GetPrintDialog, which opens a
 * queue for whatever SelectedPrinterName holds at that moment. PrintersList sets that name to the
 * system default printer whenever it is read.
 */
using FakturaMVVM.Interfaces;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using FakturaMVVM.PrintComponents;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Printing;
using System.Windows.Controls;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class PrintDialogViewModel : Core.BaseNotifyErrorViewModel
    {
        public bool IsComboBoxEnabled { get; set; } = true;
        #region Fields       
        private IPrintFlowDocument iPrintFlowDocument; 
        private PrintFlowDocument printFlowDocument;
        private PrintTemplates printTemplates;
        private IPrintTemplate printTemplate;
        private Document document;
        private string selectedPrinter; // pole ktore jest bindowane dla comboboxa
        private string startPage = "1";
        private string endPage;
        #endregion
        public IPrintFlowDocument IPrintFlowDocument
        {
            get { return iPrintFlowDocument; }
            set { iPrintFlowDocument = value; }
        }

        /// <summary>
        /// Built lazily from the current IPrintFlowDocument and then cached. The PrintTemplate
        /// setter nulls the cache, so a template switch is picked up on the next preview, print or
        /// PDF command.
        /// </summary>
        private PrintFlowDocument PrintFlowDocument
        {
            get
            {
                if (printFlowDocument == null)
                {
                    printFlowDocument = new PrintFlowDocument(iPrintFlowDocument);
                }
                return printFlowDocument;
            }
        }

        public PrintTemplates PrintTemplates
        {
            get { return printTemplates; }
        }

        public IPrintTemplate PrintTemplate
        {
            get
            {
                return printTemplate;
            }
            set
            {
                printTemplate = value;
                printFlowDocument = null;
                // The new template is asked for a source for the same document, so the next
                // preview or print uses its layout.
                IPrintFlowDocument = printTemplate.GetIPrintFlowDocument(document);

                // Stored in the settings, which is where the constructor looks up the initial
                // template when the dialog is created.
                Settings.Default.PrintTemplateID = printTemplate.TemplateID;
                OnPropertyChanged("PrintTemplate");
            }
        }

        /// <summary>
        /// Queries WMI's Win32_Printer class on every read and returns the printer names in query
        /// order. As a side effect, a printer whose Default property is true becomes
        /// SelectedPrinterName, so binding this list also preselects the default printer. If no
        /// printer is flagged, the selection is left unchanged.
        /// </summary>
        public List<string> PrintersList
        {
            get
            {
                List<string> printers = new List<string>();

                var printerQuery = new ManagementObjectSearcher("SELECT * from Win32_Printer");

                foreach (var printer in printerQuery.Get())
                {
                    var name = (string)printer.GetPropertyValue("Name");

                    bool isDefault = (bool)printer.GetPropertyValue("Default");

                    printers.Add(name);

                    if (isDefault)
                    {
                        SelectedPrinterName = name;
                    }
                }

                return printers;
            }
        }

        /// <summary>
        /// A new PrintDialog is created on each access, with its queue opened on the local print
        /// server by the selected printer's name. The commands use only its PrintQueue.
        /// </summary>
        private PrintDialog GetPrintDialog
        {
            get
            {
                PrintDialog printDialog = new PrintDialog();

                printDialog.PrintQueue = new PrintQueue(new PrintServer(), SelectedPrinterName);

                return printDialog;
            }
        }

        public string SelectedPrinterName
        {
            get { return selectedPrinter; }
            set
            {
                selectedPrinter = value;
                OnPropertyChanged("SelectedPrinterName");
            }
        }

        /// <summary>
        /// Empty input is stored without validation. Any other text must parse as an int; otherwise
        /// a format error stays under the StartPage key until numeric text is entered. The value is
        /// stored either way, so the view keeps showing what was typed.
        /// </summary>
        public string StartPage
        {
            get { return startPage; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    int dummy = 0;

                    bool isNumeric = int.TryParse(value, out dummy);

                    if (!isNumeric)
                    {
                        AddError("StartPage", "Niepoprawny format");
                    }
                    else
                    {
                        RemoveError("StartPage");
                    }
                }

                startPage = value;

                OnPropertyChanged("StartPage");
            }
        }

        public string EndPage
        {
            get { return endPage; }
            set
            {
                // Validation runs only for non-empty input. Example: StartPage "3" and EndPage "2"
                // parse to start 3 and end 2, so the range error is added. EndPage "5" passes and
                // clears the EndPage error.
                if (!string.IsNullOrEmpty(value))
                {
                    int end = 0;

                    bool isNumeric = int.TryParse(value, out end);

                    if (!isNumeric)
                    {
                        AddError("EndPage", "Niepoprawny format");
                    }

                    // Compares with StartPage only when it is a number; a non-numeric end value
                    // arrives here as 0 from TryParse.
                    int start;
                    if (int.TryParse(StartPage, out start) && end < start)
                    {
                        AddError("EndPage", "Nieprawidłowy zakres stron");
                    }
                    else
                    {
                        RemoveError("EndPage");
                    }
                }

                endPage = value;

                OnPropertyChanged("EndPage");
            }
        }

        #region Komendy

        private ICommand c_displayInvoiceCommand;

        public ICommand DisplayInvoiceCommand
        {
            get
            {
                if (c_displayInvoiceCommand == null)
                {
                    c_displayInvoiceCommand = new RelayCommand(
                        param =>
                        {
                            UiServices.WaitCursor();
                            
                            // The preview is laid out against the queue of the printer selected at
                            // the moment the command runs.
                            PrintFlowDocument.ShowPreview(GetPrintDialog.PrintQueue);
                        }
                        );
                }
                return c_displayInvoiceCommand;
            }
        }

        private ICommand c_printDocument;

        public ICommand PrintDocument
        {
            get
            {
                if (c_printDocument == null)
                {
                    c_printDocument = new RelayCommand(
                        param => 
                        {
                            UiServices.WaitCursor();

                            // The copy count comes from the NumberOfCopies setting. The command is
                            // disabled while HasErrors reports any validation error, such as a bad
                            // StartPage or EndPage.
                            PrintFlowDocument.PrintFlowDocWithPageNumbers(Settings.Default.NumberOfCopies, GetPrintDialog.PrintQueue);
                            
                        },
                        param => !HasErrors);
                }
                return c_printDocument;
            }
        }

        public ICommand saveToPDFCommand;

        public ICommand SaveToPDFCommand
        {
            get
            {
                return saveToPDFCommand ?? (saveToPDFCommand = new RelayCommand(
                    param => 
                    {
                        UiServices.WaitCursor();
                        
                        PrintFlowDocument.SaveToPDF();
                    }));
            }
        }


        #endregion

        public PrintDialogViewModel()
        {

        }

        public PrintDialogViewModel(Document document)
        {
            this.document = document;

            printTemplates = new PrintTemplates
            {
                new PrintTemplate1(),
                new PrintTemplate2()
            };

            // First throws when no template carries the saved ID, so the setting must hold the ID
            // of one of the two templates listed above. The field is assigned directly, bypassing
            // the setter, so opening the dialog neither rewrites the setting nor raises
            // PropertyChanged.
            printTemplate = PrintTemplates.Where(s => s.TemplateID == Settings.Default.PrintTemplateID).First();

            IPrintFlowDocument = printTemplate.GetIPrintFlowDocument(document);
        }
    }


}
