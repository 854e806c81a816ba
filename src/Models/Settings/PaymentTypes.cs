/*
 * Payment methods numbered from one, so zero matches no named member.
 */
namespace FakturaMVVM.Models.Settings
{
    public enum PaymentTypes
    {
        Cash = 1,
        Transfer = 2,
        Card = 3
    }
}
