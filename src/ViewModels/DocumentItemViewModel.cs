/*
 * Represents one item of a document being edited. Setting the unit price (Amount), Quantity or
 * Rate recomputes net, gross and tax through a chain of setters. Every gross change calls the
 * CalculateSummary callback supplied by the owning document view model, which re-totals the
 * document. State records whether the item is new, edited, deleted or untouched, and an edit moves
 * only Unchanged to Changed.
 */
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using System;
using System.Runtime.CompilerServices;

namespace FakturaMVVM.ViewModels
{
    public class DocumentItemViewModel : BaseViewModel, IDocumentItem
    {
        public enum DocumentItemState { Added, Changed, Removed, Unchanged }
        
        public Document Document { get; set; }
        /// <summary>
        /// Stays null until the owner attaches it; while it is null, gross changes do not re-total
        /// the document.
        /// </summary>
        public Action CalculateSummary { get; set; }

        public DocumentItemState State { get; set; }

        public int Number { get; set; }
        public int ID { get; set; }
        public int DocumentID { get; set; }
        public int ProductID { get; set; }
        public string ProductName { get; set; }
        public string ProductDescription { get; set; }

        private decimal m_amount;
        public decimal Amount
        {
            get
            {
                return m_amount;
            }
            set
            {
                m_amount = value;
                OnPropertyChanged("Amount");
                recalculateValues();
            }
        }

        private string m_units;
        public string Units
        {
            get
            {
                return m_units;
            }
            set
            {
                m_units = value;
                OnPropertyChanged("Units");
                // A change of units marks the item as edited without recalculating any amounts.
                setChange();
            }
        }

        private int m_quantity;
        public int Quantity
        {
            get
            {
                return m_quantity;
            }
            set
            {
                m_quantity = value;
                OnPropertyChanged("Quantity");
                recalculateValues();
            }
        }

        private string m_rate;
        public string Rate
        {
            get
            {
                return m_rate;
            }
            set
            {
                m_rate = value;
                OnPropertyChanged("Rate");
                recalculateValues();
            }
        }

        private decimal m_netAmount;
        public decimal NettAmount
        {
            get
            {
                return m_netAmount;
            }
            set
            {
                m_netAmount = value;
                OnPropertyChanged("NettAmount");

                // Gross is net plus Rate percent, parsed with decimal.Parse in the current
                // culture: a net of 300 at rate "23" gives 300 × 0.23 + 300 = 369, and then tax
                // 69. An empty or null Rate leaves gross and tax as they were, and a rate that
                // does not parse throws.
                if (!string.IsNullOrEmpty(Rate))
                {
                    GrossAmount = value * (decimal.Parse(Rate) / 100) + value;
                }
            }
        }

        private decimal m_grossAmount;
        public decimal GrossAmount
        {
            get
            {
                return m_grossAmount;
            }
            set
            {
                m_grossAmount = value;
                OnPropertyChanged("GrossAmount");
                // The document total is refreshed before TaxAmount is updated; calculateSummary
                // reads only GrossAmount, so this order does not affect the total.
                if (CalculateSummary != null)
                {
                    CalculateSummary();
                }
                TaxAmount = value - NettAmount;
            }
        }

        private decimal m_taxAmount;
        public decimal TaxAmount
        {
            get
            {
                return m_taxAmount;
            }
            set
            {
                m_taxAmount = value;
                OnPropertyChanged("TaxAmount");
            }
        }

        private void recalculateValues()
        {
            // Net is unit price times quantity, for example 100 × 3 = 300; the NettAmount setter
            // then carries the change on to gross and tax.
            NettAmount = Amount * Quantity;
            setChange();
        }

        private void setChange()
        {
            if (State == DocumentItemState.Unchanged)
                State = DocumentItemState.Changed;
        }
    }
}
