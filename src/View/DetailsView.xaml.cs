using System.Windows;
using Rendazo.Utils.Classes.Extensions;
using Rendazo.MeinGeld.Modules.Dokumentenverwaltung.ViewModel;

namespace Rendazo.MeinGeld.Modules.Dokumentenverwaltung.View
{
    public partial class DetailsView
    {
        public DetailsView()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Only width changes of the preview, after the first real layout, are forwarded. The view
        /// model receives the total width, the preview's new width and the splitter width.
        /// </summary>
        private void DocumentPreviewView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!(DataContext is DokumentenverwaltungViewModel viewModel))
                return;
            if (e.PreviousSize.Width.EqualsWithDelta(0d) && e.PreviousSize.Height.EqualsWithDelta(0d)) //Bug in WPF, diese Methode wird am Anfang auch schon mit 0 aufgerufen
                return;
            if (!e.WidthChanged) //Änderung in x
                return;

            viewModel.SetPreviewSplitterPosition(ActualWidth, e.NewSize.Width, PreviewSplitter.ActualWidth);
        }

        /// <summary>
        /// Same handling for the keyword overview, but for height changes and the horizontal
        /// KeywordSplitter.
        /// </summary>
        private void DocumentKeywordView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!(DataContext is DokumentenverwaltungViewModel viewModel))
                return;
            if (e.PreviousSize.Width.EqualsWithDelta(0d) && e.PreviousSize.Height.EqualsWithDelta(0d)) //Bug in WPF, diese Methode wird am Anfang auch schon mit 0 aufgerufen
                return;
            if (!e.HeightChanged)//Änderung in y
                return;

            viewModel.SetKeywordSplitterPosition(ActualHeight, e.NewSize.Height, KeywordSplitter.ActualHeight);
        }
    }
}
