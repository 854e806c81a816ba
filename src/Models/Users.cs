/*
 * Loads the user list from a file in the application folder into an observable collection and
 * hands out new IDs as users are added. The static userID counter is seeded from the last loaded
 * user and is advanced by the CollectionChanged handler. IDs are therefore assigned by adding to
 * the collection rather than by callers.
 */
using static FakturaMVVM.Models.FakturaModel;
using FakturaMVVM.Properties;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace FakturaMVVM.Models
{ 
    public class Users
    {
        static int userID;
        UserSerialize userSerialize;

        UserSerialize UserSeriazlize
        {
            get
            {
                // First access triggers Load, so GetUsers does not return null.
                if (userSerialize == null)
                    Load();
                return userSerialize;
            }
        }
        public Users()
        {
        }

        public UserSerialize GetUsers
        {
            get
            {
                return UserSeriazlize;
            }
        }

        public void Load()
        {
            if (File.Exists(Path.Combine(FakturaSettings.AppPath, FakturaMVVM.Properties.Settings.Default.UsersFileName)))
            {
                userSerialize = Serialization.Deserialize<UserSerialize>(Path.Combine(FakturaSettings.AppPath, FakturaMVVM.Properties.Settings.Default.UsersFileName));
            }
            else
            {
                userSerialize = new UserSerialize();
            }
            // Each Load creates a new collection and subscribes the handler to it; references
            // taken before a Reload keep pointing at the old collection.
            userSerialize.CollectionChanged += ObservableCollection_CollectionChanged;
            setLastID();
        }


        public void Reload()
        {
            Load();
        }

        public void SaveChanges()
        {
            Serialization.Serialize<UserSerialize>(Path.Combine(FakturaSettings.AppPath, FakturaMVVM.Properties.Settings.Default.UsersFileName), userSerialize);
        }

        public void setLastID()
        {
            // An empty list leaves the counter at its previous value.
            if (UserSeriazlize.Count() > 0)
                userID = UserSeriazlize.Last().ID;
        }

        void ObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the first new item gets an ID, which covers ObservableCollection.Add because it
            // reports one item per event.
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                (e.NewItems[0] as User).ID = ++userID;
            }
        }
    }

    public class UserSerialize : ObservableCollection<User>
    { }
}
