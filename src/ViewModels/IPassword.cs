/*
 * Pairs a password string with a second entry for confirmation.
 */
namespace FakturaMVVM.ViewModels
{
    public interface IPassword
    {
        string Password { get; set; }
        string ConfirmPassword { get; set; }
    }
}
