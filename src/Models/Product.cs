/*
 * Product record with up to four nullable prices and a rate string. Gross derives a taxed price
 * from Price1, and ToString shows the Name.
 */
using System;

namespace FakturaMVVM.Models
{
    public class Product
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? CategoryID { get; set; }
        public string Index { get; set; }
        public string Type { get; set; }
        public string Units { get; set; }
        public string Rate { get; set; }
        public string Description { get; set; }
        public decimal? Price1 { get; set; }
        public decimal? Price2 { get; set; }
        public decimal? Price3 { get; set; }
        public decimal? Price4 { get; set; }

        public string CategoryName { get; set; }

        public decimal? Gross
        {
            get { return priceChanged(Price1); }
        }

        private decimal? priceChanged(decimal? value)
        {
            // Rate is read as a percentage using the current culture. Price1 100 with Rate "23"
            // gives tax 23 and Gross 123. A null Price1 yields null, and a non-numeric Rate
            // throws.
            decimal rate = decimal.Parse(this.Rate);
            decimal? tax = value * (rate * 0.01M);

            return value + tax;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
