// Stand-in for the host's Rendazo.UI.Controls: plain subclasses of the WPF controls.
using System.Windows.Controls;

namespace Rendazo.UI.Controls
{
    public class RendazoMenuItem : MenuItem
    {
    }

    public class RendazoGridSplitter : GridSplitter
    {
    }

    public class RendazoGrid : Grid
    {
    }
}
