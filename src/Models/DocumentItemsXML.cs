/*
 * Keeps every document line item in one XML file under the company folder and offers add, read,
 * update and remove operations on it. The path, the XDocument and the last issued ID are static,
 * so all instances share one document and one counter, set up once by the static constructor. Add
 * and Update change only the in-memory document. SaveChanges, or Remove with saveChanges true,
 * writes the whole document back to disk.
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
    public class DocumentItemsXML
    {
        /// <summary>
        /// Start value for Add's pre-increment: the ID of the last stored element, or 0 for an
        /// empty file.
        /// </summary>
        static int lastId;
        static string path;

        static XDocument documentItemXML;
        public XDocument DocumentItemXML { get { return documentItemXML; } }

        //Static creator - we must set value of lastId for running code
        static DocumentItemsXML()
        {
            // The path depends on FakturaModel.CompanyData, so the first use of this class also
            // loads the company data.
            path = Path.Combine(FakturaModel.CompanyData.CompanyPath, Properties.Settings.Default.DocumentItemsFileName);

            // A missing file is created with an empty DocumentItems root so that the Load below
            // always finds a file.
            if (!File.Exists(path))
            {
                documentItemXML = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("items list"),
                    new XElement("DocumentItems"));

                documentItemXML.Save(path);
            }

            documentItemXML = XDocument.Load(path);

            // The property returns the static field, so this reads the document just loaded. It
            // takes the ID of the last DocumentItem in file order, not the highest ID. Example: a
            // last element with ID 7 sets lastId to 7, so the next Add assigns 8. With no elements
            // rek is null and lastId stays 0.
            var rek = FakturaModel.Current.DocumentItems.DocumentItemXML.Root.Elements("DocumentItem")
                .Select(s => s.Element("ID").Value)
                .LastOrDefault();

            if (rek != null)
            {
                lastId = int.Parse(rek);
            }
        }

//         1 row: 
//
//          <DocumentItem>
//          <ID></ID>
//          <DocumentID></DocumentID>
//          <ProductID></ProductID>
//          <Amount></Amount>
//          <Units></Units>
//          <Quantity></Quantity>
//          <Rate></Rate>
//          <NetAmount></NetAmount>
//          <GrossAmount></GrossAmount>
//          <TaxAmount></TaxAmount>
//          </DocumentItem>

        //New register
        /// <summary>
        /// Assigns the next ID to the item.
        /// Call SaveChanges() if needed
        /// </summary>
        /// <param name="item"> new item record</param> 
        public void Add(IDocumentItem item) {
            // The assignment inside the ID element writes the new ID back to the caller's item.
            // NettAmount is stored under the element name NetAmount, which Load reads back. LINQ
            // to XML writes decimals in invariant form, which matches the InvariantCulture parsing
            // in Load.
            DocumentItemXML.Root.Add(new XElement("DocumentItem",
                new XElement("ID", item.ID = ++lastId),
                new XElement("DocumentID", item.DocumentID),
                new XElement("ProductID", item.ProductID),
                new XElement("Amount", item.Amount),
                new XElement("Units", item.Units),
                new XElement("Quantity", item.Quantity),
                new XElement("Rate", item.Rate),
                new XElement("NetAmount", item.NettAmount),
                new XElement("GrossAmount", item.GrossAmount),
                new XElement("TaxAmount", item.TaxAmount)
                    )
                );
        }

        //Read information
        public IEnumerable<DocumentItem> Load()
        {
            // Deferred query: parsing runs on each enumeration, so it reflects unsaved changes. A
            // missing child element or an unparsable number throws at that point.
            return from c in DocumentItemXML.Root.Elements("DocumentItem")
                   select new DocumentItem()
                   {
                       ID = int.Parse(c.Element("ID").Value),
                       DocumentID = int.Parse(c.Element("DocumentID").Value),
                       ProductID = int.Parse(c.Element("ProductID").Value),
                       Amount = decimal.Parse(c.Element("Amount").Value, CultureInfo.InvariantCulture),
                       Units = c.Element("Units").Value,
                       Quantity = int.Parse(c.Element("Quantity").Value, CultureInfo.InvariantCulture),
                       Rate = c.Element("Rate").Value,
                       NettAmount = decimal.Parse(c.Element("NetAmount").Value, CultureInfo.InvariantCulture),
                       GrossAmount = decimal.Parse(c.Element("GrossAmount").Value, CultureInfo.InvariantCulture),
                       TaxAmount = decimal.Parse(c.Element("TaxAmount").Value, CultureInfo.InvariantCulture)
                   };
        }

        public IEnumerable<DocumentItem> Load(int documentID)
        {
            return Load().Where(s => s.DocumentID == documentID);
        }

        /// <summary>
        /// Remove document item
        /// </summary>
        /// <param name="item">Item</param>
        /// <param name="saveChanges">Saving changes in file</param>
        public void Remove(IDocumentItem item, bool saveChanges = false)
        {   
            //Removing document item
            DocumentItemXML.Descendants("DocumentItem").Single(c => c.Element("ID").Value == item.ID.ToString()).Remove();

            if (saveChanges)
            {
                SaveChanges();
            }
        }

        /// <summary>
        /// Update of document item
        /// </summary>
        /// <param name="item">Item</param>
        public void Update(IDocumentItem item)
        {
            // Single throws when the ID is absent or duplicated; the ID element itself is never
            // rewritten.
            var rekord = DocumentItemXML.Root.Elements("DocumentItem")
                .Single(c => c.Element("ID").Value == item.ID.ToString());

            rekord.SetElementValue("DocumentID", item.DocumentID);
            rekord.SetElementValue("ProductID", item.ProductID);
            rekord.SetElementValue("Amount", item.Amount);
            // Units and Rate should not be null: SetElementValue with null deletes the child
            // element, which Load expects to find.
            rekord.SetElementValue("Units", item.Units);
            rekord.SetElementValue("Quantity", item.Quantity);
            rekord.SetElementValue("Rate", item.Rate);
            rekord.SetElementValue("NetAmount", item.NettAmount);
            rekord.SetElementValue("GrossAmount", item.GrossAmount);
            rekord.SetElementValue("TaxAmount", item.TaxAmount);
        }

        public void SaveChanges()
        {
            // Overwrites the file with the whole shared document, including changes made through
            // any instance.
            DocumentItemXML.Save(path);
        }
    }
}
