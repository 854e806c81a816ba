using System.Windows.Documents;
namespace FakturaMVVM.PrintComponents
{
    /// <summary>
    /// Interface for PDF creator
    /// </summary>
    public interface IPrintFlowDocument
    {
        /// <summary>
        /// Print and display forms are separate so each can be laid out for its own medium.
        /// </summary>
        FlowDocument GetPrintFlowDocument();
        FlowDocument GetDisplayFlowDocument();
        string FileDialogFileName { get; }
    }
}
