/*
 * Stores the contractor list in one XML file inside the company's folder and maps its elements to
 * and from Contractor objects. The document, file path and last ID are static and loaded once by
 * the static constructor, so every instance works on the same in-memory XML. Add, Update and
 * Remove change that document and write it to disk only when asked or when SaveChanges is called.
 * Remove first checks the document list for references to the contractor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FakturaMVVM.Properties;

namespace FakturaMVVM.Models
{
    public class ContractorsXML
    {
        /// <summary>
        /// Last ID handed out; Add increments it before use.
        /// </summary>
        private static int lastId = 0;
        private static string path = null;

        private static XDocument contractorXml = null;
        public XDocument ContractorXml
        {
            get { return contractorXml; }
        }

        /// <summary>
        /// Runs on first use of the type, so company data must be loaded by then, because the path
        /// comes from its CompanyPath. A missing file is first created with an empty Contractors
        /// root and then loaded like an existing one.
        /// </summary>
        static ContractorsXML()
        {
            path = Path.Combine(FakturaModel.CompanyData.CompanyPath, Properties.Settings.Default.ContractorsFileName);
            if (!File.Exists(path))
            {
                contractorXml = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("contractors list"),
                    new XElement("Contractors"));

                contractorXml.Save(path);
            }
            contractorXml = XDocument.Load(path);
            // Taken from the last element in document order; because Add only appends, that is the
            // newest ID. An empty list leaves lastId at 0, so the first contractor gets 1.
            string maxValue = contractorXml.Root.Elements("Contractor").Select(s => s.Element("ID").Value).LastOrDefault();
            if (maxValue != null)
            {
                lastId = int.Parse(maxValue);
            }
        }

        /// <summary>
        /// The new ID is written back into the passed contractor. Without save, the element exists
        /// only in memory until SaveChanges.
        /// </summary>
        public void Add(Contractor contractor, bool save = false)
        {
            ContractorXml.Root.Add(new XElement("Contractor",
                    new XElement("ID", contractor.ID = ++lastId),
                    new XElement("FullName", contractor.FullName),
                    new XElement("Nip", contractor.Nip),
                    new XElement("Regon", contractor.Regon),
                    new XElement("City", contractor.City),
                    new XElement("Street", contractor.Street),
                    new XElement("ZipCode", contractor.ZipCode),
                    new XElement("Country", contractor.Country),
                    new XElement("Phone", contractor.Phone),
                    new XElement("WWW", contractor.WWW),
                    new XElement("Email", contractor.Email),
                    new XElement("Person", contractor.Person)

                    ));
            if (save) { SaveChanges(); }

        }

        /// <summary>
        /// Lazy query sorted by FullName, so each enumeration reads the current XML again. Elements
        /// without a Country child give an empty country instead of failing.
        /// </summary>
        public IEnumerable<Contractor> Load()
        {
            return ContractorXml.Root.Elements("Contractor")
                          .Select(kon => new Contractor(int.Parse(kon.Element("ID").Value),
                                                kon.Element("FullName").Value,
                                                kon.Element("Nip").Value,
                                                kon.Element("Regon").Value,
                                                kon.Element("City").Value,
                                                kon.Element("Street").Value,
                                                kon.Element("ZipCode").Value,
                                                kon.Element("Phone").Value,
                                                kon.Descendants("Country").Any() ? kon.Element("Country").Value : string.Empty,
                                                kon.Element("WWW").Value,
                                                kon.Element("Email").Value,
                                                kon.Element("Person").Value)).OrderBy(s=>s.FullName);
        }

        /// <summary>
        /// Yields an empty sequence when no contractor has that ID.
        /// </summary>
        public IEnumerable<Contractor> Load(int Id)
        {
            return this.Load().Where(s => s.ID == Id);
        }

        /// <summary>
        /// When no element matches, nothing is changed, but save still writes the file. Null Nip,
        /// Regon and Person are stored as empty text.
        /// </summary>
        public void Update(Contractor c, bool save = false)
        {
            var elements = this.ContractorXml.Root.Elements("Contractor").Where(e => e.Element("ID").Value == c.ID.ToString());
            if (elements.Any())
            {
                var element = elements.First();
                element.SetElementValue("FullName", c.FullName);
                element.SetElementValue("Nip", c.Nip == null ? string.Empty : c.Nip);
                element.SetElementValue("Regon", c.Regon == null ? string.Empty : c.Regon);
                element.SetElementValue("City", c.City);
                element.SetElementValue("Street", c.Street);
                element.SetElementValue("ZipCode", c.ZipCode);
                element.SetElementValue("Phone", c.Phone);
                // Elements may lack Country, so it is appended when missing.
                if (element.Descendants("Country").Any())
                {
                    element.SetElementValue("Country", c.Country);
                }
                else
                {
                    element.Add(new XElement("Country",c.Country));
                }
                element.SetElementValue("WWW", c.WWW);
                element.SetElementValue("Email", c.Email);
                element.SetElementValue("Person", c.Person == null ? string.Empty : c.Person);
            }
            if (save) { this.SaveChanges(); }
        }

        public bool Remove(Contractor contractor, bool saveChanges = false)
        {
            // A contractor referenced by any document is kept, and false tells the caller that
            // nothing was removed.
            if (FakturaModel.Current.Documents.DocumentXML.Root.Elements("Document").Where(d => d.Element("ContractorID").Value == contractor.ID.ToString()).Any())
            {
                return false;
            }
            // Single throws unless exactly one element has this ID.
            this.ContractorXml.Descendants("Contractor").Single(c => c.Element("ID").Value == contractor.ID.ToString()).Remove();
            if (saveChanges) { this.SaveChanges(); }
            return true;
        }

        /// <summary>
        /// Writes the whole shared document to the path fixed in the static constructor.
        /// </summary>
        public void SaveChanges()
        {
            this.ContractorXml.Save(path);
        }

    }
}
