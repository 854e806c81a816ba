/*
 * Backs a dialog of document print options. Each property reads its value from
 * FakturaSettings.DocumentSettings on first access and keeps it in a nullable backing field, so
 * edits stay local until SaveCommand writes every value back and calls Save. The place of issue is
 * a two-way choice: the OtherPlace and PlaceFromCompany setters each select their own option and
 * clear the other. The constructor selects one of them from the stored PlaceFromCompany, so both
 * fields are loaded from the start.
 */
using FakturaMVVM.Core;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class DocumentSettingsViewModel : BaseViewModel
    {
        public DocumentSettingsViewModel()
        {
            setPlaceOfIssue();
        }

        /// <summary>
        /// Null means the value has not yet been read from the settings. Once the getter or the
        /// setter assigns it, the stored setting is not consulted again.
        /// </summary>
        public bool? displayTaxNumber;
        public bool DisplayTaxNumber
        {
            get
            {
                if (!displayTaxNumber.HasValue)
                {
                    displayTaxNumber = FakturaSettings.DocumentSettings.DisplayTaxNumber;
                }
                return displayTaxNumber.Value;
            }
            set
            {
                displayTaxNumber = value;
                OnPropertyChanged(@"DisplayTaxNumber");
            }
        }

        public bool? displayVAT;
        public bool DisplayVAT
        {
            get
            {
                if (!displayVAT.HasValue)
                {
                    displayVAT = FakturaSettings.DocumentSettings.DisplayVAT;
                }
                return displayVAT.Value;
            }
            set
            {
                displayVAT = value;
                OnPropertyChanged(@"DisplayVAT");
            }
        }

        private bool? m_displayEmail;
        public bool DisplayEmail
        {
            get
            {
                if (!m_displayEmail.HasValue)
                {
                    m_displayEmail = FakturaSettings.DocumentSettings.DisplayEmail;
                }
                return m_displayEmail.Value;
            }
            set
            {
                m_displayEmail = value;
                OnPropertyChanged(@"DisplayEmail");
            }
        }

        private bool? m_displayPhone;
        public bool DisplayPhone
        {
            get
            {
                if (!m_displayPhone.HasValue)
                {
                    m_displayPhone = FakturaSettings.DocumentSettings.DisplayPhone;
                }
                return m_displayPhone.Value;
            }
            set
            {
                m_displayPhone = value;
                OnPropertyChanged(@"DisplayPhone");
            }
        }

        public bool? displaySignatures;
        public bool DisplaySignatures
        {
            get
            {
                if (!displaySignatures.HasValue)
                {
                    displaySignatures = FakturaSettings.DocumentSettings.DisplaySignatures;
                }
                return displaySignatures.Value;
            }
            set
            {
                displaySignatures = value;
                OnPropertyChanged(@"DisplaySignatures");
            }
        }

        private bool? m_displayProductDescription;
        public bool DisplayProductDesription
        {
            get
            {
                if(!m_displayProductDescription.HasValue)
                {
                    m_displayProductDescription = FakturaSettings.DocumentSettings.DisplayProductDesription;
                }
                return m_displayProductDescription.Value;
            }
            set
            {
                m_displayProductDescription = value;
                OnPropertyChanged(@"DisplayProductDesription");
            }
        }
        
        private bool? m_displaySpecialText;
        public bool DisplaySpecialText
        {
            get
            {
                if (!m_displaySpecialText.HasValue)
                {
                    m_displaySpecialText = FakturaSettings.DocumentSettings.DisplaySpecialText;
                }
                return m_displaySpecialText.Value;
            }
            set
            {
                m_displaySpecialText = value;
                OnPropertyChanged(@"DisplaySpecialText");
            }
        }

        public bool? displayCountry;
        public bool DisplayCountry
        {
            get
            {
                if (!displayCountry.HasValue)
                {
                    displayCountry = FakturaSettings.DocumentSettings.DisplayCountry;
                }
                return displayCountry.Value;
            }
            set
            {
                displayCountry = value;
                OnPropertyChanged(@"DisplayCountry");
            }
        }

        public bool? displayWWW;
        public bool DisplayWWW
        {
            get
            {
                if (!displayWWW.HasValue)
                {
                    displayWWW = FakturaSettings.DocumentSettings.DisplayWWW;
                }
                return displayWWW.Value;
            }
            set
            {
                displayWWW = value;
                OnPropertyChanged(@"DisplayWWW");
            }
        }

        private bool? m_displayPlaceOfIssue;
        public bool DisplayPlaceOfIssue
        {
            get
            {
                if (!m_displayPlaceOfIssue.HasValue)
                {
                    m_displayPlaceOfIssue = FakturaSettings.DocumentSettings.DisplayPlaceOfIssue;
                }
                return m_displayPlaceOfIssue.Value;
            }
            set
            {
                m_displayPlaceOfIssue = value;
                OnPropertyChanged(@"DisplayPlaceOfIssue");
            }
        }

        private string otherPlaceName;
        public string OtherPlaceName
        {
            get
            {
                // For strings only null triggers loading, so an empty string is kept as a real
                // value. If the stored name is itself null, every read tries again.
                if (otherPlaceName == null)
                {
                    otherPlaceName = FakturaSettings.DocumentSettings.OtherPlaceName;
                }
                return otherPlaceName;
            }
            set
            {
                otherPlaceName = value;
                OnPropertyChanged(@"OtherPlaceName");
            }
        }

        private bool? otherPlace;
        public bool OtherPlace
        {
            get
            {
                if (!otherPlace.HasValue)
                {
                    // Before either option is set, this is the inverse of the stored
                    // PlaceFromCompany, which keeps the pair exclusive.
                    otherPlace = !FakturaSettings.DocumentSettings.PlaceFromCompany;
                }
                return otherPlace.Value;
            }
            set
            {
                // The setter does not read value: any assignment selects the other place and
                // clears PlaceFromCompany. Both notifications are raised so bindings to either
                // property refresh together.
                otherPlace = true;
                placeFromCompany = false;
                OnPropertyChanged(@"OtherPlace");
                OnPropertyChanged(@"PlaceFromCompany");
            }
        }

        private bool? placeFromCompany;
        public bool PlaceFromCompany
        {
            get
            {
                if (!placeFromCompany.HasValue)
                {
                    placeFromCompany = FakturaSettings.DocumentSettings.PlaceFromCompany;
                }
                return placeFromCompany.Value;
            }
            set
            {
                // This mirrors OtherPlace: any assignment selects the company's place and clears
                // OtherPlace, whatever value is passed.
                placeFromCompany = true;
                otherPlace = false;
                OnPropertyChanged(@"PlaceFromCompany");
                OnPropertyChanged(@"OtherPlace");
            }
        }

        private string specialText;
        public string SpecialText
        {
            get
            {
                // Uses the same null-only loading as OtherPlaceName, so an empty text entered by
                // the user is kept rather than reloaded.
                if (specialText == null)
                {
                    specialText = FakturaSettings.DocumentSettings.SpecialText;
                }
                return specialText;
            }
            set
            {
                specialText = value;
                OnPropertyChanged(@"SpecialText");
            }
        }

        private bool? m_displayUnits;
        public bool DisplayUnits
        {
            get
            {
                if (!m_displayUnits.HasValue)
                {
                    m_displayUnits = FakturaSettings.DocumentSettings.DisplayUnits;
                }
                return m_displayUnits.Value;
            }
            set
            {
                m_displayUnits = value;
                OnPropertyChanged(@"DisplayUnits");
            }
        }

        private ICommand saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    saveCommand = new RelayCommand(param =>
                    {
                        // Reading each property here also loads any value that was never read, so
                        // untouched options are written back with the value they already had.
                        // DisplayVAT is written to both DisplayRegon and DisplayVAT.
                        FakturaSettings.DocumentSettings.DisplayEmail = DisplayEmail;
                        FakturaSettings.DocumentSettings.DisplayPhone = DisplayPhone;
                        FakturaSettings.DocumentSettings.DisplayProductDesription = DisplayProductDesription;
                        FakturaSettings.DocumentSettings.DisplayRegon = DisplayVAT;
                        FakturaSettings.DocumentSettings.DisplaySpecialText = DisplaySpecialText;
                        FakturaSettings.DocumentSettings.DisplayUnits = DisplayUnits;
                        FakturaSettings.DocumentSettings.DisplayWWW = DisplayWWW;
                        FakturaSettings.DocumentSettings.DisplayPlaceOfIssue = DisplayPlaceOfIssue;
                        FakturaSettings.DocumentSettings.OtherPlaceName = OtherPlaceName;
                        FakturaSettings.DocumentSettings.PlaceFromCompany = PlaceFromCompany;
                        FakturaSettings.DocumentSettings.DisplayCountry = DisplayCountry;
                        FakturaSettings.DocumentSettings.SpecialText = SpecialText;
                        FakturaSettings.DocumentSettings.DisplayVAT = DisplayVAT;
                        FakturaSettings.DocumentSettings.DisplayTaxNumber = DisplayTaxNumber;
                        FakturaSettings.DocumentSettings.DisplaySignatures = DisplaySignatures;
                        // Called once, after all assignments, so every option is saved together.
                        FakturaSettings.DocumentSettings.Save();
                    });
                }
                return saveCommand;
            }
        }

        /// <summary>
        /// Assigns through the setters, so both place fields end up set and consistent, and change
        /// notifications are raised before the view binds.
        /// </summary>
        private void setPlaceOfIssue()
        {
            if (FakturaSettings.DocumentSettings.PlaceFromCompany)
            {
                PlaceFromCompany = true;
            }
            else
            {
                OtherPlace = true;
            }
        }       
    }
}
