// Stand-in for the host's detail panels: keywords, assignments and preview of the selected documents.
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Services.DokumentService.ViewModel
{
    public class KeywordOverviewViewModel
    {
        public List<string> Keywords { get; private set; } = new List<string>();

        public void SetKeywords(IEnumerable<Dokument> dokumente) => Keywords = dokumente.SelectMany(dokument => dokument.Schlagworte).Distinct().ToList();
    }

    public class AssignmentOverviewViewModel
    {
        public AssignmentOverviewViewModel(bool isReadOnly, bool showHeader, bool allowNavigation)
        {
            Settings = new AssignmentOverviewSettings(this);
        }

        public bool ContextMenuEnable { get; set; }

        public List<DokumentZuordnung> Zuordnungen { get; private set; } = new List<DokumentZuordnung>();

        public AssignmentOverviewSettings Settings { get; }

        public void SetFixReplationships(IEnumerable<Dokument> dokumente)
        {
            List<Dokument> selected = dokumente.ToList();
            Zuordnungen = DataProviderContainer.DefaultUnitOfWork.GetRepository<DokumentZuordnung>().GetAll().Where(zuordnung => selected.Contains(zuordnung.Dokument)).ToList();
        }
    }

    public class AssignmentOverviewSettings
    {
        private readonly AssignmentOverviewViewModel _viewModel;
        private bool? _savedContextMenuEnable;

        public AssignmentOverviewSettings(AssignmentOverviewViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public void CheckSaveSettings()
        {
            if (_savedContextMenuEnable == _viewModel.ContextMenuEnable)
                return;
            _savedContextMenuEnable = _viewModel.ContextMenuEnable;
            Config.SetProperty(Config.Scope.User, "AssignmentOverview", "ContextMenuEnable", _viewModel.ContextMenuEnable);
        }
    }

    public class DocumentPreviewViewModel : IDisposable
    {
        public bool IsVisible { get; set; }

        public Dokument PreviewDokument { get; private set; }

        public void SetPreview(IEnumerable<Dokument> dokumente) => PreviewDokument = dokumente.FirstOrDefault();

        public void Dispose() => PreviewDokument = null;
    }
}
