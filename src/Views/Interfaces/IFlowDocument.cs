/*
 * Gives access to a WPF FlowDocument together with a WPF Window.
 */
using System.Windows;
using System.Windows.Documents;
namespace FakturaMVVM.Views.Interfaces
{
    public interface IFlowDocument
    {
        FlowDocument FlowDocument { get; }
        Window View { get; }
    }
}
