/*
 * Plain data holder for one category; the ID stays 0 from the first two constructors until the
 * category store assigns one on adding.
 */
namespace FakturaMVVM.Models
{
    public class Category
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }

        public Category() : this(string.Empty, string.Empty) { }

        public Category(string name, string shortName)
        {
            this.Name = name;
            this.ShortName = shortName;
        }

        public Category(int id, string name, string shortName) : this(name, shortName) { this.ID = id; }
    }
}
