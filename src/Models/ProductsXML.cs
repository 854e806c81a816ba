/*
 * Keeps the product catalogue as an XML file in the company folder and maps its Product elements
 * to and from Product objects. The path, the loaded XDocument and the last issued ID are static,
 * so every instance shares one in-memory document. The static constructor creates that document on
 * disk if it is missing and then loads it once. Add, Update and Remove edit the document in memory
 * and write it back through SaveChanges only when asked; Add saves by default while Update and
 * Remove do not. Remove checks the document items for references before deleting.
 */
using FakturaMVVM.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FakturaMVVM.Models
{
    public class ProductsXML
    {
        /// <summary>
        /// Seeded from the ID of the last Product element in file order, not the largest ID, and
        /// advanced only by Add.
        /// </summary>
        private static int lastId;
        private static string path;
        private static XDocument productXML;

        public XDocument ProductXML
        {
            get { return productXML; }
        }

        static ProductsXML()
        {
            path = Path.Combine(FakturaModel.CompanyData.CompanyPath, FakturaMVVM.Properties.Settings.Default.ProductsFileName);
            if (!File.Exists(path))
            {
                productXML = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("products list"),
                    new XElement("Products"));
                // A fresh file is saved and then loaded like an existing one, so both cases share
                // the lastId setup below; an empty catalogue leaves lastId at 0 and the first
                // product gets ID 1.
                productXML.Save(path);
            }
            productXML = XDocument.Load(path);
            string lastIdValue = productXML.Root.Elements("Product")
                .Select(s => s.Element("ID").Value).LastOrDefault();
            if (lastIdValue != null)
                lastId = int.Parse(lastIdValue);
        }

        public void Add(Product p, bool saveChanges = true)
        {
            // The assignment p.ID = ++lastId also writes the new ID back into the caller's object.
            // XElement writes decimal prices in invariant form, which the InvariantCulture parse
            // in Load reads back.
            ProductXML.Root.Add(new XElement("Product",
                new XElement("ID", p.ID = ++lastId),
                new XElement("Name", p.Name),
                new XElement("CategoryID", p.CategoryID),
                new XElement("Index", p.Index),
                new XElement("Type", p.Type),
                new XElement("Units", p.Units),
                new XElement("Rate", p.Rate),
                new XElement("Description", p.Description),
                new XElement("Price1", p.Price1),
                new XElement("Price2", p.Price2),
                new XElement("Price3", p.Price3),
                new XElement("Price4", p.Price4)));
            if (saveChanges)
                SaveChanges();
        }

        public IEnumerable<Product> Load()
        {
            decimal? defaultValue = null;
            // The query is deferred, so each enumeration rereads the current XML and
            // CategoryNameVersion reloads the categories once per product. A Product element
            // without CategoryID gets a null ID and name, and empty price elements become null
            // rather than 0.
            return ProductXML.Root.Elements("Product")
                .Select(prod => new Product
                {
                    ID = int.Parse(prod.Element("ID").Value),
                    Name = prod.Element("Name").Value,
                    CategoryID = prod.Descendants("CategoryID").Any() ? CategoryIdVersion(prod.Element("CategoryID").Value) : null,
                    CategoryName = prod.Descendants("CategoryID").Any() ? CategoryNameVersion(prod.Element("CategoryID").Value) : null,
                    Index = prod.Element("Index").Value,
                    Type = prod.Element("Type").Value,
                    Units = prod.Element("Units").Value,
                    Rate = prod.Element("Rate").Value,
                    Description = prod.Element("Description").Value,
                    Price1 = !string.IsNullOrEmpty(prod.Element("Price1").Value) ? decimal.Parse(prod.Element("Price1").Value, CultureInfo.InvariantCulture) : defaultValue,
                    Price2 = !string.IsNullOrEmpty(prod.Element("Price2").Value) ? decimal.Parse(prod.Element("Price2").Value, CultureInfo.InvariantCulture) : defaultValue,
                    Price3 = !string.IsNullOrEmpty(prod.Element("Price3").Value) ? decimal.Parse(prod.Element("Price3").Value, CultureInfo.InvariantCulture) : defaultValue,
                    Price4 = !string.IsNullOrEmpty(prod.Element("Price4").Value) ? decimal.Parse(prod.Element("Price4").Value, CultureInfo.InvariantCulture) : defaultValue
                });
        }

        private int? CategoryIdVersion(string element)
        {
            if (string.IsNullOrEmpty(element))
                return null;
            return int.Parse(element);
        }

        /// <summary>
        /// A category ID that no loaded category has (the category was deleted) gives no name.
        /// </summary>
        private string CategoryNameVersion(string element)
        {
            if (string.IsNullOrEmpty(element))
                return null;
            var categoryID = int.Parse(element);
            // SingleOrDefault throws if two categories share the ID.
            var categoryName = FakturaModel.Current.Categories.Load().SingleOrDefault(s => s.ID == categoryID)?.Name;
            return categoryName;
        }

        /// <summary>
        /// Yields an empty sequence when no product has the ID.
        /// </summary>
        public IEnumerable<Product> Load(int Id)
        {
            return Load().Where(s => s.ID == Id);
        }

        public void Update(Product p, bool saveChanges = false)
        {
            // An unknown ID changes nothing, but the file is still saved when saveChanges is true.
            var productElement = ProductXML.Root.Elements("Product").Where(c => c.Element("ID").Value == p.ID.ToString());
            if (productElement.Any())
            {
                XElement node = productElement.First();
                node.SetElementValue("Name", p.Name);
                // A missing CategoryID element is appended. A null ID is stored as an empty
                // string, which CategoryIdVersion reads back as null.
                if (node.Descendants("CategoryID").Any())
                {
                    node.SetElementValue("CategoryID", p.CategoryID.HasValue ? p.CategoryID.ToString() : string.Empty);
                }
                else
                {
                    node.Add(new XElement("CategoryID", p.CategoryID.HasValue ? p.CategoryID.ToString() : string.Empty));
                }
                node.SetElementValue("Index", p.Index == null ? string.Empty : p.Index);
                node.SetElementValue("Type", p.Type);
                node.SetElementValue("Units", p.Units == null ? string.Empty : p.Units);
                node.SetElementValue("Rate", p.Rate);
                node.SetElementValue("Description", p.Description == null ? string.Empty : p.Description);

                // A null price is stored as an empty element so Load maps it back to null.
                if (p.Price1.HasValue)
                    node.SetElementValue("Price1", p.Price1);
                else node.SetElementValue("Price1", string.Empty);

                if (p.Price2.HasValue)
                    node.SetElementValue("Price2", p.Price2);
                else node.SetElementValue("Price2", string.Empty);

                if (p.Price3.HasValue)
                    node.SetElementValue("Price3", p.Price3);
                else node.SetElementValue("Price3", string.Empty);

                if (p.Price4.HasValue)
                    node.SetElementValue("Price4", p.Price4);
                else node.SetElementValue("Price4", string.Empty);
            }
            if (saveChanges)
                SaveChanges();
        }

        public bool Remove(Product product, bool saveChanges = false)
        {
            // A product referenced by any document item is left in place and false is returned, so
            // no document item points at a missing product.
            if (FakturaModel.Current.DocumentItems.DocumentItemXML.Root.Elements("DocumentItem")
                .Where(c => c.Element("ProductID").Value == product.ID.ToString())
                .Any())
                return false;
            // Single throws unless exactly one Product element carries the ID.
            ProductXML.Descendants("Product").Where(p => p.Element("ID").Value == product.ID.ToString()).Single().Remove();
            if (saveChanges)
                SaveChanges();
            return true;
        }

        public void SaveChanges()
        {
            ProductXML.Save(path);
        }
    }
}
