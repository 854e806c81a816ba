/*
 * Stores documents in one XML file under the company folder, using the same scheme as the item
 * store: a static path, a shared XDocument and a last-ID counter. Elements are parsed into plain
 * Document objects, which LoadDocumentType then copies into an Invoice, Correction or Proforma
 * chosen by TypeID. LoadDocuments joins each document with its contractor to fill ContractorName
 * and returns them newest IssueDate first. Remove also deletes the document's lines from the
 * shared DocumentItems store, so both stores must be saved together for the two files to stay
 * consistent. Writes stay in memory unless saveChanges is true or SaveChanges is called, except
 * the single-element Update, which always saves.
 */
using static FakturaMVVM.Converters.Common;
using FakturaMVVM.Models.Components;
using FakturaMVVM.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FakturaMVVM.Models
{
    public class DocumentsXML
    {
        /// <summary>
        /// Shared counter for new IDs: Add pre-increments it, so it starts at the last stored
        /// element's ID, or 0 when the file has none.
        /// </summary>
        static int lastId;
        static string path;

        static XDocument documentXML;

        public XDocument DocumentXML { get { return documentXML; }}

        //Static creator - we must set value of lastId for running code
        static DocumentsXML()
        {
            // Reads FakturaModel.CompanyData, so the company data is loaded before this path is
            // built.
            path = Path.Combine(FakturaModel.CompanyData.CompanyPath, Properties.Settings.Default.DocumentsFileName);

            if (!File.Exists(path))
            {
                documentXML = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("documents list"),
                    new XElement("Documents"));
                documentXML.Save(path);
            }

            documentXML = XDocument.Load(path);

            // The property returns the static field, so this reads the document just loaded. The
            // last Document in file order, not the highest ID, sets lastId. Example: a last ID of
            // 12 means the next Add assigns 13.
            var rek = FakturaModel.Current.Documents.DocumentXML.Root.Elements("Document")
                .Select(s => s.Element("ID").Value)
                .LastOrDefault();

            if (rek!=null)
            {
                lastId = int.Parse(rek);
            }
        }
//          
//     1 row:    <Document>
//              <ID></ID>
//              <TypeID></TypeID>
//              <UserID></UserID>
//              <ContractorID></ContractorID>
//              <Number></Number>
//              <ParentID></ParentID>
//              <Amount></Amount>
//              <Person></Person>
//              <PaymentType></PaymentType>
//              <IssueDate></IssueDate>
//              <SellDate></SellDate>
//              <DueDate></DueDate>
//              <Paid></Paid>
//              <CorrectionID></CorrectionID>
//          </Document> 
//          
//

        //New register
        // Dates are written as yyyy-MM-dd, which DateTime.Parse reads under any regional format.
        public void Add(Document document, bool saveChanges = false)
        {
            // The ID is assigned to the caller's document while the element is built. A null
            // ParentID or CorrectionID becomes an empty element. Amounts and the Paid flag are
            // written in invariant form, which bool.Parse and the InvariantCulture conversion in
            // Load read back.
            DocumentXML.Root.Add(
                new XElement("Document",
                new XElement("ID", document.ID = ++lastId),
                new XElement("TypeID", document.TypeID),
                new XElement("UserID",document.UserID),
                new XElement("ContractorID", document.ContractorID),
                new XElement("Number", document.Number),
                new XElement("ParentID", document.ParentID),
                new XElement("Amount", document.Amount),
                new XElement("Person", document.Person),
                new XElement("PaymentType", document.PaymentType),
                new XElement("IssueDate", document.IssueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                new XElement("SellDate", document.SellDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                new XElement("DueDate", document.DueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                new XElement("Paid", document.Paid),
                new XElement("CorrectionID", document.CorrectionID)
            )
        );

            if(saveChanges)
            {
                SaveChanges();
            }
        }

        //Read information
        public IEnumerable<Document> Load()
        {
            // Deferred query, parsed again on each enumeration. ContractorName is left unset here,
            // and a missing element or malformed value throws while enumerating.
            return from c in DocumentXML.Root.Elements("Document")
                   select new Document()
                       {
                           ID = int.Parse(c.Element("ID").Value),
                           TypeID = int.Parse(c.Element("TypeID").Value),
                           UserID = int.Parse(c.Element("UserID").Value),
                           ContractorID = int.Parse(c.Element("ContractorID").Value),          
                           ParentID = Int32Converter.Invoke(c.Element("ParentID").Value),
                           Number = c.Element("Number").Value,
                           Amount = Convert.ToDecimal(c.Element("Amount").Value, CultureInfo.InvariantCulture),
                           Person = c.Element("Person").Value,
                           PaymentType = int.Parse(c.Element("PaymentType").Value),
                           IssueDate = DateTime.Parse(c.Element("IssueDate").Value),
                           SellDate = DateTime.Parse(c.Element("SellDate").Value),
                           DueDate = DateTime.Parse(c.Element("DueDate").Value),
                           Paid = bool.Parse(c.Element("Paid").Value),
                           CorrectionID = Int32Converter.Invoke(c.Element("CorrectionID").Value)
                       };
        }

        /// <summary>
        /// Single throws when no document, or more than one, has this ID. The result is the typed
        /// subclass, with ContractorName unset because Load() does not join contractors.
        /// </summary>
        public Document Load(int Id)
        {
            return LoadDocumentType(Load().Single(s => s.ID == Id));
        }

        public ObservableCollection<Document> LoadDocuments()
        {
            var obs = new ObservableCollection<Document>();
            // The join drops documents whose ContractorID matches no contractor, and the sort puts
            // the newest IssueDate first.
            foreach (var d in LoadDocumentViewModel().OrderByDescending(s=>s.IssueDate))
            {
                obs.Add(LoadDocumentType(d));
            }

            return obs;
        }

        /// <summary>
        /// Turns a plain Document into the subclass for its TypeID by copying every field,
        /// ContractorName included, onto a new object.
        /// </summary>
        private Document LoadDocumentType(Document item)
        {
            Document doc;
            if (item.TypeID == (int)DocumentTypes.Invoice)
            {
                doc = new Invoice();
            }
            else if (item.TypeID == (int)DocumentTypes.Correction)
            {
                doc = new Correction();
            }
            else if (item.TypeID == (int)DocumentTypes.Proforma)
            {
                doc = new Proforma();
            }
            else
            {
                // Any TypeID outside the three handled types raises this exception, which also
                // makes Load(int) or LoadDocuments fail as a whole.
                throw new ApplicationException("Nieznany typ dokumentu");
            }

            doc.ID = item.ID;
            doc.TypeID = item.TypeID;
            doc.UserID = item.UserID;
            doc.ContractorID = item.ContractorID;
            doc.ParentID = item.ParentID;
            doc.Number = item.Number;
            doc.Amount = item.Amount;
            doc.Person = item.Person;
            doc.PaymentType = item.PaymentType;
            doc.IssueDate = item.IssueDate;
            doc.SellDate = item.SellDate;
            doc.DueDate = item.DueDate;
            doc.Paid = item.Paid;
            doc.ContractorName = item.ContractorName;
            doc.CorrectionID = item.CorrectionID;

            return doc;
        }

        /// <summary>
        /// Rewrites every stored field except ID from the document. Single throws if the ID is
        /// absent or duplicated.
        /// </summary>
        public void Update(Document document, bool saveChanges = false)
        {
            var rekord = DocumentXML.Root.Elements("Document")
                .Single(c => c.Element("ID").Value == document.ID.ToString());

            rekord.SetElementValue("TypeID", document.TypeID);
            rekord.SetElementValue("UserID", document.UserID);
            rekord.SetElementValue("ContractorID", document.ContractorID);

            // A null ParentID leaves the stored value as it is, so this method cannot clear it.
            // The same holds for CorrectionID below.
            if(document.ParentID != null)
            {
                rekord.SetElementValue("ParentID", document.ParentID);
            }
            
            rekord.SetElementValue("Number", document.Number);
            rekord.SetElementValue("Amount", document.Amount);
            // Null becomes an empty string because SetElementValue with null would delete the
            // Person element that Load reads.
            rekord.SetElementValue("Person", string.IsNullOrEmpty(document.Person) ? string.Empty : document.Person);
            rekord.SetElementValue("PaymentType", document.PaymentType);
            rekord.SetElementValue("IssueDate", document.IssueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            rekord.SetElementValue("SellDate", document.SellDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            rekord.SetElementValue("DueDate", document.DueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            rekord.SetElementValue("Paid", document.Paid);

            if(document.CorrectionID != null)
            {
                rekord.SetElementValue("CorrectionID", document.CorrectionID);
            }
            
            if(saveChanges == true)
            {
                SaveChanges();
            }
        }

        /// <summary>
        /// Sets or creates one child element by name and saves at once. A null value deletes that
        /// element.
        /// </summary>
        public void Update(Document document, string elementName, object value)
        {
            var rekord = DocumentXML.Root.Elements("Document")
                .Single(c => c.Element("ID").Value == document.ID.ToString());

            rekord.SetElementValue(elementName, value);

            SaveChanges();
        }

        public void Remove(Document document, bool saveChanges = false)
        {
            //Removing all items of document (records in DocumentItems.xml)
            var items = FakturaModel.Current.DocumentItems.DocumentItemXML.Root.Elements("DocumentItem").Where(
                    c => c.Element("DocumentID").Value == document.ID.ToString());

            // Item lines are removed first. If the Single lookup below then throws, they are
            // already gone from memory but not saved.
            if(items.Any())
            {
                // Remove on the sequence copies the matches before detaching them, so removing
                // nodes does not disturb the lazy query.
                items.Remove();
            }            

            //Removing document
            DocumentXML.Descendants("Document").Single(c => c.Element("ID").Value == document.ID.ToString()).Remove();

            // Both files are saved, items first. Without saveChanges, the caller has to call
            // SaveChanges on both stores.
            if (saveChanges)
            {
                FakturaModel.Current.DocumentItems.SaveChanges();
                SaveChanges();
            }
        }

        public void SaveChanges()
        {
            documentXML.Save(path);
        }

        /// <summary>
        /// Fills ContractorName through an inner join on the text of the document's ContractorID
        /// and the contractor's ID. Each matched Contractor element must have a FullName child.
        /// </summary>
        IEnumerable<Document> LoadDocumentViewModel()
        {
            return from d in FakturaModel.Current.Documents.DocumentXML.Root.Elements("Document")
                
                   join c in FakturaModel.Current.Contractors.ContractorXml.Root.Elements("Contractor")
                   on d.Element("ContractorID").Value equals c.Element("ID").Value
                   select new Document()
                   {
                       ID = int.Parse(d.Element("ID").Value),
                       TypeID = int.Parse(d.Element("TypeID").Value),
                       UserID = int.Parse(d.Element("UserID").Value),
                       ContractorID = int.Parse(d.Element("ContractorID").Value),          
                       ParentID = Int32Converter.Invoke(d.Element("ParentID").Value),
                       Number = d.Element("Number").Value,
                       Amount = Convert.ToDecimal(d.Element("Amount").Value, CultureInfo.InvariantCulture),
                       Person = d.Element("Person").Value,
                       PaymentType = int.Parse(d.Element("PaymentType").Value),
                       ContractorName = c.Element("FullName").Value,
                       IssueDate = DateTime.Parse(d.Element("IssueDate").Value),
                       SellDate = DateTime.Parse(d.Element("SellDate").Value),
                       DueDate = DateTime.Parse(d.Element("DueDate").Value),
                       Paid = bool.Parse(d.Element("Paid").Value),
                       CorrectionID = Int32Converter.Invoke(d.Element("CorrectionID").Value)
                };
        }
    }
}
