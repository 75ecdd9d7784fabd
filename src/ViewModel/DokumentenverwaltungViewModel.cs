/*
 * Coordinates the document management screen: a folder tree, a document table, keyword,
 * relationship and preview panels, and a search filter bar, all built and wired together in the
 * constructor. Choosing a folder or entering search text filters the table, and selecting rows
 * refreshes the side panels and starts background checks for missing files. Data changes from many
 * repositories are funneled through a notification buffer into one refresh of relationships and
 * folders, which is deferred while the view is inactive. Splitter positions and details visibility
 * are read from and written to the user configuration section "Dokumentenverwaltung". Unregister
 * removes every event subscription the constructor adds, and Dispose releases the child view
 * models.
 */
using Rendazo.ApplicationModel.Contracts;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.MeinGeld.Services.Dialogs.ToolbarConfigurationDialog;
using Rendazo.MeinGeld.Services.DokumentService;
using Rendazo.MeinGeld.Services.DokumentService.Model;
using Rendazo.MeinGeld.Services.DokumentService.ViewModel;
using Rendazo.MeinGeld.Services.FilterService.FilterBar;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.PocoEntities.Interface;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Interfaces;
using Microsoft.Practices.Prism.Commands;
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Rendazo.MeinGeld.Modules.Dokumentenverwaltung.ViewModel
{
  /// <summary>
  /// Hauptansicht für die Dokumentenverwaltung.
  /// </summary>
  public class DokumentenverwaltungViewModel : ViewModelBase
  {
    #region Properties
    /// <summary>
    /// Überschrift für die Ansicht
    /// </summary>
    public string HeaderInfo
    {
      get { return ModuleApplicationName; }
    }

    public DokumentenverwaltungToolbarConfig ToolbarConfig { get; }

    public DocumentFolderViewModel OrdnerControlViewModel { get; private set; }

    public DocumentTableViewModel TableViewModel { get; private set; }

    public KeywordOverviewViewModel KeywordViewModel { get; }

    public AssignmentOverviewViewModel RelationshipViewModel { get; }

    public DocumentPreviewViewModel DocumentPreviewViewModel { get; private set; }

    public FilterBarViewModel FilterBarViewModel { get; private set; }

    public DelegateCommand<object> NavigateToSearchCommand { get; set; }

    public ICommand ShowToolbarConfigDialogCommand { get; set; }

    public ICommand ShowTableConfigCommand { get; set; }

    public ICommand OrdnerErstellenCommand { get; set; }

    public ICommand OrdnerUmbenennenCommand { get; set; }

    public ICommand OrdnerLoeschenCommand { get; set; }

    public ICommand SuchenCommand { get; set; }

    public ICommand CaptureDocumentCommand { get; set; }

    public ICommand CaptureDocumentFromTemplateCommand { get; set; }

    public ICommand ModifyDocumentCommand { get; set; }

    public ICommand OpenDocumentCommand { get; set; }

    public ICommand DeleteDocumentCommand { get; set; }

    public ICommand ExportDocumentCommand { get; set; }

    /// <summary>
    /// Setting it stores the flag in user scope, keeps the preview's own IsVisible in step, and
    /// raises a change notification; the getter defaults to hidden when nothing is stored.
    /// </summary>
    public bool IsDetailsVisible
    {
      get
      {
        return Config.GetBoolProperty("Dokumentenverwaltung", "IsDetailsVisible", false);
      }

      set
      {
        Config.SetProperty(Config.Scope.User, "Dokumentenverwaltung", "IsDetailsVisible", value);
        DocumentPreviewViewModel.IsVisible = value;
        OnPropertyChanged(null, "IsDetailsVisible");
      }
    }

    /// <summary>
    /// Splitter positions are kept as bare star factors: setters store only value.Value, so the
    /// unit is dropped and getters always rebuild a Star length. Defaults are 0.25 here, 2.0 for
    /// the table and 1.0 for preview and keywords.
    /// </summary>
    public GridLength FolderSplitterPosition
    {
      get
      {
        double position = Config.GetDoubleProperty("Dokumentenverwaltung", "FolderSplitterPosition", 0.25);
        return new GridLength(position, GridUnitType.Star);
      }

      set
      {
        Config.SetProperty(Config.Scope.User, "Dokumentenverwaltung", "FolderSplitterPosition", value.Value);
      }
    }

    public GridLength TableSplitterPosition
    {
      get
      {
        double position = Config.GetDoubleProperty("Dokumentenverwaltung", "TableSplitterPosition", 2.0);
        return new GridLength(position, GridUnitType.Star);
      }

      set
      {
        Config.SetProperty(Config.Scope.User, "Dokumentenverwaltung", "TableSplitterPosition", value.Value);
      }
    }

    public GridLength PreviewSplitterPosition
    {
      get
      {
        double position = Config.GetDoubleProperty("Dokumentenverwaltung", "PreviewSplitterPosition", 1.0);
        GridLength positionGridLength = new GridLength(position, GridUnitType.Star);
        //Die Vorschau ist versteckt
        if (Math.Abs(positionGridLength.Value) < 0.01)
        {
          positionGridLength = new GridLength(1.0, GridUnitType.Star);
        }
        return positionGridLength;
      }

      set
      {
        Config.SetProperty(Config.Scope.User, "Dokumentenverwaltung", "PreviewSplitterPosition", value.Value);
      }
    }

    public GridLength KeywordSplitterPosition
    {
      get
      {
        double position = Config.GetDoubleProperty("Dokumentenverwaltung", "KeywordSplitterPosition", 1.0);
        return new GridLength(position, GridUnitType.Star);
      }

      set
      {
        Config.SetProperty(Config.Scope.User, "Dokumentenverwaltung", "KeywordSplitterPosition", value.Value);
      }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="DokumentenverwaltungViewModel"/>-Klasse.
    /// </summary>
    /// <param name="container">Der Unity-Container.</param>
    public DokumentenverwaltungViewModel(IUnityContainer container)
        : base(container, "Dokumente")
    {
      // Order matters below: the folder model is initialized before the table is filtered by its
      // SelectedOrdner, and the keyword, relationship and preview view models must all exist
      // before UpdateSelectedRows uses them.
      ToolbarConfig = new DokumentenverwaltungToolbarConfig();

      // One DragDropHelper instance is shared by the folder tree and the table.
      DragDropHelper dragDropHelper = new DragDropHelper();

      OrdnerControlViewModel = new DocumentFolderViewModel(new DocumentFolderModel(), container, false, true);
      OrdnerControlViewModel.SetDragDropHelper(dragDropHelper);
      OrdnerControlViewModel.Init();
      OrdnerControlViewModel.PropertyChanged += OnDocumentFolderViewModel_PropertyChanged;

      DocumentPreviewViewModel = new DocumentPreviewViewModel();
      DocumentPreviewViewModel.IsVisible = IsDetailsVisible;

      TableViewModel = new DocumentTableViewModel(DataProviderContainer.DefaultUnitOfWork, true, true);
      TableViewModel.DragDropHelper = dragDropHelper;
      TableViewModel.Init();
      // Starts the table filtered to whatever folder the tree selected during Init.
      TableViewModel.FilterDocumentsByFolder(OrdnerControlViewModel.SelectedOrdner);

      TableViewModel.DataGridMouseDoubleClick += OnDataGrid_MouseDoubleClick;
      TableViewModel.DocumentCreated += OnDocumentCreated;
      TableViewModel.DocumentDeleted += OnDocumentDeleted;
      TableViewModel.SelectedRows.CollectionChanged += OnTableViewModel_SelectedRowsChanged;

      KeywordViewModel = new KeywordOverviewViewModel();
      RelationshipViewModel = new AssignmentOverviewViewModel(false, true, true) { ContextMenuEnable = true };

      FilterBarViewModel = new FilterBarViewModel();
      FilterBarViewModel.InitSearch();
      FilterBarViewModel.FilterSearchTextChanged += OnFilterSearchTextChanged;

      UpdateSelectedRows();

      // The toolbar exposes the child view models' own commands; each cast throws
      // InvalidCastException if a child returns an ICommand of another type.
      OrdnerErstellenCommand = (DelegateCommand<object>)OrdnerControlViewModel.NewFolderCommand;
      OrdnerUmbenennenCommand = (DelegateCommand<object>)OrdnerControlViewModel.RenameFolderCommand;
      OrdnerLoeschenCommand = (DelegateCommand<object>)OrdnerControlViewModel.DeleteFolderCommand;
      SuchenCommand = (DelegateCommand<object>)OrdnerControlViewModel.SearchCommand;

      ShowTableConfigCommand = (DelegateCommand<object>)TableViewModel.ShowTableConfigCommand;
      CaptureDocumentCommand = (DelegateCommand<object>)TableViewModel.CaptureDocumentCommand;
      CaptureDocumentFromTemplateCommand = (DelegateCommand<object>)TableViewModel.CaptureDocumentFromTemplateCommand;
      ModifyDocumentCommand = (DelegateCommand<object>)TableViewModel.ModifyDocumentCommand;
      OpenDocumentCommand = (DelegateCommand<object>)TableViewModel.OpenDocumentCommand;
      DeleteDocumentCommand = (DelegateCommand<object>)TableViewModel.DeleteDocumentCommand;
      ExportDocumentCommand = (DelegateCommand<object>)TableViewModel.ExportDocumentCommand;

      NavigateToSearchCommand = new DelegateCommand<object>(NavigateToSearch);

      // Created before the repository subscriptions below, because OnData_ObjectSetChanged writes
      // into this buffer as soon as any repository raises a change.
      _notificationBuffer = new NotificationBuffer<int>(OnNotificationBufferChanged);

      // Each repository here must be unsubscribed again in Unregister. Konto changes are
      // prefiltered and DokumentInOrdner changes bypass the buffer; all other listed repositories
      // feed the buffer directly.
      var unitOfWork = DataProviderContainer.DefaultUnitOfWork;
      unitOfWork.GetRepository<Adresse>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<Buchung>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<Konto>().ObjectSetChanged += OnKonto_ObjectSetChanged;
      unitOfWork.GetRepository<Termin>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<Dokument>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<VdSwhZaehler>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<VDAutoTyp>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<Wertpapier>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<DepotOrder>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<FPlanMaster>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<DokumentOrdner>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<DokumentZuordnung>().ObjectSetChanged += OnData_ObjectSetChanged;
      unitOfWork.GetRepository<DokumentInOrdner>().ObjectSetChanged += OnDokumentInOrdner_ObjectSetChanged;

      _validationManager = new DocumentValidationManager();
      _validationManager.MissingStateChanged += OnMissingStateChanged;
      _validationManager.ValidationCompleted += OnValidationCompleted;
      // Seeds the tree's missing-file folder from the manager's current state before any
      // validation has run.
      OrdnerControlViewModel.AddMissingFolder(_validationManager.MissingDocuments.Values);

      // The initial validation is started only when the table holds at least one document.
      if (TableViewModel.GetDokumente().Any())
      {
        _validationManager.ValidateAsync(TableViewModel.GetDokumente());
      }
    }

    /// <summary>
    /// Every buffered notification uses key 0, so the keys argument carries no information and each
    /// call leads to one full HandleObjectSetChanged. While active it runs at once on the UI thread
    /// or is posted at ApplicationIdle from another thread; while inactive it is handed to
    /// StoreAction instead.
    /// </summary>
    private void OnNotificationBufferChanged(object sender, IEnumerable<int> keys)
    {
      if (IsActive)
      {
        if (Application.Current.Dispatcher.CheckAccess())
        {
          HandleObjectSetChanged();
        }
        else
        {
          DispatcherManager.BeginExecute(HandleObjectSetChanged, DispatcherPriority.ApplicationIdle, true);
        }
      }
      else
      {
        StoreAction(new StoreActionInfo(HandleObjectSetChanged), true);
      }
    }
    #endregion

    #region Members
    private NotificationBuffer<int> _notificationBuffer;
    private readonly DocumentValidationManager _validationManager;
    /// <summary>
    /// Set only while OnDocumentCreated runs, so that folder and row selection changes it triggers
    /// do not start validation.
    /// </summary>
    private bool _disableValidation;

    internal void SaveSettings()
    {
      RelationshipViewModel?.Settings?.CheckSaveSettings();
    }

    /// <summary>
    /// Überschriebene Methode zur Überprüfung der Daten.
    /// </summary>
    /// <param name="reason">Anlass der Überprüfung</param>
    /// <returns>Ergebnis der Überprüfung als bool</returns>
    public override bool Validate(ValidationReason reason)
    {
      // The table's validation result is discarded; only the base result is returned.
      TableViewModel?.Validate(reason);
      return base.Validate(reason);
    }

    protected override void Register()
    {
      // Created here rather than in the constructor, so this command stays null until Register
      // runs.
      ShowToolbarConfigDialogCommand = new DelegateCommand<object>(ShowToolbarConfigDialog);
      base.Register();
    }

    /// <summary>
    /// Member of <see cref="ViewModelBase"/>.
    /// Handle event unregistering, etc. here.
    /// </summary>
    protected override void Unregister()
    {
      // Mirrors the constructor's subscriptions; a handler added there but not removed here keeps
      // this instance referenced by the repositories.
      var unitOfWork = DataProviderContainer.DefaultUnitOfWork;
      if (unitOfWork != null)
      {
        unitOfWork.GetRepository<Adresse>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<Buchung>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<Konto>().ObjectSetChanged -= OnKonto_ObjectSetChanged;
        unitOfWork.GetRepository<Termin>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<Dokument>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<VdSwhZaehler>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<VDAutoTyp>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<Wertpapier>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<DepotOrder>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<FPlanMaster>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<DokumentOrdner>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<DokumentZuordnung>().ObjectSetChanged -= OnData_ObjectSetChanged;
        unitOfWork.GetRepository<DokumentInOrdner>().ObjectSetChanged -= OnDokumentInOrdner_ObjectSetChanged;
      }

      if (OrdnerControlViewModel != null)
      {
        OrdnerControlViewModel.PropertyChanged -= OnDocumentFolderViewModel_PropertyChanged;
      }

      if (TableViewModel != null)
      {
        TableViewModel.DataGridMouseDoubleClick -= OnDataGrid_MouseDoubleClick;
        TableViewModel.DocumentCreated -= OnDocumentCreated;
        TableViewModel.DocumentDeleted -= OnDocumentDeleted;
        TableViewModel.SelectedRows.CollectionChanged -= OnTableViewModel_SelectedRowsChanged;
      }

      if (_validationManager != null)
      {
        _validationManager.MissingStateChanged -= OnMissingStateChanged;
        _validationManager.ValidationCompleted -= OnValidationCompleted;
      }

      if (FilterBarViewModel != null)
      {
        FilterBarViewModel.FilterSearchTextChanged -= OnFilterSearchTextChanged;
      }

      // The buffer is disposed here and again in Dispose; Dispose checks it for null before its
      // own call.
      _notificationBuffer?.Dispose();

      base.Unregister();
    }

    protected override void Dispose(bool disposing)
    {
      // Children are set to null after disposal; several handlers check these properties for null
      // before using them.
      if (disposing)
      {
        if (OrdnerControlViewModel != null)
        {
          OrdnerControlViewModel.Dispose();
          OrdnerControlViewModel = null;
        }
        if (DocumentPreviewViewModel != null)
        {
          DocumentPreviewViewModel.Dispose();
          DocumentPreviewViewModel = null;
        }
        if (FilterBarViewModel != null)
        {
          FilterBarViewModel.Dispose();
          FilterBarViewModel = null;
        }
        if (TableViewModel != null)
        {
          TableViewModel.Dispose();
          TableViewModel = null;
        }
        if (_notificationBuffer != null)
        {
          _notificationBuffer.Dispose();
          _notificationBuffer = null;
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The width is turned into a star factor, and it is written only when it differs from the
    /// stored factor by more than 0.01, which avoids writing back changes below the two-decimal
    /// rounding.
    /// </summary>
    public void SetFolderSplitterPosition(double actualWidth, double width, double splitterWidth)
    {
      try
      {
        double position = CalcSplitterWidthPosition(actualWidth, width, splitterWidth);

        // Laut Microsoft wird im Fehlerfall double.NaN zurückgegeben (s. Kapitel Rückgabewert)
        if (double.IsNaN(position) || double.IsInfinity(position))
        {
          return;
        }

        if (Math.Abs(FolderSplitterPosition.Value - position) > 0.01)
        {
          FolderSplitterPosition = new GridLength(position, GridUnitType.Star);
        }
      }
      catch (Exception)
      {
        // Any exception, for example from the configuration write, resets the stored factor to the
        // 0.25 default.
        FolderSplitterPosition = new GridLength(0.25, GridUnitType.Star);
      }
    }

    public void SetTableSplitterPosition(double actualHeight, double height, double splitterHeight)
    {
      try
      {
        //Keine Berechnung falls die Detailansicht nicht angezeigt wird
        if (!IsDetailsVisible) { return; }

        double position = CalcSplitterHeightPosition(actualHeight, height, splitterHeight);

        // Laut Microsoft wird im Fehlerfall double.NaN zurückgegeben (s. Kapitel Rückgabewert)
        if (double.IsNaN(position) || double.IsInfinity(position))
        {
          return;
        }

        if (Math.Abs(TableSplitterPosition.Value - position) > 0.01)
        {
          TableSplitterPosition = new GridLength(position, GridUnitType.Star);
        }
      }
      catch (Exception)
      {
        // Falls back to the 2.0 default on any exception.
        TableSplitterPosition = new GridLength(2.0, GridUnitType.Star);
      }
    }

    public void SetPreviewSplitterPosition(double actualWidth, double width, double splitterWidth)
    {
      try
      {
        double position = CalcSplitterWidthPosition(actualWidth, width, splitterWidth);

        // Laut Microsoft wird im Fehlerfall double.NaN zurückgegeben (s. Kapitel Rückgabewert)
        if (double.IsNaN(position) || double.IsInfinity(position))
        {
          return;
        }

        if (Math.Abs(PreviewSplitterPosition.Value - position) > 0.01)
        {
          PreviewSplitterPosition = new GridLength(position, GridUnitType.Star);
        }
      }
      catch (Exception)
      {
        // Falls back to the 1.0 default on any exception.
        PreviewSplitterPosition = new GridLength(1.0, GridUnitType.Star);
      }
    }

    public void SetKeywordSplitterPosition(double actualHeight, double height, double splitterHeight)
    {
      try
      {
        double position = CalcSplitterHeightPosition(actualHeight, height, splitterHeight);

        // Laut Microsoft wird im Fehlerfall double.NaN zurückgegeben (s. Kapitel Rückgabewert)
        if (double.IsNaN(position) || double.IsInfinity(position))
        {
          return;
        }

        if (Math.Abs(KeywordSplitterPosition.Value - position) > 0.01)
        {
          KeywordSplitterPosition = new GridLength(position, GridUnitType.Star);
        }
      }
      catch (Exception)
      {
        // Falls back to the 1.0 default on any exception.
        KeywordSplitterPosition = new GridLength(1.0, GridUnitType.Star);
      }
    }

    /// <summary>
    /// Does nothing when the table is gone or doc is null. A document in several folders selects
    /// the folder of its first DokumentInOrdner entry, and the folder is selected before the table
    /// row so that the table can be filtered to that folder first.
    /// </summary>
    public void SetSelectedDocument(Dokument doc)
    {
      if (TableViewModel != null && doc != null)
      {
        if (doc.DokumentInOrdners != null && doc.DokumentInOrdners.Count > 0)
        {
          OrdnerControlViewModel.SelectedOrdner = doc.DokumentInOrdners.First().DokumentOrdner;
        }
        TableViewModel.SetSelectedDocument(doc);
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Computes (width + splitterWidth) / (actualWidth - width - splitterWidth) by inverting the
    /// reverse ratio, rounded to two decimals. Example: actualWidth 1000, width 200, splitter 5
    /// gives 795 / 205 = 3.878, inverted 0.2579, rounded 0.26.
    /// </summary>
    private static double CalcSplitterWidthPosition(double actualWidth, double width, double splitterWidth)
    {
      try
      {
        double ratioWidthDivSplitterWidth = ((actualWidth - width - splitterWidth) / (width + splitterWidth));
        return Math.Round(1 / ratioWidthDivSplitterWidth, 2);
      }
      catch (Exception)
      {
        return double.NaN;
      }
    }

    /// <summary>
    /// The same ratio as the width version, computed directly: pane plus splitter over the
    /// remaining height. Example: actualHeight 800, height 500, splitter 5 gives remaining 295,
    /// then 505 / 295 = 1.712, rounded 1.71; zero remaining yields Infinity, which callers reject.
    /// </summary>
    private static double CalcSplitterHeightPosition(double actualHeight, double height, double splitterHeight)
    {
      try
      {
        double remainingHeight = actualHeight - height - splitterHeight;
        double ratioSplitterHeight = (height + splitterHeight) / remainingHeight;
        return Math.Round(ratioSplitterHeight, 2);
      }
      catch (Exception)
      {
        return double.NaN;
      }
    }

    /// <summary>
    /// Refreshes only the relationship panel; the keyword and preview panels are not touched on
    /// data changes.
    /// </summary>
    private void UpdateRelationships()
    {
      RelationshipViewModel.SetFixReplationships(TableViewModel.SelectedRows);
    }

    /// <summary>
    /// Feeds the same SelectedRows collection to the keyword, relationship and preview panels.
    /// </summary>
    private void UpdateSelectedRows()
    {
      if (TableViewModel != null)
      {
        KeywordViewModel.SetKeywords(TableViewModel.SelectedRows);
        RelationshipViewModel.SetFixReplationships(TableViewModel.SelectedRows);
        DocumentPreviewViewModel.SetPreview(TableViewModel.SelectedRows);
      }
    }

    private void ShowToolbarConfigDialog(object obj)
    {
      ToolbarConfigurationDialogViewModel.ShowDialog(ToolbarConfig);
    }

    private void NavigateToSearch(object obj)
    {
      FilterBarViewModel.GiveSearchFocus();
    }
    #endregion

    #region EventHandler
    private void OnValidationCompleted(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// May be raised off the UI thread while validation runs asynchronously, so the folder update
    /// is marshalled to the dispatcher at ApplicationIdle when needed.
    /// </summary>
    private void OnMissingStateChanged(object sender, EventArgs e)
    {
      if (Application.Current.Dispatcher.CheckAccess())
      {
        HandleDocumentMissing();
      }
      else
      {
        DispatcherManager.BeginExecute(HandleDocumentMissing, DispatcherPriority.ApplicationIdle, true);
      }
    }

    /// <summary>
    /// Rebuilds the missing-file folder from the manager's current map. If that folder, matched by
    /// the exact name "Fehlerhafte Dateizuordnung", is selected, the table is filtered again so it
    /// shows the current set.
    /// </summary>
    private void HandleDocumentMissing()
    {
      if (OrdnerControlViewModel != null)
      {
        OrdnerControlViewModel.AddMissingFolder(_validationManager?.MissingDocuments?.Values);
        if (OrdnerControlViewModel.SelectedOrdner != null && OrdnerControlViewModel.SelectedOrdner.Name == "Fehlerhafte Dateizuordnung")
        {
          TableViewModel?.FilterDocumentsByFolder(OrdnerControlViewModel.SelectedOrdner);
        }
      }
    }

    /// <summary>
    /// Only SelectedOrdner changes are acted on. Validation of the folder is skipped for the
    /// missing-file folder and while _disableValidation is set.
    /// </summary>
    private void OnDocumentFolderViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "SelectedOrdner")
      {
        TableViewModel.FilterDocumentsByFolder(OrdnerControlViewModel.SelectedOrdner);

        if (_validationManager != null && OrdnerControlViewModel.SelectedOrdner != null && OrdnerControlViewModel.SelectedOrdner.Name != "Fehlerhafte Dateizuordnung" && !_disableValidation)
        {
          _validationManager.ValidateAsync(OrdnerControlViewModel.SelectedOrdner);
        }
      }
    }

    /// <summary>
    /// The first double click while details are hidden only opens the details area and marks the
    /// event handled; once visible, e.Handled is left as it was.
    /// </summary>
    private void OnDataGrid_MouseDoubleClick(object sender, DocumentOpenEventArgs e)
    {
      if (!IsDetailsVisible)
      {
        IsDetailsVisible = true;
        e.Handled = true;
      }
    }

    /// <summary>
    /// The flag is reset in finally, so it is cleared even on the early return for a null document.
    /// The tree is updated before the document's last folder entry is looked up and selected, and
    /// icons are refreshed after that.
    /// </summary>
    private void OnDocumentCreated(object sender, DocumentCreatedEventArgs e)
    {
      try
      {
        _disableValidation = true;
        if (e.Dokument == null)
        {
          DefaultLogging.Log(RendazoLoggingCategory.Error, "e.Dokument == null");
          return;
        }
        OrdnerControlViewModel.Update();
        DokumentInOrdner folder = e.Dokument.DokumentInOrdners.LastOrDefault();
        if (folder != null && folder.DokumentOrdner != null)
        {
          DefaultLogging.Log(RendazoLoggingCategory.Error, "folder != null && folder.DokumentOrdner != null");
          if (folder.DokumentOrdner != OrdnerControlViewModel.SelectedOrdner)
          {
            DefaultLogging.Log(RendazoLoggingCategory.Error, "folder.DokumentOrdner != OrdnerControlViewModel.SelectedOrdner");
            OrdnerControlViewModel.SelectedOrdner = folder.DokumentOrdner;
          }
          OrdnerControlViewModel.UpdateIcons();
        }
      }
      finally
      {
        _disableValidation = false;
      }
    }

    /// <summary>
    /// Order matters: the manager recomputes its missing set first, HandleDocumentMissing then
    /// reads it, and counts are refreshed last.
    /// </summary>
    private void OnDocumentDeleted(object sender, EventArgs e)
    {
      _validationManager.UpdateMissing();
      HandleDocumentMissing();
      OrdnerControlViewModel.RefreshCount();
    }

    /// <summary>
    /// The selection handler is detached while the tree is rebuilt, so selection changes during
    /// UpdateOrdner neither filter the table nor start validation one by one; the table is filtered
    /// once afterwards, and finally reattaches the handler even if the update throws.
    /// </summary>
    public void UpdateOrdner()
    {
      try
      {
        OrdnerControlViewModel.PropertyChanged -= OnDocumentFolderViewModel_PropertyChanged;
        OrdnerControlViewModel.UpdateOrdner();

        TableViewModel.FilterDocumentsByFolder(OrdnerControlViewModel.SelectedOrdner);
      }
      finally
      {
        OrdnerControlViewModel.PropertyChanged += OnDocumentFolderViewModel_PropertyChanged;
      }
    }

    /// <summary>
    /// Validation starts only for a non-empty selection and not during document creation. The panel
    /// refresh is posted at ApplicationIdle instead of running inside the collection change
    /// notification.
    /// </summary>
    private void OnTableViewModel_SelectedRowsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (_validationManager != null && TableViewModel?.SelectedRows?.Any() == true && !_disableValidation)
      {
        _validationManager.ValidateAsync(TableViewModel.SelectedRows);
      }
      BeginExecute(UpdateSelectedRows, DispatcherPriority.ApplicationIdle);
    }

    /// <summary>
    /// Same detach and reattach pattern as UpdateOrdner. A non-empty search zeroes the folder
    /// counts and rebuilds the tree from the folders holding matching documents; an empty search
    /// restores the full tree; in both cases the table is filtered once by the resulting selection.
    /// </summary>
    private void OnFilterSearchTextChanged(object sender, FilterSearchTextChangedEventArgs e)
    {
      try
      {
        OrdnerControlViewModel.PropertyChanged -= OnDocumentFolderViewModel_PropertyChanged;
        TableViewModel.SearchString = e.SearchText;
        if (!string.IsNullOrEmpty(e.SearchText))
        {
          OrdnerControlViewModel.SetDocumentCountToZero();
          //Suche nach Ordnern in denen Docs liegen die der suche entsprechen
          IEnumerable<DokumentOrdner> resultFolders = TableViewModel.FilterFoldersBySearch();
          OrdnerControlViewModel.BuildTreeFromSearchResult(resultFolders.ToList());
        }
        else
        {
          OrdnerControlViewModel.Update();
        }
      }
      finally
      {
        TableViewModel.FilterDocumentsByFolder(OrdnerControlViewModel.SelectedOrdner);
        OrdnerControlViewModel.PropertyChanged += OnDocumentFolderViewModel_PropertyChanged;
      }
    }

    /// <summary>
    /// Account changes are forwarded to the shared buffer only when CheckForKontoChanges finds them
    /// relevant.
    /// </summary>
    private void OnKonto_ObjectSetChanged(object sender, ObjectSetChangedEventArgs e)
    {
      if (CheckForKontoChanges(e))
      {
        OnData_ObjectSetChanged(sender, e);
      }
    }

    /// <summary>
    /// Returns false for anything but DataChanged, and true for any deletion or for a modified
    /// account name or number. An update that changes only some other account property returns
    /// false and causes no refresh; missing or unreadable state information returns true, so the
    /// refresh happens.
    /// </summary>
    private bool CheckForKontoChanges(ObjectSetChangedEventArgs e)
    {
      if (e.ObjectSetChangedType != ObjectSetChangedTypes.DataChanged)
      {
        return false;
      }

      if (e.StateInfos is IStateInfos stateInfos)
      {
        try
        {
          // Set before SummarizedInfos is read, because the IsModified checks below query modified
          // properties from that summary.
          stateInfos.SummarizedWithModifiedProperties = true;
          ISummarizedStateInfos sumStateInfos = stateInfos.SummarizedInfos;

          if (sumStateInfos.DeleteCount > 0)
          {
            return true;
          }

          if (sumStateInfos.IsModified(Konto.IdxKontoname))
          {
            return true;
          }

          if (sumStateInfos.IsModified(Konto.IdxKontonummer))
          {
            return true;
          }

          return false;
        }
        catch
        {
          /*intentionally left blank */
        }
      }
      return true;
    }

    private void OnData_ObjectSetChanged(object sender, ObjectSetChangedEventArgs e)
    {
      // Only DataChanged notifications enter the buffer, all under the same key 0.
      if (e.ObjectSetChangedType == ObjectSetChangedTypes.DataChanged)
      {
        _notificationBuffer.AddNotification(0);
      }
    }

    /// <summary>
    /// Relationships are refreshed before the folder tree is rebuilt and the table filtered again.
    /// </summary>
    private void HandleObjectSetChanged()
    {
      UpdateRelationships();
      UpdateOrdner();
    }

    /// <summary>
    /// Folder membership changes bypass the notification buffer and refilter the table directly
    /// when active, or are stored for later with StoreAction when inactive. Unlike the buffered
    /// path, there is no dispatcher check here.
    /// </summary>
    private void OnDokumentInOrdner_ObjectSetChanged(object sender, ObjectSetChangedEventArgs e)
    {
      if (e.ObjectSetChangedType == ObjectSetChangedTypes.DataChanged)
      {
        if (IsActive)
        {
          HandleDokumentInOrdnerObjectSetChanged();
        }
        else
        {
          StoreAction(new StoreActionInfo(HandleDokumentInOrdnerObjectSetChanged), true);
        }
      }
    }

    private void HandleDokumentInOrdnerObjectSetChanged()
    {
      TableViewModel.FilterDocumentsByFolder(OrdnerControlViewModel.SelectedOrdner);
    }
    #endregion
  }
}
