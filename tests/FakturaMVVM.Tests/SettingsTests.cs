/*
 * Checks that the settings dialogs' view models write what they show to disk and that a fresh read
 * gets it back. This covers bank accounts in the company data; language, currency, payment and tax
 * rates in global.cfg; document settings; and the backup archive with its restore. Tests read back
 * through a new CompanyData or through FakturaModel.Serialization, not through the objects they
 * changed, so a value kept only in memory fails. Each test puts the old values back and saves them
 * again in finally, so later tests start from the stored state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows;
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Settings;
using FakturaMVVM.Utils;
using FakturaMVVM.ViewModels;
using Xunit;
using AppSettings = FakturaMVVM.Properties.Settings;

namespace FakturaMVVM.Tests
{
    public class SettingsTests
    {
        public SettingsTests()
        {
            TestData.Use();
        }

        /// <summary>
        /// The settings files lie in the current company's folder under the application path.
        /// </summary>
        static string SettingsFile(string name) => Path.Combine(FakturaSettings.AppPath, FakturaModel.CompanyData.CompanyPath, name);

        static BankAccount ReadAccount(int id)
        {
            // A new CompanyData loaded from disk, so only saved changes show; Load(1) must
            // succeed.
            var company = new CompanyData();
            Assert.True(company.Load(1));
            // Returns null once the account is gone, which the removal check relies on.
            return company.BankAccounts.SingleOrDefault(a => a.ID == id);
        }

        [Fact]
        public void BankAccountAddedEditedAndRemovedIsReadBackFromCompanyXml()
        {
            var vm = new BankAccountsListViewModel();
            // As NewAccountCommand adds and MainViewModel saves.
            var account = new BankAccount { Name = "S9 Main", BankName = "S9 Bank", SortCode = "10-20-30", AccountNumber = "S9-001", IsDefault = true };
            vm.BankAccounts.Add(account);
            // The new account reaches the file only through this SaveChanges on the shared company
            // data.
            FakturaModel.CompanyData.SaveChanges();
            BankAccount read = ReadAccount(account.ID);
            Assert.Equal(new object[] { "S9 Main", "S9 Bank", "10-20-30", "S9-001", true }, new object[] { read.Name, read.BankName, read.SortCode, read.AccountNumber, read.IsDefault });

            // As EditAccountCommand copies the dialog's values back.
            vm.CurrentBankAccount = account;
            account.Name = "S9 Edited";
            account.IsDefault = false;
            FakturaModel.CompanyData.SaveChanges();
            read = ReadAccount(account.ID);
            Assert.Equal("S9 Edited", read.Name);
            Assert.False(read.IsDefault);

            // Deletion goes through the command, which sets ModelChanged. Like the other steps, it
            // needs a save before the fresh read shows the account gone.
            vm.DeleteAccountCommand.Execute(account);
            FakturaModel.CompanyData.SaveChanges();
            Assert.True(vm.ModelChanged);
            Assert.Null(ReadAccount(account.ID));
        }

        [Fact]
        public void SettingsSavedAreReadBackFromGlobalCfgAndSetTheLanguage()
        {
            GlobalSettings settings = FakturaSettings.GlobalSettings;
            // A snapshot of every value the dialog changes, restored and saved again in finally.
            var before = new { settings.PaymentTerm, settings.PaymentType, settings.TaxRate, settings.CurrencyCulture, settings.CurrentCultureName };
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                var vm = new SettingsViewModel
                {
                    SelectedLanguage = FakturaSettings.Languages.Single(c => c.Name == "pl-PL"),
                    CurrencyCulture = FakturaSettings.CultureInfoTypes.Single(c => c.Currency == "EUR"),
                    PaymentType = FakturaSettings.PaymentTypes.Single(t => t.ID == 2),
                    PaymentTerm = "30",
                    TaxRate = "5"
                };
                // SaveCommand takes a window as its parameter. It saves the settings and switches
                // the thread's UI culture at once.
                vm.SaveCommand.Execute(new Window());
                Assert.Equal("pl-PL", Thread.CurrentThread.CurrentUICulture.Name);

                // Reading global.cfg, as the first read at start does, applies the stored language.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                // Deserializing alone sets the UI culture again, because it was reset to invariant
                // just before.
                var read = FakturaModel.Serialization.Deserialize<GlobalSettings>(SettingsFile(AppSettings.Default.GlobalSettingsName));
                Assert.Equal("pl-PL", Thread.CurrentThread.CurrentUICulture.Name);
                // PaymentType is compared by ID and CurrencyCulture by Currency, because the read
                // returns new objects.
                Assert.Equal(new object[] { "pl-PL", "EUR", 2, "30", "5" }, new object[] { read.CurrentCultureName, read.CurrencyCulture.Currency, read.PaymentType.ID, read.PaymentTerm, read.TaxRate });
                // The Polish texts ship as a satellite assembly.
                Assert.Equal("Zapisz", Properties.Resources.Save);
                // Payment type names follow the UI culture: ID 2 gives "Przelew" under pl-PL.
                Assert.Equal("Przelew", FakturaSettings.PaymentTypes.Single(t => t.ID == 2).Name);
            }
            finally
            {
                settings.PaymentTerm = before.PaymentTerm;
                settings.PaymentType = before.PaymentType;
                settings.TaxRate = before.TaxRate;
                settings.CurrencyCulture = before.CurrencyCulture;
                settings.CurrentCultureName = before.CurrentCultureName;
                settings.Save();
                // The UI culture belongs to the thread, and Save restores only the file, so the
                // culture is put back separately.
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void DocumentSettingsSavedAreReadBack()
        {
            string file = SettingsFile(AppSettings.Default.DocumentSettingsName);
            DocumentSettings stored = FakturaSettings.DocumentSettings;
            var before = FakturaModel.Serialization.Deserialize<DocumentSettings>(file);
            // Every view model property whose name starts with Display must have a bool property
            // of the same name on DocumentSettings, or flag throws.
            var flags = typeof(DocumentSettingsViewModel).GetProperties().Where(p => p.Name.StartsWith("Display")).ToList();
            Func<string, DocumentSettings, bool> flag = (name, s) => (bool)typeof(DocumentSettings).GetProperty(name).GetValue(s);
            try
            {
                var vm = new DocumentSettingsViewModel { SpecialText = "S9 special text", OtherPlaceName = "S9 Town" };
                // Each flag is set to the opposite of what the file holds, so the read-back passes
                // only if every flag was saved; the place choice below is flipped the same way.
                flags.ForEach(p => p.SetValue(vm, !flag(p.Name, before)));
                // Switching on the other of the two place choices flips PlaceFromCompany.
                if (before.PlaceFromCompany) vm.OtherPlace = true; else vm.PlaceFromCompany = true;
                vm.SaveCommand.Execute(null);

                var read = FakturaModel.Serialization.Deserialize<DocumentSettings>(file);
                Assert.All(flags, p => Assert.Equal(!flag(p.Name, before), flag(p.Name, read)));
                Assert.Equal(!before.PlaceFromCompany, read.PlaceFromCompany);
                Assert.Equal("S9 special text", read.SpecialText);
                Assert.Equal("S9 Town", read.OtherPlaceName);

                // Cleared texts are saved empty, not reloaded from the stored ones.
                new DocumentSettingsViewModel { SpecialText = "", OtherPlaceName = "" }.SaveCommand.Execute(null);
                read = FakturaModel.Serialization.Deserialize<DocumentSettings>(file);
                Assert.Equal(new[] { "", "" }, new[] { read.SpecialText, read.OtherPlaceName });
            }
            finally
            {
                // Copies every writable property of the file's old contents onto the shared
                // object, then saves, so both memory and disk return to their earlier state.
                foreach (var p in typeof(DocumentSettings).GetProperties().Where(p => p.CanWrite))
                {
                    p.SetValue(stored, p.GetValue(before));
                }
                stored.Save();
            }
        }

        [Fact]
        public void CompanyDataSavedWithoutNipIsReadBackAtTheNextStart()
        {
            string nip = FakturaModel.CompanyData.Nip;
            try
            {
                // The form saved with the NIP box never filled, then company data saved again.
                var vm = new CompanyDataViewModel { Nip = null };
                // SaveCommand takes a window; the SaveChanges that follows writes the company data
                // to disk.
                vm.SaveCommand.Execute(new Window());
                FakturaModel.CompanyData.SaveChanges();
                var company = new CompanyData();
                Assert.True(company.Load(1));
                // A null NIP comes back as an empty string, so code that reads Nip after a restart
                // gets "" and not null.
                Assert.Equal("", company.Nip);
            }
            finally
            {
                FakturaModel.CompanyData.Nip = nip;
                FakturaModel.CompanyData.SaveChanges();
            }
        }

        [Fact]
        public void BackupHoldsTheDataFolderFilesAndRestoreBringsThemBack()
        {
            string backupPath = AppSettings.Default.UserBackupPath;
            try
            {
                AppSettings.Default.UserBackupPath = Path.Combine(TestData.Folder, "backup9");
                // The path BackupViewModel.CreateBackup and App.OnExit give.
                string archive = Path.Combine(AppSettings.Default.UserBackupPath, DateTime.Today.ToShortDateString().Replace('/', '-'), AppSettings.Default.BackupFileName);
                // Create reports success through its result.
                Assert.True(Backup.Create(archive));

                // Relative paths with forward slashes, to match the archive's entry names.
                var files = Directory.GetFiles(FakturaSettings.AppPath, "*", SearchOption.AllDirectories)
                    .Select(f => f.Substring(FakturaSettings.AppPath.Length + 1).Replace('\\', '/'));
                using (ZipArchive zip = ZipFile.OpenRead(archive))
                {
                    // Directory entries have an empty Name and are left out, so only files are
                    // compared.
                    var entries = zip.Entries.Where(e => e.Name != "").Select(e => e.FullName.Replace('\\', '/'));
                    Assert.Equal(files.OrderBy(f => f), entries.OrderBy(e => e));
                }
                Assert.Contains(AppSettings.Default.CompanyDataFileName, files);

                // Written after the backup, so the archive does not hold it. The restore must
                // remove it, which shows the folder is replaced, not merged.
                string later = Path.Combine(FakturaSettings.AppPath, "later.txt");
                File.WriteAllText(later, "");
                // Set so the test can see the restore clear it.
                App.makeBackup = true;
                // The restore question answered Yes.
                AppDomain.CurrentDomain.SetData("MessageBoxAnswer", MessageBoxResult.Yes);
                Backup.Restore(archive);
                Assert.False(File.Exists(later));
                Assert.True(File.Exists(Path.Combine(FakturaSettings.AppPath, AppSettings.Default.CompanyDataFileName)));
                Assert.False(App.makeBackup);
            }
            finally
            {
                // Clears the answer so no later dialog receives it.
                AppDomain.CurrentDomain.SetData("MessageBoxAnswer", null);
                AppSettings.Default.UserBackupPath = backupPath;
            }
        }

        [Theory]
        [InlineData("en-GB", null, "GBP")]
        [InlineData("pl-PL", "EUR", "EUR")]
        [InlineData("en-GB", "USD", "USD")]
        public void CurrencyIsTheLanguagesUnlessOneIsChosen(string language, string chosen, string expected)
        {
            // Kept because this test sets CurrentCultureName, and the earlier test shows that
            // reading a language can switch the thread's UI culture.
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Only the language is set; with no currency chosen, en-GB gives GBP.
                var settings = new GlobalSettings { CurrentCultureName = language };
                if (chosen != null)
                {
                    // A new object, as global.cfg gives back: the shared list's own entry is returned.
                    settings.CurrencyCulture = new GlobalSettings.CurrencyCultureType { Currency = chosen };
                }
                // The very same instance, not just an equal Currency, is expected back from the
                // shared list.
                Assert.Same(FakturaSettings.CultureInfoTypes.Single(t => t.Currency == expected), settings.CurrencyCulture);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void TaxRateEditsStayWithin0To100AndAreSavedInNumericOrder()
        {
            GlobalSettings settings = FakturaSettings.GlobalSettings;
            string[] before = settings.TaxRates;
            try
            {
                var vm = new TaxRatesViewModel();
                // 150 and -1 are out of range and rejected, so the rate stays 17, as the expected
                // list shows.
                var added = new TaxRatesViewModel.TaxRate { Rate = 17 };
                vm.TaxRates.Add(added);
                added.Rate = 150;
                added.Rate = -1;
                // Removes the first existing rate, which is before[0].
                vm.TaxRates.RemoveAt(0);
                // Closing the window saves the list to the in-memory settings and to global.cfg.
                vm.WindowClosedCommand.Execute(null);

                // Sorting as integers puts 5 before 17 before 23, where text order would give
                // "17", "23", "5". int.Parse needs every stored rate to be whole-number text.
                var expected = before.Skip(1).Select(int.Parse).Concat(new[] { 17 }).OrderBy(r => r).Select(r => r.ToString());
                var read = FakturaModel.Serialization.Deserialize<GlobalSettings>(SettingsFile(AppSettings.Default.GlobalSettingsName));
                Assert.Equal(expected, read.TaxRates);
                // Both the file and the shared in-memory settings must hold the new list.
                Assert.Equal(expected, settings.TaxRates);
            }
            finally
            {
                settings.TaxRates = before;
                settings.Save();
            }
        }

        [Theory]
        [InlineData(typeof(BankAccountsListViewModel), "CurrentBankAccount")]
        [InlineData(typeof(SettingsViewModel), "SelectedLanguage")]
        public void BoundSelectionTellsTheViewUnderItsOwnName(Type viewModel, string property)
        {
            // The list's SelectedItem follows CurrentBankAccount only when it is told: New sets it.
            var vm = (BaseViewModel)Activator.CreateInstance(viewModel);
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            var p = viewModel.GetProperty(property);
            // Setting the property to the value it already holds must still raise exactly one
            // notification, under its own name.
            p.SetValue(vm, p.GetValue(vm));
            Assert.Equal(new[] { property }, raised);
        }
    }
}
