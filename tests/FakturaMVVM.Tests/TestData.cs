using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using FakturaMVVM.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FakturaMVVM.Tests
{
    /// <summary>
    /// Points the program's data folder (ApplicationData, which Mono takes from XDG_CONFIG_HOME)
    /// at a new folder of this test run before any store is touched.
    /// </summary>
    public static class TestData
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "FakturaMVVM.Tests", Guid.NewGuid().ToString("N"));

        static TestData()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
        }

        /// <summary>
        /// Call first in every test class's constructor. The folder holds what the first start
        /// stores (App.companyDataRun and App.usersRun): company 1 and its first user, an
        /// administrator, whom Trial reads when the settings are first read.
        /// </summary>
        public static void Use()
        {
            if (!FakturaSettings.AppPath.StartsWith(Folder))
            {
                throw new InvalidOperationException("The data folder is not the test run's own: " + FakturaSettings.AppPath);
            }

            CompanyData company = FakturaModel.CompanyData;
            if (company.ID == 0)
            {
                company.Name = company.Nip = company.Regon = company.City = company.Street = company.ZipCode = company.Phone = company.WWW = company.Email = "Test Firm";
                company.CreateNew();
            }

            if (FakturaModel.Current.Users.GetUsers.Count == 0)
            {
                FakturaModel.Current.Users.GetUsers.Add(new User { Name = "admin", FullName = "Test Admin", Password = "", Admin = true, IsDefault = true });
                FakturaModel.Current.Users.SaveChanges();
            }
        }

        /// <summary>
        /// Saves a customer with the given name and city, its other fields empty.
        /// </summary>
        public static Contractor AddCustomer(string name, string city)
        {
            var customer = new Contractor { FullName = name, City = city, Street = "", ZipCode = "", Nip = "", Regon = "", Country = "", Phone = "", WWW = "", Email = "", Person = "" };
            FakturaModel.Current.Contractors.Add(customer, true);
            return customer;
        }

        /// <summary>
        /// Runs a test under another culture with only its own documents in the store. Afterwards
        /// the store and the culture are as they were.
        /// </summary>
        public static void UnderCultureAlone(string culture, Action test)
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            var root = FakturaModel.Current.Documents.DocumentXML.Root;
            var saved = root.Elements("Document").ToList();
            saved.Remove();
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
                test();
            }
            finally
            {
                root.Elements("Document").Remove();
                root.Add(saved);
                Thread.CurrentThread.CurrentCulture = old;
            }
        }
    }
}
