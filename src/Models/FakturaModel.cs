/*
 * Shared entry point that lazily creates and caches one store object per data file plus the
 * company data, and holds gzip-compressed XML serialization helpers. Current creates the model on
 * first access. Each store property creates its store on first read and returns the same one
 * afterwards. The document and item stores reach back through Current and the static CompanyData
 * during their own static setup, so CompanyData is loaded before either of their file paths is
 * built.
 */
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;

namespace FakturaMVVM.Models
{
    public class FakturaModel
    {
        /// <summary>
        /// Set by the first read of Current and never reset by this class.
        /// </summary>
        static FakturaModel fakturaContext;

        CategoriesXML categories;
        ContractorsXML contractors;
        DocumentsXML documents;
        DocumentItemsXML documentItems;
        ProductsXML products;
        Users users;
        static CompanyData companyData;

        public static FakturaModel Current
        {
            get{
                if(fakturaContext == null)
                {
                    fakturaContext = new FakturaModel();
                }

                return fakturaContext;
            }
        }

        public CategoriesXML Categories
        {
            get
            {
                if(categories == null)
                {
                    categories = new CategoriesXML();
                }

                return categories;
            }
        }

        public ContractorsXML Contractors
        {
            get
            {
                if(contractors == null)
                {
                    contractors = new ContractorsXML();
                }

                return contractors;
            }
        }

        public DocumentsXML Documents
        {
            get
            {
                if(documents == null)
                {
                    documents = new DocumentsXML();
                }

                return documents;
            }
        }

        public DocumentItemsXML DocumentItems
        {
            get
            {
                if(documentItems == null)
                {
                    documentItems = new DocumentItemsXML();
                }

                return documentItems;
            }
        }

        public ProductsXML Products
        {
            get
            {
                if(products == null)
                {
                    products = new ProductsXML();
                }

                return products;
            }
        }

        public Users Users
        {
            get
            {
                if(users == null)
                {
                    users = new Users();
                }

                return users;
            }
        }

        public static CompanyData CompanyData
        {
            get
            {
                // Static and independent of Current: loaded with Load(1) on first access and
                // reused afterwards.
                if(companyData == null)
                {
                    companyData = new CompanyData();
                    companyData.Load(1);
                }

                return companyData;
            }
        }

        public class Serialization
        {
            /// <summary>
            /// File.Create replaces any existing file. Disposing the gzip stream also closes the
            /// file stream and flushes the compressed data.
            /// </summary>
            public static void Serialize<T>(string path, T obj)
            {
                XmlSerializer s = new XmlSerializer(typeof(T));

                using (GZipStream gzipStream = new GZipStream(File.Create(path), CompressionMode.Compress))
                {
                    s.Serialize(gzipStream, obj);
                }
            }

            /// <summary>
            /// Expects a file written by Serialize for the same type T, and casts the result to T.
            /// </summary>
            public static T Deserialize<T>(string path, object obj = null)
            {
                XmlSerializer d = new XmlSerializer(typeof(T));

                using (GZipStream gzipStream = new GZipStream(File.OpenRead(path), CompressionMode.Decompress))
                {
                    return (T)d.Deserialize(gzipStream);
                }
            }
        }
    }
}
