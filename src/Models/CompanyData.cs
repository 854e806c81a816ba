/*
 * Keeps the company's own details and bank accounts in step with one XML file in the application
 * folder. Load or CreateNew must run first, because they set the static document and Company
 * element that SaveChanges and the bank-account handler write into. Both methods attach a handler
 * to BankAccounts. After that, adding an account appends an XML element with the next ID, and
 * removing one deletes its element. SaveChanges copies the current properties and account values
 * into that element and writes the whole document back to disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FakturaMVVM.Models
{
    public class CompanyData
    {
        /// <summary>
        /// Last bank account ID handed out, shared by all instances. Load sets it while reading
        /// accounts, and the handler increments it for each added account.
        /// </summary>
        private static int bankID = 0;
        /// <summary>
        /// The loaded or newly created document and its Company element. They are static, so every
        /// instance reads and writes the same pair.
        /// </summary>
        private static XDocument CompanyXml = null;
        private static XElement element = null;
        /// <summary>
        /// Counter for new company IDs. It starts at 0 in each process, so the first CreateNew
        /// gives ID 1.
        /// </summary>
        private static int companyID = 0;

        /// <summary>
        /// Filled and cached by CompanyPath on its first read.
        /// </summary>
        private string path = null;
        private ObservableCollection<BankAccount> bankAccount;

        public int ID { get; set; }

        public string Name { get; set; }
        public string Nip { get; set; }
        public string Regon { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        public string ZipCode { get; set; }
        public string Phone { get; set; }
        public string WWW { get; set; }
        public string Email { get; set; }
        public string CompanyPath
        {
            // Combines the application folder with the ID; for example, ID 2 gives a subfolder
            // named 2. The path is cached, so a later ID change does not move it. The directory is
            // created on any read that finds it missing.
            get
            {
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(FakturaSettings.AppPath, ID.ToString());
                }

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }
        public ObservableCollection<BankAccount> BankAccounts
        {
            // Created on first access, so the property never returns null.
            get
            {
                if (bankAccount == null)
                {
                    bankAccount = new ObservableCollection<BankAccount>();
                }
                return bankAccount;

            }
        }
        

        /// <summary>
        /// Needs element and CompanyXml from Load or CreateNew. Accounts are matched to existing
        /// elements by ID. Added accounts already got their element from the collection handler, so
        /// only their values are updated here.
        /// </summary>
        public void SaveChanges()
        {          
                element.SetElementValue("Name", Name);
                element.SetElementValue("Nip", Nip);
                element.SetElementValue("Regon", Regon);
                element.SetElementValue("City", City);
                element.SetElementValue("Street", Street);
                element.SetElementValue("ZipCode", ZipCode);
                element.SetElementValue("Phone", Phone);
                element.SetElementValue("WWW", WWW);
                element.SetElementValue("Email", Email);

                foreach (BankAccount account in this.BankAccounts)
                {
                    var elements = element.Elements("BankAccount").Where(c => c.Element("ID").Value == account.ID.ToString());
                    XElement e = elements.FirstOrDefault();
                    if (e.HasElements)
                    {
                        e.Element("Name").Value = account.Name;
                        e.Element("BankName").Value = account.BankName;
                        e.Element("SortCode").Value = account.SortCode;
                        e.Element("AccountNumber").Value = account.AccountNumber;
                        e.Element("IsDefault").Value = account.IsDefault.ToString();
                    }
                }

                // The whole document is written, because it is shared by every instance.
                CompanyXml.Save(Path.Combine(FakturaSettings.AppPath, Properties.Settings.Default.CompanyDataFileName));
           
        }

        /// <summary>
        /// Returns false, leaving all properties untouched, when the file is missing or no Company
        /// element has the requested ID.
        /// </summary>
        public bool Load(int companyID = 0)
        {
            if (File.Exists(Path.Combine(FakturaSettings.AppPath, Properties.Settings.Default.CompanyDataFileName)))
            {
                CompanyXml = XDocument.Load(Path.Combine(FakturaSettings.AppPath, Properties.Settings.Default.CompanyDataFileName));
                var xmlElements = CompanyXml.Root.Elements("Company").Where(c => c.Element("ID").Value == companyID.ToString());

                if (xmlElements.Any())
                {
                    element = xmlElements.First();
                    // companyID here is the parameter, which hides the static counter that CreateNew
                    // bumps; the counter is left as it is.
                    ID = companyID = int.Parse(element.Element("ID").Value);
                    Name = element.Element("Name").Value;
                    Nip = element.Element("Nip").Value;
                    Regon = element.Element("Regon").Value;
                    City = element.Element("City").Value;
                    Street = element.Element("Street").Value;
                    ZipCode = element.Element("ZipCode").Value;
                    Phone = element.Element("Phone").Value;
                    WWW = element.Element("WWW").Value;
                    Email = element.Element("Email").Value;

                    // This query is deferred, and each enumeration sets bankID to the ID being
                    // read. After the loop, bankID holds the last account's ID in file order; for
                    // example, IDs 1, 2, 3 leave 3, and the next added account gets 4.
                    var accountElements = element.Elements("BankAccount").Select(com => new BankAccount
                    {
                        ID = bankID = int.Parse(com.Element("ID").Value),
                        Name = com.Element("Name").Value,
                        BankName = com.Element("BankName").Value,
                        SortCode = com.Element("SortCode").Value,
                        AccountNumber = com.Element("AccountNumber").Value,
                        IsDefault = bool.Parse(com.Element("IsDefault").Value)
                    });

                    if (accountElements.Any())
                    {
                        foreach (var account in accountElements)
                        {
                            BankAccounts.Add(account);
                        }
                    }
                    // Subscribed only after the loaded accounts are in the collection, so they are
                    // not appended to the XML a second time.
                    BankAccounts.CollectionChanged += BankAccounts_CollectionChanged;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only Add and Remove change the XML; other actions such as Reset or Replace leave it as
        /// it is.
        /// </summary>
        private static void BankAccounts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var account in e.NewItems)
                {
                    // The new ID is written both into the element and back onto the account
                    // object.
                    element.Add(new XElement("BankAccount",
                        new XElement("ID", ((BankAccount)account).ID = ++bankID),
                        new XElement("Name", ((BankAccount)account).Name),
                        new XElement("BankName", ((BankAccount)account).BankName),
                        new XElement("SortCode", ((BankAccount)account).SortCode),
                        new XElement("AccountNumber", ((BankAccount)account).AccountNumber),
                        new XElement("IsDefault", ((BankAccount)account).IsDefault)));
                }
            }
            else
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    // Only the first removed item is handled.
                    var account = e.OldItems[0] as BankAccount;
                    element.Descendants("BankAccount").Where(x => x.Element("ID").Value == account.ID.ToString()).Remove();
                }
        }

        /// <summary>
        /// Does nothing when the data file already exists. Otherwise it builds a fresh document
        /// holding one Company element from the current properties, saves it, and starts tracking
        /// BankAccounts.
        /// </summary>
        public void CreateNew()
        {
            if (!File.Exists(Path.Combine(FakturaSettings.AppPath, Properties.Settings.Default.CompanyDataFileName)))
            {
                CompanyXml = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("Dane firmy"),
                    new XElement("CompanyData"));

                // ID is taken from the static counter, assigned to this instance and written into
                // the element in the same expression.
                element = new XElement("Company",
                    new XElement("ID", ID = ++companyID),
                    new XElement("Name", Name),
                    new XElement("Nip", Nip),
                    new XElement("Regon", Regon),
                    new XElement("City", City),
                    new XElement("Street", Street),
                    new XElement("ZipCode", ZipCode),
                    new XElement("Phone", Phone),
                    new XElement("WWW", WWW),
                    new XElement("Email", Email)
                    );

                CompanyXml.Root.Add(element);

                CompanyXml.Save(Path.Combine(FakturaSettings.AppPath, Properties.Settings.Default.CompanyDataFileName));

                this.BankAccounts.CollectionChanged += BankAccounts_CollectionChanged;
            }
        }
    }
}
