/*
 * Lets the user choose one of four reports, limit it by an optional date range, show it as a
 * FlowDocument and print it. DisplayReport maps SelectedIndex 0 to 3 to a report class, and each
 * report is constructed with this view model as its argument. Assigning the report to the private
 * IPrintFlowDocument property immediately builds its display document into CurrentDocument, which
 * in turn enables PrintCommand. Printing opens a modal print dialog that is given the same report
 * object.
 */
using FakturaMVVM.Core;
using FakturaMVVM.PrintComponents;
using FakturaMVVM.Reports;
using FakturaMVVM.Views;
using System;
using System.Windows.Documents;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class ReportsViewModel : BaseViewModel, IFilter
    {
        #region ctor
        public ReportsViewModel()
        {
        }
        #endregion
        #region Properties
        private FlowDocument currentDocument;

        public FlowDocument CurrentDocument
        {
            get { return currentDocument; }
            set
            {
                currentDocument = value;
                OnPropertyChanged("CurrentDocument");
            }
        }

        /// <summary>
        /// The report currently shown. Only selectReport assigns it, and it stays null until the
        /// first report is displayed.
        /// </summary>
        IPrintFlowDocument iPrintFlowDocuemnt;
        private IPrintFlowDocument IPrintFlowDocument
        {
            get { return iPrintFlowDocuemnt; }
            set
            {
                iPrintFlowDocuemnt = value;
                // Every assignment rebuilds the display document, so choosing the same report
                // again produces a fresh document.
                CurrentDocument = iPrintFlowDocuemnt.GetDisplayFlowDocument();
            }
        }

        /// <summary>
        /// Null means the range has no lower bound; ClearDateFromFilter resets it to null.
        /// </summary>
        private DateTime? dateFromFilter;
        public DateTime? DateFrom
        {
            get
            {
                return dateFromFilter;
            }
            set
            {
                dateFromFilter = value;
                OnPropertyChanged("DateFrom");
            }
        }

        /// <summary>
        /// Null means the range has no upper bound; ClearDateToFilter resets it to null.
        /// </summary>
        private DateTime? dateToFilter;
        public DateTime? DateTo
        {
            get
            {
                return dateToFilter;
            }
            set
            {
                dateToFilter = value;
                OnPropertyChanged("DateTo");
            }
        }

        /// <summary>
        /// Raises no change notification and is only read when DisplayReport runs.
        /// </summary>
        private int selectedIndex;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            { selectedIndex = value; }
        }
        #endregion
        #region clearFiltersCommands
        ICommand c_clearDateFromFilter;
        public ICommand ClearDateFromFilter
        {
            get
            {
                if (c_clearDateFromFilter == null)
                {
                    c_clearDateFromFilter = new RelayCommand(param =>
                    {
                        DateFrom = null;
                    }, param => true);
                }
                return c_clearDateFromFilter;
            }
        }

        ICommand c_clearDateToFilter;
        public ICommand ClearDateToFilter
        {
            get
            {
                if (c_clearDateToFilter == null)
                {
                    c_clearDateToFilter = new RelayCommand(param =>
                    {
                        DateTo = null;
                    }, param => true);
                }
                return c_clearDateToFilter;
            }
        }
        #endregion
        #region ICommands
        ICommand displayReport;
        public ICommand DisplayReport
        {
            get
            {
                return displayReport ?? (displayReport = new RelayCommand(
                    param =>
                    {
                        selectReport();
                    }));
            }
        }

        ICommand printCommand;
        public ICommand PrintCommand
        {
            get
            {
                if (printCommand == null)
                {
                    printCommand = new RelayCommand(param =>
                    {
                        // Both the view and its view model are created fresh on each print.
                        PrintDialogView pdw = new PrintDialogView();
                        PrintDialogViewModel pdvm = new PrintDialogViewModel();
                        // The report choice is fixed to the one already displayed, so the dialog's
                        // selector is disabled.
                        pdvm.IsComboBoxEnabled = false;
                        pdvm.IPrintFlowDocument = IPrintFlowDocument;
                        pdw.DataContext = pdvm;
                        pdw.ShowDialog();
                    }, param => CurrentDocument != null);
                }
                return printCommand;
            }
        }
        #endregion
        /// <summary>
        /// Any index outside 0 to 3 assigns nothing, so the previous report and document remain on
        /// screen.
        /// </summary>
        private void selectReport()
        {
            if (SelectedIndex == 0)
            {
                IPrintFlowDocument = new FakturaMVVM.Reports.MonthlyReport(this);
            }
            else if (SelectedIndex == 1)
            {
                IPrintFlowDocument = new FakturaMVVM.Reports.DailyReport(this);
            }
            else if (SelectedIndex == 2)
            {
                IPrintFlowDocument = new FakturaMVVM.Reports.SalesReport(this);
            }
            else if (SelectedIndex == 3)
            {
                IPrintFlowDocument = new FakturaMVVM.Reports.CustomersReport(this);
            }
        }
    }
}
