/*
 * These tests run against the shared test store set up by TestData.Use, so every name, index and
 * filter carries a per-test GUID tag that picks out only the rows that test made. Each test builds
 * detail view models the way the tabs' commands do, then calls the stores' Add, Update, Load and
 * Remove with the save flag on and reads the rows back. Products go through ProductDetailViewModel
 * and the filtered CollectionView of ProductViewModel, categories through the category view models
 * and customers through ContractorDetailViewModel. Removals are checked against whatever still
 * depends on the row.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Components;
using FakturaMVVM.Models.Settings;
using FakturaMVVM.Properties;
using FakturaMVVM.ViewModels;
using Xunit;

namespace FakturaMVVM.Tests
{
    /// <summary>
    /// Products, categories and customers tabs: what their commands do with the detail view models
    /// and the XML stores, and the rules those jobs rest on.
    /// </summary>
    public class CatalogueTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets a fresh 32-hex-digit
        /// tag; the "N" format drops the hyphens.
        /// </summary>
        readonly string tag = Guid.NewGuid().ToString("N");

        public CatalogueTests()
        {
            // Runs before every test so that FakturaModel points at the test data.
            TestData.Use();
        }

        /// <summary>
        /// Stores a product straight through the model, without a view model; type "1" lists as a
        /// service and "2" as a product.
        /// </summary>
        Product AddProduct(string name, string type, string index)
        {
            var product = new Product { Name = name, Index = index, Type = type, Units = "pcs", Rate = "23", Description = "" };
            FakturaModel.Current.Products.Add(product, true);
            return product;
        }

        [Fact]
        public void ProductIsSavedEditedAndRemoved()
        {
            var products = FakturaModel.Current.Products;
            var detail = new ProductDetailViewModel();
            // The save command stays disabled until a name is entered.
            Assert.False(detail.SaveCommand.CanExecute(null));
            detail.Name = "Desk " + tag;
            // Commodity true is stored as Type "2", which is the value checked after the reload.
            detail.Commodity = true;
            detail.Price1 = "250";
            Assert.True(detail.SaveCommand.CanExecute(null));
            products.Add(detail.Product, true);

            Product saved = products.Load(detail.Product.ID).Single();
            Assert.Equal(new object[] { "Desk " + tag, "2", 250m }, new object[] { saved.Name, saved.Type, saved.Price1 });

            // The edit view model writes into the very product it wraps, so updating saved
            // persists the new index and second price while Price1 stays 250.
            var edit = new ProductDetailViewModel(saved);
            edit.Indeks = "D-" + tag;
            edit.Price2 = "200";
            products.Update(saved, true);
            Product edited = products.Load(saved.ID).Single();
            Assert.Equal(new object[] { "D-" + tag, 250m, 200m }, new object[] { edited.Index, edited.Price1, edited.Price2 });

            // Remove returns true when the row was found and deleted; a Load by that ID then
            // yields nothing.
            Assert.True(products.Remove(edited, true));
            Assert.Empty(products.Load(saved.ID));
        }

        [Theory]
        [InlineData("Price1", "Gross1")]
        [InlineData("Price2", "Gross2")]
        [InlineData("Price3", "Gross3")]
        [InlineData("Price4", "Gross4")]
        public void NetPriceGivesGrossAtTheRate(string price, string gross)
        {
            // Rate is text: at 23 a net of 100 gives a gross of 123, and at 8 it gives 108, so the
            // gross follows each rate change.
            var detail = new ProductDetailViewModel { Rate = "23" };
            // The price is set by property name through reflection, so one test body covers all
            // four price and gross pairs.
            typeof(ProductDetailViewModel).GetProperty(price).SetValue(detail, "100");
            Func<object> grossOf = () => typeof(ProductDetailViewModel).GetProperty(gross).GetValue(detail);
            Func<object> netOf = () => typeof(Product).GetProperty(price).GetValue(detail.Product);

            Assert.Equal(100m, netOf());
            Assert.Equal(123m, grossOf());
            detail.Rate = "8";
            Assert.Equal(108m, grossOf());
            // ClearCommand takes the property name as its parameter and leaves that net price null
            // rather than zero.
            detail.ClearCommand.Execute(price);
            Assert.Null(netOf());
        }

        [Fact]
        public void ClearedPriceTextConvertsBackToNoPrice()
        {
            // An emptied price box gives null, so the product ends up with no price at all.
            Assert.Null(new Converters.PriceConverter().ConvertBack("", typeof(decimal?), null, null));
        }

        [Fact]
        public void TypeFilterListsServicesOrProducts()
        {
            Product service = AddProduct("Repair " + tag, "1", "R");
            Product commodity = AddProduct("Screw " + tag, "2", "S");
            // Filtering on the tag hides every product stored by other tests.
            var list = new ProductViewModel { ProductNameFilter = tag };

            // Type is an index into Types, so the filter is picked by the shown label and not by
            // the stored type code.
            list.Type = list.Types.IndexOf("Service");
            Assert.Equal(new[] { service.ID }, list.CollectionView.View.Cast<Product>().Select(p => p.ID));
            list.Type = list.Types.IndexOf("Product");
            Assert.Equal(new[] { commodity.ID }, list.CollectionView.View.Cast<Product>().Select(p => p.ID));
            // Removing the Type filter by name leaves only the tag filter, so both products show
            // again.
            list.RemoveFilterCommand.Execute("Type");
            Assert.Equal(2, list.CollectionView.View.Cast<Product>().Count());
        }

        [Fact]
        public void NameFilterMatchesNameOrIndexAlsoOfAProductNewInThisSession()
        {
            Product stored = AddProduct("Lamp", "2", "IX-" + tag);
            var list = new ProductViewModel();
            // As NewProductCommand does: a new product without an index goes into the list.
            var detail = new ProductDetailViewModel { Name = "Chair " + tag.ToUpperInvariant() };
            FakturaModel.Current.Products.Add(detail.Product, true);
            // The list was loaded before this product was saved, so the product appears only
            // because it is inserted into Products; it also has no index set.
            list.Products.Insert(0, detail.Product);

            // Lower-case filters against an upper-case index and name show that matching ignores
            // case and checks both the name and the index.
            list.ProductNameFilter = "ix-" + tag;
            Assert.Equal(new[] { stored.ID }, list.CollectionView.View.Cast<Product>().Select(p => p.ID));
            list.ProductNameFilter = "chair " + tag;
            Assert.Equal(new[] { detail.Product.ID }, list.CollectionView.View.Cast<Product>().Select(p => p.ID));
        }

        [Fact]
        public void CategoryIsSavedEditedAndRemoved()
        {
            var categories = FakturaModel.Current.Categories;
            var detail = new CategoryDetailViewModel { Name = "Tools " + tag, ShortName = "T" };
            categories.Add(detail.Category, true);
            // A fresh CategoryViewModel reads the stored categories, so the saved name appears in
            // its list.
            Assert.Contains(new CategoryViewModel().Categories, c => c.ID == detail.Category.ID && c.Name == "Tools " + tag);

            // The editor is built on a freshly loaded copy, and its new ShortName is written back
            // through Update.
            var edit = new CategoryDetailViewModel(categories.Load(detail.Category.ID).Single()) { ShortName = "TL" };
            categories.Update(edit.Category, true);
            Assert.Equal("TL", categories.Load(detail.Category.ID).Single().ShortName);

            categories.Remove(edit.Category, true);
            Assert.Empty(categories.Load(detail.Category.ID));
        }

        [Fact]
        public void CategoryDeleteLeavesItsProductsWithoutCategory()
        {
            var category = new Category("Paint " + tag, "P");
            FakturaModel.Current.Categories.Add(category, true);
            var detail = new ProductDetailViewModel { Name = "Brush " + tag };
            // The product editor offers the stored categories, including the one just added.
            Assert.NotEmpty(detail.Categories);
            detail.CategoryID = category.ID;
            FakturaModel.Current.Products.Add(detail.Product, true);
            // CategoryName is filled in from CategoryID when the product is loaded.
            Assert.Equal("Paint " + tag, FakturaModel.Current.Products.Load(detail.Product.ID).Single().CategoryName);

            FakturaModel.Current.Categories.Remove(category, true);
            Product loaded = FakturaModel.Current.Products.Load().Single(p => p.ID == detail.Product.ID);
            Assert.Null(loaded.CategoryName);
            // No product keeps the deleted ID, so a later category given it gathers none, and the
            // products file is saved so.
            Assert.DoesNotContain(FakturaModel.Current.Products.Load(), p => p.CategoryID == category.ID);
            // Reads the products XML file itself to show that the cleared link reached disk as an
            // empty CategoryID element.
            var stored = XDocument.Load(Path.Combine(FakturaModel.CompanyData.CompanyPath, Properties.Settings.Default.ProductsFileName));
            Assert.Equal("", stored.Root.Elements("Product").Single(p => p.Element("ID").Value == detail.Product.ID.ToString()).Element("CategoryID").Value);
        }

        [Fact]
        public void CustomerIsSavedEditedAndRemoved()
        {
            var contractors = FakturaModel.Current.Contractors;
            var detail = new ContractorDetailViewModel { FullName = "Acme " + tag, City = "Kraków", Person = "Jan" };
            // With a full name, city and contact person set, saving is enabled.
            Assert.True(detail.SaveCommand.CanExecute(null));
            contractors.Add(detail.Contractor, true);
            Contractor saved = contractors.Load(detail.Contractor.ID).Single();
            Assert.Equal(new[] { "Acme " + tag, "Kraków", "Jan" }, new[] { saved.FullName, saved.City, saved.Person });

            // The edit wraps the loaded customer, and the street is written back through Update.
            var edit = new ContractorDetailViewModel(saved) { Street = "Floriańska 3" };
            contractors.Update(edit.Contractor, true);
            Assert.Equal("Floriańska 3", contractors.Load(saved.ID).Single().Street);

            Assert.True(contractors.Remove(saved, true));
            Assert.Empty(contractors.Load(saved.ID));
        }

        [Fact]
        public void CancelledEditsLeaveProductAndCustomerAsSaved()
        {
            Product product = AddProduct("Lamp " + tag, "2", "L-" + tag);
            // Close on an edited view model restores the values the product had when it was
            // opened, so the typed changes vanish from the object.
            new ProductDetailViewModel(product) { Name = "Typed", Description = "Typed" }.Close.Execute(null);
            Assert.Equal(new[] { "Lamp " + tag, "" }, new[] { product.Name, product.Description });

            // The customer is stored with an empty contact person, which is what the cancelled
            // edit must leave in place.
            Contractor customer = TestData.AddCustomer("Cancelled " + tag, "Opole");
            new ContractorDetailViewModel(customer) { City = "Typed", Person = "Typed" }.Close.Execute(null);
            Assert.Equal(new[] { "Opole", "" }, new[] { customer.City, customer.Person });
        }

        [Fact]
        public void CustomerUsedByADocumentIsNotRemoved()
        {
            var customer = new ContractorDetailViewModel { FullName = "Used " + tag, City = "Łódź" }.Contractor;
            FakturaModel.Current.Contractors.Add(customer, true);
            // A saved invoice pointing at this customer is what blocks the removal.
            FakturaModel.Current.Documents.Add(new Invoice { TypeID = 1, UserID = 1, ContractorID = customer.ID, Number = "FV/" + tag, Amount = 1m, Person = "", PaymentType = 1,
                IssueDate = new DateTime(2024, 3, 5), SellDate = new DateTime(2024, 3, 5), DueDate = new DateTime(2024, 3, 19) }, true);

            // Remove returns false and keeps the customer stored while any document refers to it.
            Assert.False(FakturaModel.Current.Contractors.Remove(customer, true));
            Assert.Single(FakturaModel.Current.Contractors.Load(customer.ID));
        }
    }
}
