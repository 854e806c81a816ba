using FakturaMVVM.Models;
using FakturaMVVM.PrintComponents;
namespace FakturaMVVM.Interfaces
{
    /// <summary>
    /// Print templates interface
    /// </summary>
    public interface IPrintTemplate
    {
        /// <summary>
        /// Creates human readable form for printing
        /// </summary>
        /// <param name="document">Data of printed document</param>
        /// <returns>Flow document in predifined form</returns>
        IPrintFlowDocument GetIPrintFlowDocument(Document document);

        /// <summary>
        /// Identifies the template; keep it unique among templates so one can be chosen by this
        /// number.
        /// </summary>
        int TemplateID { get; }

        string TemplateName { get; }

        /// <summary>
        /// The document this template was last built for, if any.
        /// </summary>
        Document Document { get; }
    }
}
