/*
 * Holds one contractor's identity, address and contact data, and supplies the text used to search
 * for and display it.
 */
namespace FakturaMVVM.Models
{
    public class Contractor
    {
        public int ID { get; set; }
        public string FullName { get; set; }
        public string Nip { get; set; }
        public string Regon { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string WWW { get; set; }
        public string Email { get; set; }
        public string Person { get; set; }


        /// <summary>
        /// The fields set here start blank rather than null; FullName, Nip, Regon, City, Country
        /// and Person stay null.
        /// </summary>
        public Contractor()
        {
            Street = string.Empty;
            ZipCode = string.Empty;
            Phone = string.Empty;
            WWW = string.Empty;
            Email = string.Empty;
        }

        /// <summary>
        /// Arguments are stored as given, null included. Phone comes before country in the
        /// parameter list, and callers must follow that order.
        /// </summary>
        public Contractor(int id, string fullName, string nip, string regon, string city, string street, string zipCode, string phone, string country,
             string www, string email, string person)
        {
            this.ID = id;
            this.FullName = fullName;
            this.Nip = nip;
            this.Regon = regon;
            this.City = city;
            this.Street = street;
            this.ZipCode = zipCode;
            this.Phone = phone;
            this.Country = country;
            this.WWW = www;
            this.Email = email;
            this.Person = person;
        }

        /// <summary>
        /// string.Format turns null parts into empty text. So FullName "X", no City and Street "Y"
        /// give "X  Y", with two spaces.
        /// </summary>
        public string SearchText
        {
            get
            {
                return string.Format("{0} {1} {2}", this.FullName, this.City, this.Street);
            }
        }

        /// <summary>
        /// Anything that shows a contractor without a template displays this search text.
        /// </summary>
        public override string ToString()
        {
            return SearchText;
        }
    }
}
