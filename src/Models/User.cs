/*
 * Represents an application user that raises PropertyChanged when its name, full name, admin flag,
 * active flag or default flag changes, so bindings on those properties refresh. ID and Password
 * are plain auto-properties and raise no notification.
 */
using FakturaMVVM.ViewModels;
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace FakturaMVVM.Models
{
    public class User : INotifyPropertyChanged
    {
        private string fullName;
        private string name;
        private bool isAdmin;
        private bool isDefault;
        private DateTime? point;


        public int ID { get; set; }

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string FullName
        {
            get
            {
                return fullName;
            }
            set
            {
                fullName = value;
                OnPropertyChanged("FullName");
            }
        }

        public string Password { get; set; }

        public bool Admin {
            get {
                return isAdmin;
            }
            set {
                isAdmin = value;
                OnPropertyChanged("Admin");
            }
        }

        /// <summary>
        /// New users are active unless a stored value sets otherwise.
        /// </summary>
        bool isActive = true;

        public bool IsActive {
            get {
                return isActive;
            }
            set {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public bool IsDefault {
            get {
                return isDefault;
            }
            set {
                isDefault = value;
                OnPropertyChanged("IsDefault");
            }
        }

        /// <summary>
        /// True only when the current user is an admin and this is a different user. It is computed
        /// on each read from FakturaSettings.CurrentUser and raises no change notification.
        /// </summary>
        public bool IsCheckBoxEnabled
        {
            get { return ID != FakturaSettings.CurrentUser.ID && FakturaSettings.CurrentUser.Admin ? true : false; }
        }

        public DateTime Point
        {
            // Filled lazily from Trial.GetTrialStratDate on first read, then cached.
            get
            {
                if (point == null)
                {
                    point = Trial.GetTrialStratDate();
                }
                return point.Value;
            }
            set
            {
                point = value;
            }
        }

        public override string ToString()
        {
            // A null FullName formats to an empty string rather than null.
            return string.Format("{0}", FullName);
        }
    }
}
