/*
 * Holds the shared static settings and lookup lists. CurrentUser and the registration flags are
 * plain static state that startup sets and the rest of the program reads. AppPath is the per-user
 * application data folder, created on demand, and DocumentSettings and GlobalSettings are each
 * kept as a serialized file under it and the company's folder: a missing file is replaced by a
 * newly written default, otherwise the file is read once and cached. GetCultureInfo derives the
 * culture from GlobalSettings, and fixed lists supply currency cultures, correction types, payment
 * types and payment terms.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Settings;
using FakturaMVVM.Properties;

namespace FakturaMVVM
{
    public class FakturaSettings
    {
        /// <summary>
        /// Cache for the settings files; each property below replaces its cache with a new default
        /// whenever its file is missing at the time of the read.
        /// </summary>
        private static DocumentSettings documentSettings;
        private static GlobalSettings globalSettings;
        private static User currentUser;

        public static User CurrentUser
        {
            get
            {
                return currentUser;
            }
            set
            {
                currentUser = value;
            }
        }

        #region XmlSetting Serializer

        private static string appPath;

        /// <summary>
        /// Computed once per process from the roaming application data folder and the AppDataFolder
        /// setting.
        /// </summary>
        static FakturaSettings()
        {
            appPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FakturaMVVM.Properties.Settings.Default.AppDataFolder);
        }

        /// <summary>
        /// Each read makes sure the folder exists before returning it, so callers can combine file
        /// names with it and write there straight away.
        /// </summary>
        public static string AppPath
        {
            get
            {
                if (!File.Exists(appPath))
                {
                    Directory.CreateDirectory(appPath);
                }

                return FakturaSettings.appPath;
            }
        }
        #endregion

        #region Is DrabeNia Registered

        /// <summary>
        /// Null means not yet checked: the first read of IsRegistered calls
        /// SnChck.Register.checkIfRegistered and caches the answer, and the setter can replace it
        /// at any time.
        /// </summary>
        public static bool? isRegistered;

        public static bool IsRegistered
        {
            get
            {
                if (!isRegistered.HasValue)
                {
                    isRegistered = SnChck.Register.checkIfRegistered();
                }
                return isRegistered.Value;
            }
            set
            {
                isRegistered = value;
            }
        }

        public static bool? canRun;

        /// <summary>
        /// Recomputed on every read, so the setter's value lasts only until the next get: true when
        /// registered, else the answer of Trial.Current.CanRun, which turns false once
        /// CalculateTrial has returned zero or less. The first read of Trial.Current also runs
        /// Trial's static constructor.
        /// </summary>
        public static bool CanRun 
        {
            get
            {
                if (IsRegistered)
                {
                    canRun = true;
                }
                else if (Trial.Current.CanRun)
                {
                    canRun = true;
                }
                else
                {
                    canRun = false;
                }
                return canRun.Value;
            }
            set
            {
                canRun = value;
            }
        }
        #endregion

        #region Local Settings

        /// <summary>
        /// The file is checked on every read, so deleting it makes the next read write and return a
        /// fresh default and drop any cached values. The path joins AppPath,
        /// CompanyData.CompanyPath and the DocumentSettingsName setting.
        /// </summary>
        public static DocumentSettings DocumentSettings
        {
            get
            {
                if (!File.Exists(Path.Combine(AppPath, FakturaModel.CompanyData.CompanyPath, FakturaMVVM.Properties.Settings.Default.DocumentSettingsName)))
                {
                    documentSettings = new DocumentSettings();
                    FakturaModel.Serialization.Serialize(Path.Combine(AppPath, FakturaModel.CompanyData.CompanyPath, FakturaMVVM.Properties.Settings.Default.DocumentSettingsName), documentSettings);
                }
                else if (documentSettings == null)
                {
                    documentSettings = FakturaModel.Serialization.Deserialize<DocumentSettings>(Path.Combine(AppPath, FakturaModel.CompanyData.CompanyPath, FakturaMVVM.Properties.Settings.Default.DocumentSettingsName), string.Empty);
                }

                return documentSettings;
            }
        }

        /// <summary>
        /// Same pattern as DocumentSettings, for the file named by the GlobalSettingsName setting.
        /// </summary>
        public static GlobalSettings GlobalSettings
        {
            get
            {
                if (!File.Exists(Path.Combine(AppPath, FakturaModel.CompanyData.CompanyPath, FakturaMVVM.Properties.Settings.Default.GlobalSettingsName)))
                {
                    globalSettings = new GlobalSettings();
                    FakturaModel.Serialization.Serialize(Path.Combine(AppPath, FakturaModel.CompanyData.CompanyPath, FakturaMVVM.Properties.Settings.Default.GlobalSettingsName), globalSettings);
                }
                else if (globalSettings == null)
                {
                    globalSettings = FakturaModel.Serialization.Deserialize<GlobalSettings>(Path.Combine(AppPath, FakturaModel.CompanyData.CompanyPath, FakturaMVVM.Properties.Settings.Default.GlobalSettingsName), string.Empty);
                }

                return globalSettings;
            }
        }


        #endregion

        #region Global Settings
        #region Language

        /// <summary>
        /// Goes through GlobalSettings on each read, so it also writes the default file when that
        /// is missing; the stored culture name decides the result, e.g. an entry with Culture de-DE
        /// yields the German culture used for euro amounts.
        /// </summary>
        public static CultureInfo GetCultureInfo
        {
            get
            {
                return CultureInfo.GetCultureInfo(FakturaSettings.GlobalSettings.CurrencyCulture.Culture);
            }
        }

        /// <summary>
        /// A new list with new culture objects is built on every read.
        /// </summary>
        public static IList<CultureInfo> Languages
        {
            get
            {
                return new List<CultureInfo> { new CultureInfo("en-GB"), new CultureInfo("pl-PL") };

            }
        }
        #endregion

        #region Currency Types

        static IList<GlobalSettings.CurrencyCultureType> cultureInfoTypes;

        /// <summary>
        /// Built on first read and then cached; each entry pairs a currency code with the culture
        /// name that GetCultureInfo resolves when that entry is the stored choice.
        /// </summary>
        public static IList<GlobalSettings.CurrencyCultureType> CultureInfoTypes
        {
            get
            {
                if (cultureInfoTypes == null)
                {
                    cultureInfoTypes = new List<GlobalSettings.CurrencyCultureType> { 
                    new GlobalSettings.CurrencyCultureType {Currency = "EUR", Culture = "de-DE"},
                    new GlobalSettings.CurrencyCultureType {Currency = "GBP", Culture = "en-GB"},
                    new GlobalSettings.CurrencyCultureType {Currency = "USD", Culture = "en-US"},
                    };
                }
                return FakturaSettings.cultureInfoTypes;
            }
        }
        #endregion

        #region Corrections

        /// <summary>
        /// Built once; IDs run 1 to 5 and the names are fixed text rather than resources.
        /// </summary>
        public static List<CorrectionType> CorrectionTypes
        {
            get
            {
                if (correctionTypes == null)
                {
                    correctionTypes = new List<CorrectionType>{
                        new CorrectionType { ID = 1, Name = "Rabat" },
                        new CorrectionType { ID = 2, Name = "Zwrot towaru" },
                        new CorrectionType { ID = 3, Name = "Zwrot zapłaty" },
                        new CorrectionType { ID = 4, Name = "Podwyższenie ceny" },
                        new CorrectionType { ID = 5, Name = "Błąd rachunkowy" },
                    };
                }

                return correctionTypes;
            }
        }

        static List<CorrectionType> correctionTypes;
        #endregion
        #endregion

        #region Payment States

        /// <summary>
        /// Rebuilt on every read, so the first three names follow the resource culture current at
        /// that moment, while IDs 4 and 5 keep fixed names.
        /// </summary>
        public static IList<PaymentType> PaymentTypes
        {
            get
            {
                paymentTypes = new List<PaymentType>
                {
                    new PaymentType {ID = 1, Name = FakturaMVVM.Properties.InvoiceResources.Cash},
                    new PaymentType {ID = 2, Name = FakturaMVVM.Properties.InvoiceResources.Transfer},
                    new PaymentType {ID = 3, Name = FakturaMVVM.Properties.InvoiceResources.Card},
                    new PaymentType {ID = 4, Name = "Cash on Delivery"},
                    new PaymentType {ID = 5, Name = "Check"}
                };
                return paymentTypes;
            }
        }

        static IList<PaymentType> paymentTypes;
        #endregion

        #region PaymentTerms

        static string[] paymentTerms;

        /// <summary>
        /// Defaults to 7, 14 and 30 as strings; the setter replaces the array, and assigning null
        /// brings the defaults back on the next read.
        /// </summary>
        public static string[] PaymentTerms
        {
            get
            {
                if (paymentTerms == null)
                {
                    paymentTerms = new String[]
                    {
                        "7", "14", "30",
                    };
                }
                return paymentTerms;
            }
            set
            {
                paymentTerms = value;
            }
        }
        #endregion

        #region Main Window title

        /// <summary>
        /// The title comes from the first AssemblyTitleAttribute, so the assembly must carry one;
        /// for title A and a user named B, an unregistered copy shows "A: B (Trial Version)".
        /// </summary>
        public static void MainWindowTitle()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var version = assembly.GetName().Version;

            AssemblyTitleAttribute assemblyTitle = (AssemblyTitleAttribute)Attribute.GetCustomAttributes(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute), false)[0];

            // Requires CurrentUser and MainWindow to be set. The suffix is empty when registered.
            Application.Current.MainWindow.Title = String.Format("{0}: {1}{2}", assemblyTitle.Title, FakturaSettings.CurrentUser.FullName, IsRegistered ? String.Empty : " (Trial Version)");
        }
        #endregion

        #region Saving Data To XML

        private static void Save<T>(string fileName, T settings)
        {
            FakturaModel.Serialization.Serialize(fileName, settings);
        }
        #endregion
    }
}
