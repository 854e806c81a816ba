/*
 * Holds one company bank account: its ID, display name, bank, sort code, number and default flag.
 */
namespace FakturaMVVM.Models
{
    public class BankAccount
    {
        public int ID { get; set; }

        public bool IsDefault { get; set; }

        public string Name { get; set; }

        public string BankName { get; set; }

        public string SortCode { get; set; }

        public string AccountNumber { get; set; }
    }
}
