// Stand-in for the host's document table view model: the shown documents and their commands.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.Dialogs.ToolbarConfigurationDialog;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Services.DokumentService.ViewModel
{
    public class DocumentTableViewModel : IDisposable
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly List<CustomizableBaseItem> _columns = new List<CustomizableBaseItem>
        {
            new CustomizableBaseItem { Header = "Name", IsVisible = true },
            new CustomizableBaseItem { Header = "Dateiname", IsVisible = true }
        };
        private DokumentOrdner _ordner;

        public DocumentTableViewModel(IUnitOfWork unitOfWork, bool allowDragDrop, bool showContextMenu)
        {
            _unitOfWork = unitOfWork;
            CaptureDocumentCommand = new DelegateCommand<object>(CaptureDocument);
            CaptureDocumentFromTemplateCommand = new DelegateCommand<object>(CaptureDocumentFromTemplate);
            ModifyDocumentCommand = new DelegateCommand<object>(ModifyDocument);
            OpenDocumentCommand = new DelegateCommand<object>(parameter => Open(SelectedRows.FirstOrDefault()));
            DeleteDocumentCommand = new DelegateCommand<object>(DeleteDocument);
            ExportDocumentCommand = new DelegateCommand<object>(ExportDocument);
            ShowTableConfigCommand = new DelegateCommand<object>(parameter => ToolbarConfigurationDialogViewModel.ShowDialog(_columns));
        }

        public event EventHandler<DocumentOpenEventArgs> DataGridMouseDoubleClick;

        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;

        public event EventHandler DocumentDeleted;

        public ObservableCollection<Dokument> Dokumente { get; } = new ObservableCollection<Dokument>();

        public ObservableCollection<Dokument> SelectedRows { get; } = new ObservableCollection<Dokument>();

        public DragDropHelper DragDropHelper { get; set; }

        public string SearchString { get; set; }

        public ICommand CaptureDocumentCommand { get; }

        public ICommand CaptureDocumentFromTemplateCommand { get; }

        public ICommand ModifyDocumentCommand { get; }

        public ICommand OpenDocumentCommand { get; }

        public ICommand DeleteDocumentCommand { get; }

        public ICommand ExportDocumentCommand { get; }

        public ICommand ShowTableConfigCommand { get; }

        public void Init() => FilterDocumentsByFolder(null);

        /// <summary>
        /// Shows the folder's documents (all with no folder) that match the search, and drops the
        /// selected rows that are no longer shown.
        /// </summary>
        public void FilterDocumentsByFolder(DokumentOrdner ordner)
        {
            _ordner = ordner;
            IEnumerable<Dokument> dokumente = ordner == null ? _unitOfWork.GetRepository<Dokument>().GetAll() : ordner.DokumentInOrdners.Select(link => link.Dokument);
            Dokumente.Clear();
            foreach (Dokument dokument in dokumente.Where(MatchesSearch).Distinct())
                Dokumente.Add(dokument);
            foreach (Dokument row in SelectedRows.Except(Dokumente).ToList())
                SelectedRows.Remove(row);
        }

        public IEnumerable<DokumentOrdner> FilterFoldersBySearch()
        {
            return _unitOfWork.GetRepository<Dokument>().GetAll().Where(MatchesSearch).SelectMany(dokument => dokument.DokumentInOrdners.Select(link => link.DokumentOrdner).Distinct());
        }

        public IEnumerable<Dokument> GetDokumente() => Dokumente;

        public void SetSelectedDocument(Dokument dokument)
        {
            SelectedRows.Clear();
            SelectedRows.Add(dokument);
        }

        public bool Validate(ValidationReason reason) => true;

        /// <summary>
        /// What the grid's double click does: a handler may take it over, else the document opens.
        /// </summary>
        public void RaiseDataGridMouseDoubleClick(Dokument dokument)
        {
            DocumentOpenEventArgs args = new DocumentOpenEventArgs();
            DataGridMouseDoubleClick?.Invoke(this, args);
            if (!args.Handled)
                Open(dokument);
        }

        private bool MatchesSearch(Dokument dokument)
        {
            return string.IsNullOrEmpty(SearchString) || (dokument.Name ?? string.Empty).IndexOf(SearchString, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static void Open(Dokument dokument)
        {
            if (dokument != null)
                Process.Start(new ProcessStartInfo(dokument.Dateiname) { UseShellExecute = true });
        }

        private void CaptureDocument(object path)
        {
            if (!(path is string dateiname))
                return;
            Dokument dokument = new Dokument { Id = Guid.NewGuid(), Name = Path.GetFileNameWithoutExtension(dateiname), Dateiname = dateiname };
            Store(dokument, _ordner == null ? new DokumentOrdner[0] : new[] { _ordner });
        }

        private void CaptureDocumentFromTemplate(object parameter)
        {
            Dokument vorlage = SelectedRows.FirstOrDefault();
            if (vorlage == null)
                return;
            Dokument dokument = new Dokument { Id = Guid.NewGuid(), Name = vorlage.Name, Dateiname = vorlage.Dateiname, Schlagworte = new List<string>(vorlage.Schlagworte) };
            Store(dokument, vorlage.DokumentInOrdners.Select(link => link.DokumentOrdner).ToList());
        }

        private void Store(Dokument dokument, IEnumerable<DokumentOrdner> ordner)
        {
            _unitOfWork.GetRepository<Dokument>().Add(dokument);
            foreach (DokumentOrdner folder in ordner)
                DokumentLinks.Link(_unitOfWork, dokument, folder);
            FilterDocumentsByFolder(_ordner);
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(dokument));
        }

        private void ModifyDocument(object name)
        {
            Dokument dokument = SelectedRows.FirstOrDefault();
            if (dokument == null)
                return;
            dokument.Name = name as string;
            _unitOfWork.GetRepository<Dokument>().Update(dokument);
            FilterDocumentsByFolder(_ordner);
        }

        private void DeleteDocument(object parameter)
        {
            foreach (Dokument dokument in SelectedRows.ToList())
            {
                DokumentLinks.Unlink(_unitOfWork, dokument.DokumentInOrdners);
                _unitOfWork.GetRepository<Dokument>().Delete(dokument);
            }
            FilterDocumentsByFolder(_ordner);
            DocumentDeleted?.Invoke(this, EventArgs.Empty);
        }

        private void ExportDocument(object targetFolder)
        {
            foreach (Dokument dokument in SelectedRows)
                File.Copy(dokument.Dateiname, Path.Combine((string)targetFolder, Path.GetFileName(dokument.Dateiname)), true);
        }

        public void Dispose()
        {
            DataGridMouseDoubleClick = null;
            DocumentCreated = null;
            DocumentDeleted = null;
        }
    }
}
