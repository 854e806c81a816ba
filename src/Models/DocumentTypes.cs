/*
 * Numbered document kinds; Undefined is zero, so it is the enum's default value.
 */
using FakturaMVVM.Models.Settings;
namespace FakturaMVVM.Models
{
    #region Enums
    public enum DocumentTypes
    {
        Invoice = 1,
        Correction = 2,
        Proforma = 3,
        Undefined = 0
    }

    #endregion
}
