// Types of PresentationFramework that the program's classes name in their signatures; under Mono
// they only need to exist for those classes to load.
namespace System.Windows.Documents
{
    public class FlowDocument
    {
    }
}

namespace System.Windows
{
    public class Window
    {
        public void Close()
        {
        }
    }
}
