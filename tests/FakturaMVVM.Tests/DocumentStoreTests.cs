using System;
using System.Linq;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Components;
using Xunit;

namespace FakturaMVVM.Tests
{
    public class DocumentStoreTests
    {
        public DocumentStoreTests()
        {
            TestData.Use();
        }

        [Fact]
        public void DocumentWithTwoItemsIsSavedAndReadBack()
        {
            var model = FakturaModel.Current;
            var customer = TestData.AddCustomer("Store Customer", "Gdańsk");
            var product = new Product { Name = "Store Product", Index = "SP", Type = "2", Units = "pcs", Rate = "23", Description = "", Price1 = 10m };
            model.Products.Add(product);

            var invoice = new Invoice { TypeID = 1, UserID = 1, ContractorID = customer.ID, Number = "FV/1", Amount = 36.9m, Person = "", PaymentType = 1,
                IssueDate = new DateTime(2024, 3, 5), SellDate = new DateTime(2024, 3, 4), DueDate = new DateTime(2024, 3, 19) };
            model.Documents.Add(invoice, true);
            model.DocumentItems.Add(new DocumentItem { DocumentID = invoice.ID, ProductID = product.ID, Amount = 10m, Units = "pcs", Quantity = 2, Rate = "23", NettAmount = 20m, TaxAmount = 4.6m, GrossAmount = 24.6m });
            model.DocumentItems.Add(new DocumentItem { DocumentID = invoice.ID, ProductID = product.ID, Amount = 10m, Units = "pcs", Quantity = 1, Rate = "23", NettAmount = 10m, TaxAmount = 2.3m, GrossAmount = 12.3m });
            model.DocumentItems.SaveChanges();

            Document read = model.Documents.LoadDocuments().Single(d => d.ID == invoice.ID);
            Assert.IsType<Invoice>(read);
            Assert.Equal("Store Customer", read.ContractorName);
            Assert.Equal(36.9m, read.Amount);
            Assert.Equal(new DateTime(2024, 3, 5), read.IssueDate);
            Assert.Equal(new DateTime(2024, 3, 4), read.SellDate);
            Assert.Equal(new DateTime(2024, 3, 19), read.DueDate);

            var items = read.LoadDocumentItemsCollection().ToList();
            Assert.Equal(new[] { 20m, 10m }, items.Select(i => i.NettAmount));
            Assert.Equal(new[] { 24.6m, 12.3m }, items.Select(i => i.GrossAmount));
            Assert.All(items, i => Assert.Equal("Store Product", i.ProductName));
        }
    }
}
