/*
 * Lets the user edit the company's own details in a dialog window. The constructor copies the
 * values from FakturaModel.CompanyData into the properties, unless the view model is running in
 * design mode. The Name, City, Street and ZipCode setters record an error when the value is null
 * or empty. SaveCommand is enabled only while HasErrors is false. When run, it writes every value
 * back to CompanyData, then sets the window's DialogResult to true and closes it.
 */
using System.Windows;
using System.Windows.Input;
using FakturaMVVM.Core;
using FakturaMVVM.Properties;
using FakturaMVVM.Models;

namespace FakturaMVVM.ViewModels
{
    /// <summary>
    /// Company data view model
    /// </summary>
    public class CompanyDataViewModel : BaseNotifyErrorViewModel
	{
        #region Fields

        /// <summary>
        /// Backing fields for the properties that raise change notification. Regon has no field
        /// because it is an auto-property.
        /// </summary>
        private string m_name;
        private string m_nip;
        private string m_city;     
        private string m_street;
        private string m_zipCode;
        private string m_phone;
        private string m_email;
        private string m_www;

        /// <summary>
        /// Created on first read of SaveCommand and reused after that, unless something assigns the
        /// setter.
        /// </summary>
        private ICommand c_saveCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the company's name
        /// </summary>
		public string Name
		{
			get { return m_name; }
			set 
            {
                // Null and empty are both treated as missing. A value made only of spaces passes
                // this check.
                if (string.IsNullOrEmpty(value))
                {
                    AddError("Name", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else 
                {
                    RemoveError("Name");
                }
                // The value is stored even when it is invalid. The error marks the field instead
                // of rejecting the input, so the view keeps showing what the user typed.
                m_name = value;
                OnPropertyChanged("Name"); 
            }
		}

        /// <summary>
        /// Gets or sets the company's nip
        /// </summary>
		public string Nip
		{
			get { return m_nip; }
			set 
            {
                // Nip has no validation, so it can never block saving.
                m_nip = value;
                OnPropertyChanged("Nip"); 
            }
		}

        /// <summary>
        /// Gets or sets the company's regon
        /// </summary>
        public string Regon { get; set; }

        /// <summary>
        /// Gets or sets the place
        /// </summary>
		public string City
		{
			get { return m_city; }
			set 
            {
                // Same rule as Name: City must be non-empty before saving is enabled.
                if (string.IsNullOrEmpty(value))
                {
                    AddError("City", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else
                {
                    RemoveError("City");
                }
                m_city = value;
                OnPropertyChanged("City");
            }
		}

        /// <summary>
        /// Gets or sets the street
        /// </summary>
		public string Street
		{
			get { return m_street; }
			set 
            {
                // Same non-empty rule as Name and City.
                if (string.IsNullOrEmpty(value))
                {
                    AddError("Street", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else 
                {
                    RemoveError("Street");
                }
                m_street = value;
                OnPropertyChanged("Street"); 
            }
		}

        /// <summary>
        /// Gets or sets the zip-code
        /// </summary>
		public string ZipCode
		{
			get { return m_zipCode; }
			set 
            {
                // Same non-empty rule. Only emptiness is checked here, not the format.
                if (string.IsNullOrEmpty(value))
                {
                    AddError("ZipCode", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else 
                {
                    RemoveError("ZipCode");
                }
                m_zipCode = value;
                OnPropertyChanged("ZipCode"); 
            }
		}

        /// <summary>
        /// Gets or sets the company's phone
        /// </summary>
		public string Phone
		{
			get { return m_phone; }
			set 
            { 
                m_phone = value;
                OnPropertyChanged("Phone");
            }
		}

        /// <summary>
        /// Gets or sets the company's www address
        /// </summary>
		public string WWW
		{
			get { return m_www; }
			set 
            {
                m_www = value;
                OnPropertyChanged("WWW"); 
            }
		}

        /// <summary>
        /// Gets or sets the company's email
        /// </summary>
		public string Email
		{
			get { return m_email; }
			set
            {
                m_email = value;
                OnPropertyChanged("Email"); 
            }
		}

        public ICommand SaveCommand
        {
            get 
            {
                // The execute and can-execute delegates are built once and capture this instance.
                if (c_saveCommand == null) 
                {
                    // The command parameter must be the dialog Window. It is used for both
                    // DialogResult and Close.
                    c_saveCommand = new RelayCommand(arg => 
                      {
                          // Name, City, ZipCode and Street are copied as they are. Nip has no
                          // empty check, so an empty one is stored as an empty string.
                          FakturaModel.CompanyData.Name = this.Name;
                          FakturaModel.CompanyData.Nip = this.Nip == null ? string.Empty : this.Nip;
                          FakturaModel.CompanyData.City = this.City;
                          FakturaModel.CompanyData.ZipCode = this.ZipCode;
                          FakturaModel.CompanyData.Street = this.Street;
                          // Regon, Phone, Email and WWW are optional. A null value is stored as an
                          // empty string, so the model never receives null for these fields.
                          FakturaModel.CompanyData.Regon = this.Regon == null ? string.Empty : this.Regon;
                          FakturaModel.CompanyData.Phone = this.Phone == null ? string.Empty : this.Phone;
                          FakturaModel.CompanyData.Email = this.Email == null ? string.Empty : this.Email;
                          FakturaModel.CompanyData.WWW = this.WWW == null ? string.Empty : this.WWW;

                          (arg as Window).DialogResult = true;
                          (arg as Window).Close();
                      },
                      arg => !this.HasErrors);
                }

                return c_saveCommand;
            }

            // Replacing the command also replaces the HasErrors check that comes with it.
            set
            {
                c_saveCommand = value;
            }
        }

        #endregion

        #region Constructor

        public CompanyDataViewModel() 
        {      
            // In design mode nothing is loaded, so every field stays null and no validation errors
            // are recorded.
            if (!IsInDesignMode) 
            {
                // Assigning through the setters rather than the fields runs validation straight
                // away. If the stored company has an empty Name, the error exists when the dialog
                // opens and Save starts disabled.
                this.Name = FakturaModel.CompanyData.Name;
                this.Nip = FakturaModel.CompanyData.Nip;
                this.City = FakturaModel.CompanyData.City;
                this.ZipCode = FakturaModel.CompanyData.ZipCode;
                this.Phone = FakturaModel.CompanyData.Phone;
                // Regon is a plain auto-property, so this assignment raises no property-changed
                // notification.
                this.Regon = FakturaModel.CompanyData.Regon;
                this.Street = FakturaModel.CompanyData.Street;
                this.Email = FakturaModel.CompanyData.Email;
                this.WWW = FakturaModel.CompanyData.WWW;            
            }
        }

        #endregion
    }
}
