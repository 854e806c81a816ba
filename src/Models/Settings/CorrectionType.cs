/*
 * Plain pair of a numeric ID and a display name describing one correction type.
 */
using System.Xml.Serialization;

namespace FakturaMVVM.Models.Settings
{
    public class CorrectionType
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
