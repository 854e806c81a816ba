// DocumentDetailViewModel keeps Visibility fields, so its class only loads when this enum exists.
namespace System.Windows
{
    public enum Visibility : byte
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2
    }
}
