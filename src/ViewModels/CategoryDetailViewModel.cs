/*
 * Backs the category dialog by wrapping a Category and editing it in place. Name and ShortName
 * pass straight through to it, and an empty Name is flagged. SaveCommand sets DialogResult and
 * closes the window it is given. For a stored category, ClosedCommand reloads the saved Name and
 * ShortName when DialogResult is still false, undoing in-place edits. A new category with ID 0 is
 * never reloaded.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;

namespace FakturaMVVM.ViewModels
{
    public class CategoryDetailViewModel : BaseNotifyErrorViewModel
    {
        #region Private members
        private Category m_Category;
        private ICommand m_ClosedCommand;
        private ICommand m_Save;
        #endregion

        /// <summary>
        /// Name and ShortName read through this object, so replacing it raises only the Category
        /// notification, not theirs.
        /// </summary>
        public Category Category
        {
            get
            {
                return m_Category;
            }
            set
            {
                m_Category = value;
                OnPropertyChanged("Category");
            }
        }

        /// <summary>
        /// False until Save runs; ClosedCommand and the list view-model both read it.
        /// </summary>
        public bool DialogResult { get; set; }

        public string Name
        {
            get { return Category.Name; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    AddError("Name", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else
                {
                    RemoveError("Name");
                }
               
                // The value is stored even when empty; the error only marks the field, and Save's
                // own check blocks saving.
                Category.Name = value;
                OnPropertyChanged("Name");
            }
        }


        public string ShortName
        {
            get { return Category.ShortName; }
            set
            {
                Category.ShortName = value;
                OnPropertyChanged("ShortName");
            }
        }

        #region Closed Window Command
        /// <summary>
        /// Restore the category values from the database if changes were canceled
        /// </summary>
        public ICommand ClosedCommand
        {
            get
            {
                if (m_ClosedCommand == null)
                {
                    m_ClosedCommand = new RelayCommand(
                        arg =>
                        {
                            // ID 0 means the category has not been stored yet, so there is nothing
                            // to reload; only Name and ShortName are restored.
                            if (!this.DialogResult && this.Category.ID != 0)
                            {
                                Category temp = Models.FakturaModel.Current.Categories.Load(this.Category.ID).FirstOrDefault();
                                Category.Name = temp.Name;
                                Category.ShortName = temp.ShortName;
                            }
                        }, null);

                }
                return m_ClosedCommand;
            }
        }
        #endregion
       
        #region Save Command
        
        public ICommand SaveCommand
        {
            get { 
            if(m_Save==null)
            {
                // CanExecute checks only Name; ShortName may be empty.
                m_Save = new RelayCommand(
                    arg =>
                    {
                        // Set before Close, so if ClosedCommand runs as the window closes it sees
                        // the save and skips the reload.
                        DialogResult = true;
                        (arg as Window).Close();
                    },arg=>(!string.IsNullOrEmpty(Name)));

            }

                return m_Save;
            }
        }

        #endregion
        /// <summary>
        /// The fresh Category has ID 0, which ClosedCommand treats as unsaved.
        /// </summary>
        public CategoryDetailViewModel()
        {
            this.Category = new Category();
        }

        /// <summary>
        /// The given category is edited directly, so the caller's object shows the changes at once.
        /// </summary>
        public CategoryDetailViewModel(Category category)
        {
            this.Category = category;
        }
    }
}
