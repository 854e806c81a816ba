/*
 * Drives the activation window: two required text fields, a readout of trial days, a link button
 * and a register command. The register command is enabled only while neither field has a
 * validation error. The constructor assigns empty strings through the setters, so both fields
 * start with errors and the command stays disabled until both are filled. When the serial check
 * succeeds, the command stores the key, sets FakturaSettings.CanRun and IsRegistered, and closes
 * the window passed in. Otherwise it shows an error and leaves the window open.
 */
using FakturaMVVM.Core;
using SnChck;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class RegisterViewModel : BaseNotifyErrorViewModel
    {
        private string payPalEmail;
        private string activationCode;
        private ICommand linkButtonCommand;
        private ICommand registerCommand;
        public string PayPalEmail
        {
            get
            {
                return payPalEmail;
            }
            set
            {
                // The error is keyed by the property name, and HasErrors in RegisterViewCommand's
                // can-execute depends on it.
                if (string.IsNullOrEmpty(value))
                {
                    AddError("PayPalEmail", "This field can not be empty!");
                }
                else
                {
                    RemoveError("PayPalEmail");
                }
                payPalEmail = value;
                OnPropertyChanged("PayPalEmail");
            }
        }
        public string ActivationCode
        {
            get
            {
                return activationCode;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    AddError("ActivationCode", "This field can not be empty");
                }
                else
                {
                    RemoveError("ActivationCode");
                }
                activationCode = value;
                OnPropertyChanged("ActivationCode");
            }
        }

        /// <summary>
        /// Recomputed on every read and never announced through OnPropertyChanged, so a binding
        /// shows the value from its first read.
        /// </summary>
        public string Days
        {
            get
            {
                return Trial.Current.CalculateTrial().ToString();
            }
        }

        public ICommand LinkButtonCommand
        {
            get
            {
                return linkButtonCommand ??
                    (linkButtonCommand = new RelayCommand(param => {
                        // Process.Start with a URL string hands it to the shell, which opens it in
                        // the default browser.
                        Process.Start("http://www.vendor-site.example");
                    }));
            }
        }
        #region RegisterCommand
        public ICommand RegisterViewCommand
        {
            get
            {
                return registerCommand ??
                    (registerCommand = new RelayCommand(param =>
                            {
                                if (SnChck.SerialKeys.VerifySerial(PayPalEmail, ActivationCode))
                                {
                                    // Stores the same e-mail and code pair that just passed
                                    // VerifySerial.
                                    SnChck.Register.AddSrialRegistryKey(PayPalEmail, activationCode);
                                    MessageBox.Show("Your product has been successfully activated!", FakturaMVVM.Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    // The in-memory flags are set only after the registry key has
                                    // been written.
                                    FakturaSettings.CanRun = true;
                                    FakturaSettings.IsRegistered = true;
                                    ((Window)param).Close();
                                }
                                else
                                {
                                    MessageBox.Show("Incorect activation number!", FakturaMVVM.Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                            },
                            (param) =>
                            {
                                if (!HasErrors)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }));
            }
        }
        #endregion

        /// <summary>
        /// The values go through the setters rather than the fields, so empty-field errors are
        /// registered from the start.
        /// </summary>
        public RegisterViewModel()
        {
            PayPalEmail = string.Empty;
            ActivationCode = string.Empty;
        }
    }
}
