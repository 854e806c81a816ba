/*
 * Keeps the category list in one XML file in the company folder and maps Category objects to
 * Category elements holding ID, Name and ShortName. The static constructor creates the file when
 * it is absent, loads it into a shared document and seeds the ID counter. Add, Update and Remove
 * edit that in-memory document and write it to disk only when asked to, or through SaveChanges.
 * Remove also clears the category from matching products through the product store.
 */
using FakturaMVVM.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FakturaMVVM.Models
{
    public class CategoriesXML
    {
        /// <summary>
        /// Highest ID handed out so far; Add pre-increments it, so with 7 here the next category
        /// gets 8.
        /// </summary>
        static int lastId;
        static string path;
        static XDocument categoryXML;

        public XDocument CategoryXML
        {
            get { return categoryXML; }
        }

        static CategoriesXML()
        {
            path = System.IO.Path.Combine(FakturaModel.CompanyData.CompanyPath, Properties.Settings.Default.CategoryFileName);
            if (System.IO.File.Exists(path) == false)
            {
                categoryXML = new XDocument
                    (new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("categories list"),
                    new XElement("Categories"));
                                
                categoryXML.Save(path);
            }

            categoryXML = XDocument.Load(path);
            // Seeds the counter from the last Category element in document order, not from the
            // largest ID. With no elements id stays null and lastId keeps 0.
            var id = (from s in FakturaModel.Current.Categories.CategoryXML.Root.Elements("Category") select s.Element("ID").Value).LastOrDefault();

            if (id != null)
                lastId = int.Parse(id);
        }
      
        public void Add(Category category, bool save = false)
        {
            // The assignment inside the element also writes the new ID back into the caller's
            // category.
            this.CategoryXML.Root.Add(new XElement("Category", new object[] {
                new XElement("ID", category.ID = ++lastId),
                new XElement("Name", category.Name),
                new XElement("ShortName", category.ShortName)}));

              if(save)
                  SaveChanges();
        }

        public IEnumerable<Category> Load()
        {
            // Lazy: each enumeration reads the current XML, so later edits show up in it.
            return from cat in this.CategoryXML.Root.Elements("Category")
                   select new Category(int.Parse(cat.Element("ID").Value), cat.Element("Name").Value, cat.Element("ShortName").Value);
        }

        public IEnumerable<Category> Load(int Id)
        {
            return from s in Load() where s.ID == Id select s;
        }

        public void Update(Category category, bool save = false)
        {
            var qr = from c in CategoryXML.Root.Elements("Category")
                     where c.Element("ID").Value == category.ID.ToString()
                     select c;

            // With no matching ID nothing changes, though save still writes the file.
            if (qr.Any())
            {
                XElement cat = qr.First();
                 cat.SetElementValue("Name", category.Name);
                 cat.SetElementValue("ShortName", category.ShortName);
            }

            if (save)
                SaveChanges();
        }

        public void Remove(Category category, bool saveChanges = false)
        {
            // Single throws when no element has this ID, or when more than one does.
            CategoryXML.Descendants("Category").Single(c => c.Element("ID").Value == category.ID.ToString()).Remove();
            // Its products are left without a category, so a later category with its ID does not
            // take them.
            foreach (Product product in FakturaModel.Current.Products.Load().Where(p => p.CategoryID == category.ID).ToList())
            {
                product.CategoryID = null;
                FakturaModel.Current.Products.Update(product, saveChanges);
            }

            if (saveChanges)
                SaveChanges();
        }

        public void SaveChanges()
        {
            CategoryXML.Save(path);
        }
    }
}
