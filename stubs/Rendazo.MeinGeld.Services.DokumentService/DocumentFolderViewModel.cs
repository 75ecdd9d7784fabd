// Stand-in for the host's folder tree view model: the folders with their document counts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;
using Rendazo.MeinGeld.Services.DokumentService.Model;
using Rendazo.MeinGeld.Services.PocoEntities;
using Unity;

namespace Rendazo.MeinGeld.Services.DokumentService.ViewModel
{
    public class DocumentFolderEntry
    {
        public DokumentOrdner Ordner { get; set; }

        public int Count { get; set; }

        public string Icon { get; set; }
    }

    public class DocumentFolderViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly DocumentFolderModel _model;
        // Not stored: lists the documents whose files are missing.
        private readonly DokumentOrdner _missingFolder = new DokumentOrdner { Name = "Fehlerhafte Dateizuordnung" };
        private DokumentOrdner _selectedOrdner;

        public DocumentFolderViewModel(DocumentFolderModel model, IUnityContainer container, bool isReadOnly, bool allowDragDrop)
        {
            _model = model;
            NewFolderCommand = new DelegateCommand<object>(NewFolder);
            RenameFolderCommand = new DelegateCommand<object>(RenameFolder);
            DeleteFolderCommand = new DelegateCommand<object>(DeleteFolder);
            SearchCommand = new DelegateCommand<object>(Search);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<DocumentFolderEntry> Folders { get; } = new ObservableCollection<DocumentFolderEntry>();

        public DokumentOrdner SelectedOrdner
        {
            get => _selectedOrdner;
            set
            {
                if (_selectedOrdner == value)
                    return;
                _selectedOrdner = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedOrdner)));
            }
        }

        public ICommand NewFolderCommand { get; }

        public ICommand RenameFolderCommand { get; }

        public ICommand DeleteFolderCommand { get; }

        public ICommand SearchCommand { get; }

        private IRepository<DokumentOrdner> Repository => DataProviderContainer.DefaultUnitOfWork.GetRepository<DokumentOrdner>();

        private IEnumerable<DokumentOrdner> MissingFolder => _missingFolder.DokumentInOrdners.Count > 0 ? new[] { _missingFolder } : new DokumentOrdner[0];

        public void SetDragDropHelper(DragDropHelper dragDropHelper)
        {
        }

        public void Init() => Update();

        public void Update()
        {
            ShowFolders(_model.Ordner.Concat(MissingFolder));
            RefreshCount();
        }

        public void UpdateOrdner() => Update();

        public void RefreshCount()
        {
            foreach (DocumentFolderEntry entry in Folders)
                entry.Count = entry.Ordner.DokumentInOrdners.Count;
        }

        public void SetDocumentCountToZero()
        {
            foreach (DocumentFolderEntry entry in Folders)
                entry.Count = 0;
        }

        public void BuildTreeFromSearchResult(List<DokumentOrdner> resultFolders)
        {
            ShowFolders(resultFolders);
            foreach (DocumentFolderEntry entry in Folders)
                entry.Count = resultFolders.Count(ordner => ordner == entry.Ordner);
        }

        public void UpdateIcons()
        {
            foreach (DocumentFolderEntry entry in Folders)
                entry.Icon = entry.Ordner.DokumentInOrdners.Count > 0 ? "OrdnerMitDokumenten" : "OrdnerLeer";
        }

        public void AddMissingFolder(IEnumerable<Dokument> missingDokumente)
        {
            _missingFolder.DokumentInOrdners = (missingDokumente ?? new Dokument[0]).Select(dokument => new DokumentInOrdner { Dokument = dokument, DokumentOrdner = _missingFolder }).ToList();
            Folders.Remove(Folders.FirstOrDefault(entry => entry.Ordner == _missingFolder));
            ShowFolders(Folders.Select(entry => entry.Ordner).Concat(MissingFolder).ToList());
        }

        /// <summary>
        /// Shows these folders, each shown one with the count it had, and keeps the selection while
        /// its folder is among them.
        /// </summary>
        private void ShowFolders(IEnumerable<DokumentOrdner> ordner)
        {
            List<DocumentFolderEntry> entries = ordner.Distinct().Select(folder => Folders.FirstOrDefault(entry => entry.Ordner == folder) ?? new DocumentFolderEntry { Ordner = folder, Count = folder.DokumentInOrdners.Count }).ToList();
            Folders.Clear();
            entries.ForEach(Folders.Add);
            if (!Folders.Any(entry => entry.Ordner == SelectedOrdner))
                SelectedOrdner = Folders.FirstOrDefault()?.Ordner;
        }

        private void NewFolder(object name)
        {
            DokumentOrdner ordner = new DokumentOrdner { Name = name as string ?? "Neuer Ordner" };
            Repository.Add(ordner);
            Update();
            SelectedOrdner = ordner;
        }

        private void RenameFolder(object name)
        {
            if (SelectedOrdner == null)
                return;
            SelectedOrdner.Name = name as string;
            Repository.Update(SelectedOrdner);
        }

        private void DeleteFolder(object parameter)
        {
            if (SelectedOrdner == null)
                return;
            DokumentLinks.Unlink(DataProviderContainer.DefaultUnitOfWork, SelectedOrdner.DokumentInOrdners);
            Repository.Delete(SelectedOrdner);
            Update();
        }

        private void Search(object text)
        {
            SelectedOrdner = Folders.Select(entry => entry.Ordner).FirstOrDefault(ordner => ordner.Name.Contains(text as string ?? string.Empty)) ?? SelectedOrdner;
        }

        public void Dispose() => PropertyChanged = null;
    }
}
