using System;
using System.IO;
using System.Linq;
using FakturaMVVM.Models;
using Xunit;

namespace FakturaMVVM.Tests
{
    /// <summary>
    /// The first start, the trial and the users store keep static state (company and user ID
    /// counters, Trial's start point) and expect an empty data folder, so each program start of a
    /// case runs in a new application domain, all of them on a new, empty data folder (a subfolder
    /// of the test run's folder).
    /// </summary>
    public class StartTests
    {
        public StartTests()
        {
            TestData.Use();
        }

        /// <summary>
        /// Runs each start in a new application domain (given data) over one new data folder.
        /// </summary>
        static void Starts(object[] data, params CrossAppDomainDelegate[] starts)
        {
            string home = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(TestData.Folder, Guid.NewGuid().ToString("N")));
            try
            {
                foreach (CrossAppDomainDelegate start in starts)
                {
                    AppDomain domain = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.SetupInformation);
                    try
                    {
                        domain.SetData("data", data);
                        domain.DoCallBack(new Runner { Body = start }.Run);
                        Assert.True(domain.GetData("error") == null, (string)domain.GetData("error"));
                    }
                    finally
                    {
                        AppDomain.Unload(domain);
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            }
        }

        /// <summary>
        /// Hands a failure back as text: xunit's exceptions cannot cross application domains.
        /// </summary>
        [Serializable]
        class Runner
        {
            public CrossAppDomainDelegate Body;

            public void Run()
            {
                try
                {
                    Body();
                }
                catch (Exception e)
                {
                    AppDomain.CurrentDomain.SetData("error", e.ToString());
                }
            }
        }

        /// <summary>
        /// What App.companyDataRun and App.usersRun store once their dialogs are saved.
        /// </summary>
        static void FirstStart()
        {
            Assert.False(File.Exists(Path.Combine(FakturaSettings.AppPath, Properties.Settings.Default.CompanyDataFileName)));
            CompanyData company = FakturaModel.CompanyData;
            company.Name = "Start Firm";
            company.City = "Kraków";
            company.Street = "Rynek 1";
            company.ZipCode = "31-001";
            company.CreateNew();

            User admin = new User { FullName = "Anna Admin", Name = "anna", Password = "secret", Admin = true, IsDefault = true };
            FakturaModel.Current.Users.GetUsers.Add(admin);
            FakturaModel.Current.Users.SaveChanges();
        }

        [Fact]
        public void FirstStartStoresCompanyAndAdministrator()
        {
            Starts(null, FirstStart, () =>
            {
                CompanyData company = FakturaModel.CompanyData;
                Assert.Equal(new[] { "Start Firm", "Kraków", "Rynek 1", "31-001" }, new[] { company.Name, company.City, company.Street, company.ZipCode });
                Assert.Equal(Path.Combine(FakturaSettings.AppPath, "1"), company.CompanyPath);

                Assert.True(File.Exists(Path.Combine(FakturaSettings.AppPath, "users.cfg")));
                User admin = FakturaModel.Current.Users.GetUsers.Single();
                Assert.Equal(new object[] { 1, "Anna Admin", true, true }, new object[] { admin.ID, admin.FullName, admin.Admin, admin.IsDefault });
            });
        }

        /// <summary>
        /// On the start after the first, the stored start dates (settings and first user) and the
        /// files in the data folder are set to known days in the past; the trial counts 30 days
        /// from the earlier of them and ends at 0.
        /// </summary>
        [Theory]
        [InlineData(12, 0, 18, true)]
        [InlineData(0, 29, 1, true)]
        [InlineData(0, 30, 0, false)]
        public void TrialCountsThirtyDaysFromTheEarliestDate(int storedDaysAgo, int fileDaysAgo, int expected, bool canRun)
        {
            Starts(new object[] { storedDaysAgo, fileDaysAgo, expected, canRun }, FirstStart, () =>
            {
                object[] data = (object[])AppDomain.CurrentDomain.GetData("data");
                DateTime stored = DateTime.Now.AddDays(-(int)data[0]);
                DateTime file = DateTime.Now.AddDays(-(int)data[1]);
                FakturaSettings.GlobalSettings.Point = stored;
                FakturaSettings.DocumentSettings.Point = stored;
                FakturaModel.Current.Users.GetUsers[0].Point = stored;
                Properties.Settings.Default.Point = stored.ToBinary();
                foreach (string path in Directory.GetFiles(FakturaSettings.AppPath))
                {
                    File.SetCreationTime(path, file);
                    File.SetLastWriteTime(path, file);
                }

                Assert.Equal((int)data[2], Trial.Current.CalculateTrial());
                Assert.Equal((bool)data[3], Trial.Current.CanRun);
            });
        }

        [Fact]
        public void UsersGetNextIdsAndAreLoadedBackOnTheNextStart()
        {
            Starts(null, FirstStart, () =>
            {
                Users users = FakturaModel.Current.Users;
                users.GetUsers.Add(new User { FullName = "Bob Clerk", Name = "bob", Password = "pw-b" });
                users.GetUsers.Add(new User { FullName = "Cid {Former}", Name = "cid", Password = "pw-c", IsActive = false });
                Assert.Equal(new[] { 1, 2, 3 }, users.GetUsers.Select(u => u.ID));
                users.SaveChanges();
            }, () =>
            {
                Users users = FakturaModel.Current.Users;
                User bob = users.GetUsers.Single(u => u.ID == 2);
                User cid = users.GetUsers.Single(u => u.ID == 3);
                Assert.Equal(new object[] { "Bob Clerk", "bob", "pw-b", true, false }, new object[] { bob.FullName, bob.Name, bob.Password, bob.IsActive, bob.Admin });
                Assert.Equal(new object[] { "cid", "pw-c", false, "Cid {Former}" }, new object[] { cid.Name, cid.Password, cid.IsActive, cid.ToString() });

                users.GetUsers.Add(new User { FullName = "Dee New", Name = "dee", Password = "pw-d" });
                Assert.Equal(4, users.GetUsers.Last().ID);
            });
        }
    }
}
