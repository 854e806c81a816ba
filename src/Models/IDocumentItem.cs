/*
 * Contract for one document line item, holding IDs, amount, units, quantity, rate and nett, gross
 * and tax amounts.
 */
namespace FakturaMVVM.Models
{
    public interface IDocumentItem
    {
        int ID { get; set; }
        int DocumentID { get; set; }
        int ProductID { get; set; }
        decimal Amount { get; set; }
        string Units { get; set; }
        int Quantity { get; set; }
        /// <summary>
        /// Rate is a string, unlike the decimal money fields.
        /// </summary>
        string Rate { get; set; }
        decimal NettAmount { get; set; }
        decimal GrossAmount { get; set; }
        decimal TaxAmount { get; set; }
    }
}
