/*
 * Keeps the trial period for unregistered copies. The static constructor gathers start dates held
 * in four places (GlobalSettings, DocumentSettings, the first user and the Point application
 * setting, which is seeded with today when zero) and keeps the earliest. CalculateTrial may move
 * that date back to the oldest file in the app data folder, writes it into each place holding a
 * later date, and counts the days left; a count of zero or less turns CanRun off.
 * CheckTrialVersion turns that count into reminders, a registration prompt or a shutdown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using FakturaMVVM.Models;
using FakturaMVVM.Views;

namespace FakturaMVVM
{
    public class Trial
    {
        private static Trial trial;
        /// <summary>
        /// Created on first use, which also runs the static constructor; that needs both settings
        /// files to be readable and at least one user at index 0.
        /// </summary>
        public static Trial Current
        {
            get
            {
                if (trial == null)
                {
                    trial = new Trial();
                }
                return trial;
            }
        }

        /// <summary>
        /// Starts true and in this class is only ever set to false, by CalculateTrial.
        /// </summary>
        private bool canRun = true;

        public bool CanRun
        {
            get { return canRun; }
        }

        /// <summary>
        /// The earliest known trial start, shared by every instance; within this class it only ever
        /// moves earlier.
        /// </summary>
        private static DateTime point;
        private static IList<DateTime> times;

        public DateTime Piont
        {
            get
            {
                return point;
            }
            set
            {
                if (point > value)
                {
                    point = value;
                }
            }
        }

        /// <summary>
        /// OrderBy compares only the day part, and it keeps list order for equal days: with global
        /// settings at day 10 14:00 and the user at day 10 09:00, the global entry wins and its
        /// time stays in point.
        /// </summary>
        static Trial()
        {
            times = new List<DateTime>();
            times.Add(FakturaSettings.GlobalSettings.Point);
            times.Add(FakturaSettings.DocumentSettings.Point);
            times.Add(FakturaModel.Current.Users.GetUsers[0].Point);
            // Zero marks a setting never written; it is seeded with today as a DateTime binary
            // value so it becomes a fourth source.
            if (FakturaMVVM.Properties.Settings.Default.Point == 0)
            {
                FakturaMVVM.Properties.Settings.Default.Point = GetTrialStratDate().ToBinary();
            }

            times.Add(DateTime.FromBinary(FakturaMVVM.Properties.Settings.Default.Point));
            point = times.OrderBy(s => s.Date).First();
        }

        /// <summary>
        /// Writes point into each store that holds a later date, so the earliest start is recorded
        /// in all four places.
        /// </summary>
        private void ActualizePoints()
        {
            if (FakturaSettings.GlobalSettings.Point > point)
            {
                FakturaSettings.GlobalSettings.Point = point;
            }

            if (FakturaSettings.DocumentSettings.Point > point)
            {
                FakturaSettings.DocumentSettings.Point = point;
            }

            if (FakturaModel.Current.Users.GetUsers[0].Point > point)
            {
                FakturaModel.Current.Users.GetUsers[0].Point = point;
            }

            if (DateTime.FromBinary(FakturaMVVM.Properties.Settings.Default.Point) > point)
            {
                FakturaMVVM.Properties.Settings.Default.Point = point.ToBinary();
            }
        }

        /// <summary>
        /// Shows reminders at 15 and 10 days, and then daily from 5 days down to 1. Zero shows
        /// nothing. From -1 to -30 it only asks for registration. Below -30 the app shuts down and
        /// false is returned, unless registration makes FakturaSettings.CanRun true.
        /// </summary>
        public bool CheckTrialVersion()
        {
            // CalculateTrial has already cleared CanRun when the count is zero or less, before any
            // message below is shown.
            int i = CalculateTrial();
            string message = string.Format("Trial version will expired for {0} days.", i);

            if (i == 15)
            {
                TrialMessage(message);
            }
            else if (i == 10)
            {
                TrialMessage(message);
            }
            else if (i <= 5 && i > 0)
            {
                TrialMessage(message);
            }
            else if (i < 0)
            {
                if (i < -30)
                {
                    if (MessageBox.Show("Sorry, you can not longer use DrabeNia. Do you want register?", FakturaMVVM.Properties.Resources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        RegisterView register = new RegisterView { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                        register.ShowDialog();
                        // CanRun can be true here only through IsRegistered, because the trial's
                        // own flag was cleared for this count.
                        if (FakturaSettings.CanRun)
                        {
                            return true;
                        }
                    }

                    Application.Current.Shutdown();
                    return false;
                }
                else
                {
                    MessageBox.Show("Please, register DrabeNia!", FakturaMVVM.Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            return true;
        }

        private void TrialMessage(string message)
        {
            MessageBox.Show(message, FakturaMVVM.Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Days left are 30 minus the whole days since point: a point 12.5 days ago gives span.Days
        /// of -12, subtract 12 and a result of 18. Any exception, such as an empty folder leaving
        /// firstFile null, yields 0, which counts as expired.
        /// </summary>
        public int CalculateTrial()
        {
            int trialDays = 30;
            int result = 0;
            try
            {
                DirectoryInfo directory = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FakturaMVVM.Properties.Settings.Default.AppDataFolder));
                // The oldest file by creation time; the earlier of its creation and last write
                // times is then taken as the candidate start.
                var firstFile = directory.GetFiles().OrderBy(p => p.CreationTime).FirstOrDefault();
                DateTime creationTime = firstFile.CreationTime;
                DateTime modifiedTime = firstFile.LastWriteTime;

                if (creationTime > modifiedTime)
                {
                    creationTime = modifiedTime;
                }
                if (creationTime < point)
                {
                    point = creationTime;
                }

                ActualizePoints();

                // TimeSpan.Days truncates toward zero, so a partial day does not count as elapsed.
                TimeSpan span = point.Subtract(DateTime.Now);
                int subtract = int.Parse((-1 * span.Days).ToString());
                result = trialDays - subtract;
            }
            catch
            {
                result = 0;
            }

            // A point in the future gives more than 30, e.g. 2 days ahead gives subtract -2 and
            // 32, which is turned into -31 so CheckTrialVersion handles it as past the grace
            // period.
            if (result > 30)
            {
                result = -31;
            }
            if (result <= 0)
            {
                canRun = false;
            }
            return result;
        }

        /// <summary>
        /// Today at midnight; used in this class only to seed a Point setting that is still zero.
        /// </summary>
        public static DateTime GetTrialStratDate()
        {
            return DateTime.Today;
        }
    }
}
