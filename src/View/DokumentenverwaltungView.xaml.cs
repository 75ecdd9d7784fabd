/*
 * Code-behind for the main document view. It forwards size changes of the folder and table panes
 * to the view model, together with the overall size and the splitter's thickness. It does nothing
 * while the DataContext is not a DokumentenverwaltungViewModel.
 */
using System.Windows;
using Rendazo.ApplicationModel.AutomationId;
using Rendazo.MeinGeld.Modules.Dokumentenverwaltung.Interfaces;
using Rendazo.MeinGeld.Modules.Dokumentenverwaltung.ViewModel;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.Utils.Classes.Extensions;

namespace Rendazo.MeinGeld.Modules.Dokumentenverwaltung.View
{
    public partial class DokumentenverwaltungView : RendazoUserControl, IDokumentenverwaltungView, IAutomationIdProvider
    {
        public DokumentenverwaltungView()
        {
            InitializeComponent();
        }

        private void DocumentFolderView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!(DataContext is DokumentenverwaltungViewModel viewModel))
                return;
            // Widths are measured against the whole control.
            viewModel.SetFolderSplitterPosition(ActualWidth, e.NewSize.Width, FolderSplitter.ActualWidth);
        }

        private void DocumentTableView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!(DataContext is DokumentenverwaltungViewModel viewModel))
                return;
            // Heights are measured against the inner Grid, not the whole control, along with the
            // horizontal splitter's height.
            viewModel.SetTableSplitterPosition(Grid.ActualHeight, e.NewSize.Height, TableSplitter.ActualHeight);
        }

        /// <summary>
        /// Left empty; no automation ids are assigned.
        /// </summary>
        public void CreateAutomationIds()
        {
        }
    }
}
