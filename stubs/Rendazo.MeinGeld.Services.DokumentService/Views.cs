// Stand-in for the host's document views: empty controls.
using System.Windows.Controls;

namespace Rendazo.MeinGeld.Services.DokumentService.View
{
    public class DocumentFolderView : UserControl
    {
    }

    public class DocumentTableView : UserControl
    {
    }

    public class DocumentPreviewView : UserControl
    {
    }

    public class KeywordOverviewView : UserControl
    {
    }
}
