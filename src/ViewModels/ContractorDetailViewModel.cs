using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.ComponentModel;

using FakturaMVVM.Core;
using FakturaMVVM.Properties;
using FakturaMVVM.Models;
using FakturaMVVM.Views;

namespace FakturaMVVM.ViewModels
{
    /// <summary>
    /// Contractor detail view model
    /// </summary>
    public class ContractorDetailViewModel : BaseNotifyErrorViewModel
    {
        #region Fields

        /// <summary>
        /// Set by any PropertyChanged raised after the constructor subscribes. Both Save's
        /// CanExecute and Reset depend on it.
        /// </summary>
        private bool propertyChanged = false;
        private ICommand saveCommand;
        private ICommand closeCommand;
        private ICommand saveAndSelectCommand;

        /// <summary>
        /// The contractor being edited. Every property setter writes straight into this object, so
        /// edits take effect before Save.
        /// </summary>
        private Contractor contractor;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the contractor contact person
        /// </summary>
        public string Person
        {
            get
            {
                return this.Contractor.Person;
            }
            set
            {
                // Writes through to the contractor at once; on cancel, only Reset undoes it.
                this.Contractor.Person = value;
                OnPropertyChanged("Person");
            }
        }

        /// <summary>
        /// Gets or sets the contractor's name
        /// </summary>
        public string FullName
        {
            get
            {
                return this.Contractor.FullName;
            }
            set
            {
                // Required field: null or empty records an error that disables SaveCommand. The
                // value is still written to the contractor.
                if (string.IsNullOrEmpty(value))
                {
                    AddError("FullName", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else
                {
                    RemoveError("FullName");
                }

                this.Contractor.FullName = value;
                OnPropertyChanged("FullName");
            }
        }

        /// <summary>
        /// Gets or sets the contractor's nip
        /// </summary>
        public string Nip
        {
            get
            {
                return this.Contractor.Nip;
            }
            set
            {
                this.Contractor.Nip = value;
                OnPropertyChanged("Nip");
            }
        }

        /// <summary>
        /// Gets or sets the contractor's regon
        /// </summary>
        public string Regon
        {
            get
            {
                return this.Contractor.Regon;
            }
            set
            {
                this.Contractor.Regon = value;
                OnPropertyChanged("Regon");
            }
        }

        /// <summary>
        /// Gets or sets the contractor's place
        /// </summary>
        public string City
        {
            get
            {
                return this.Contractor.City;
            }
            set
            {
                // Required like FullName. Street and ZipCode are not checked here, unlike on the
                // company form.
                if (string.IsNullOrEmpty(value))
                {
                    AddError("City", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else
                {
                    RemoveError("City");
                }

                this.Contractor.City = value;
                OnPropertyChanged("City");
            }
        }

        /// <summary>
        /// Gets or sets the contractor's street
        /// </summary>
        public string Street
        {
            get
            {
                return this.Contractor.Street;
            }
            set
            {
                this.Contractor.Street = value;
                OnPropertyChanged("Street");
            }
        }

        /// <summary>
        /// Gets or sets the contractor's country
        /// </summary>
        public string Country
        {
            get
            {
                return this.Contractor.Country;
            }
            set
            {
                this.Contractor.Country = value;
                OnPropertyChanged("Country");
            }
        }

        /// <summary>
        /// Gets or sets the contractor's zip-code
        /// </summary>
        public string ZipCode
        {
            get
            {
                return this.Contractor.ZipCode;
            }
            set
            {
                this.Contractor.ZipCode = value;
                OnPropertyChanged("ZipCode");
            }
        }

        /// <summary>
        /// Gets or sets the contractor's phone
        /// </summary>
        public string Phone
        {
            get
            {
                return this.Contractor.Phone;
            }
            set
            {
                this.Contractor.Phone = value;
                OnPropertyChanged("Phone");
            }
        }

        /// <summary>
        /// Gets or sets the contractor's www address
        /// </summary>
        public string WWW
        {
            get
            {
                return this.Contractor.WWW;
            }
            set
            {
                this.Contractor.WWW = value;
                OnPropertyChanged("WWW");
            }
        }

        /// <summary>
        /// Gets or sets the contractor's email
        /// </summary>
        public string Email
        {
            get
            {
                return this.Contractor.Email;
            }
            set
            {
                this.Contractor.Email = value;
                OnPropertyChanged("Email");
            }
        }

        /// <summary>
        /// Gets or sets the dialog result
        /// </summary>
        public bool DialogResult { get; set; }

        /// <summary>
        /// Gets or sets the contractor
        /// </summary>
        public Contractor Contractor
        {
            get
            {
                return this.contractor;
            }
            // Setting FullName and City through their setters runs validation for the new
            // contractor, so an empty name or city shows an error as soon as the form opens.
            set
            {
                this.contractor = value;
                // A null value throws here, because its properties are read.
                this.FullName = value.FullName;
                this.City = value.City;
            }
        }

        /// <summary>
        /// Gets or sets the command that runs when window is closed.
        /// if form is closed without saving data changes are reseted
        /// </summary>
        public ICommand Close
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(arg =>
                    {
                        // If the window closes without a save, edits already applied to the
                        // contractor are undone.
                        if (!this.DialogResult)
                        {
                            Reset();
                        }

                        // Unsubscribing ends change tracking, so the handler no longer keeps this
                        // view model and its flag alive.
                        this.PropertyChanged -= ContractorDetailViewModel_PropertyChanged;
                    });
                }

                return closeCommand;
            }

            set
            {
                closeCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the save changes command
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    saveCommand = new RelayCommand(arg =>
                    {
                        this.DialogResult = true;

                        (arg as Window).Close();
                    },
                    arg =>
                    {
                        // Save stays disabled until some property has changed and no validation
                        // errors remain.
                        return !this.HasErrors && this.propertyChanged;
                    });
                }

                return saveCommand;
            }
            set
            {
                saveCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the save command that saves changes and selects contractor
        /// </summary>
        public ICommand SaveAndSelectCommand
        {
            get { return saveAndSelectCommand; }
            set 
            { 
                saveAndSelectCommand = value;
                OnPropertyChanged("SaveAndSelectCommand");
            }
        }

        #endregion

        #region Constructor

        public ContractorDetailViewModel()
        {
            // The new blank contractor runs the FullName and City setters, so an empty form starts
            // with both errors. Their change events fire before the handler is attached, so
            // propertyChanged stays false.
            this.Contractor = new Contractor();
            // Subscribed after the initial setup, so only later edits count as changes.
            this.PropertyChanged += ContractorDetailViewModel_PropertyChanged;
        }

        void ContractorDetailViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.propertyChanged = true;
        }

        #endregion

        public ContractorDetailViewModel(Contractor contractor)
            : this()
        {
            // Replacing the blank contractor re-runs validation for the given one. This runs after
            // the subscription, so propertyChanged becomes true from the start.
            this.Contractor = contractor;
        }

        /// <summary>
        /// Reset form to default data
        /// </summary>
        private void Reset() 
        {
            //id is 0 when it is new contractor
            if (this.propertyChanged && this.Contractor.ID != 0)
            {
                // Reloads the saved row by ID and copies each field back onto the same instance
                // the list holds. If no row is returned, db is null.
                var db = FakturaModel.Current.Contractors.Load(this.Contractor.ID).FirstOrDefault();

                this.Contractor.FullName = db.FullName;
                this.Contractor.Nip = db.Nip;
                this.Contractor.Regon = db.Regon;
                this.Contractor.City = db.City;
                this.Contractor.Street = db.Street;
                this.Contractor.Country = db.Country;
                this.Contractor.ZipCode = db.ZipCode;
                this.Contractor.Phone = db.Phone;
                this.Contractor.WWW = db.WWW;
                this.Contractor.Email = db.Email;
                this.Contractor.Person = db.Person;
            }
        }
    }
}
