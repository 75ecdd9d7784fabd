/*
 * Code-behind for a toolbar user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace Rendazo.MeinGeld.Modules.Dokumentenverwaltung.View
{
    public partial class ToolbarView : UserControl
    {
        public ToolbarView()
        {
            InitializeComponent();
        }
    }
}
