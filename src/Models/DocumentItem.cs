/*
 * Plain data record for one document line, linking a document and a product with quantity, units,
 * rate text and net, tax and gross amounts.
 */
namespace FakturaMVVM.Models
{
    public class DocumentItem : IDocumentItem
    {
        public int ID { get; set; }
        public int DocumentID { get; set; }
        public int ProductID { get; set; }
        public decimal Amount { get; set; }
        public string Units { get; set; }
        public int Quantity { get; set; }
        public string Rate { get; set; }
        public decimal NettAmount { get; set; }
        public decimal GrossAmount { get; set; }
        public decimal TaxAmount { get; set; }
    }
}
