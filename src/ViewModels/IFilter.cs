/*
 * Start and end dates as nullable values, so either can be unset.
 */
using FakturaMVVM.ViewModels;
using System;
namespace FakturaMVVM.ViewModels
{
    public interface IFilter
    {
        DateTime? DateFrom { get; set; }
        DateTime? DateTo { get; set; }
    }
}
