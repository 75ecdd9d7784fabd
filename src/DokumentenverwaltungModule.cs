/*
 * Plugs the document-management area into the application shell. The Prism module passes its
 * controller to the application model. The controller registers the view with Unity and the
 * model-to-view registry, creates the view model in a deferred callback and hooks two global
 * commands. Activation places the view model in MainRegion and rebuilds the Ansicht menu. Closing
 * saves settings and drops the cached view and view model.
 */
using System.Collections.Generic;
using System.Windows.Data;
using Rendazo.ApplicationModel;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.ModelVisualization;
using Rendazo.ApplicationModel.ObjectFactory;
using Rendazo.ApplicationModel.ViewToRegionBinding;
using Rendazo.UI.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using Unity.Lifetime;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Dokumentenverwaltung.Interfaces;
using Rendazo.MeinGeld.Modules.Dokumentenverwaltung.View;
using Rendazo.MeinGeld.Modules.Dokumentenverwaltung.ViewModel;
using Rendazo.MeinGeld.Services;
using Rendazo.MeinGeld.Services.Commands;
using Rendazo.MeinGeld.Services.DokumentService.ViewModel;
using Rendazo.MeinGeld.Services.PocoEntities;


namespace Rendazo.MeinGeld.Modules.Dokumentenverwaltung
{
    public class DokumentenverwaltungModule : IModule
    {
        private readonly IApplicationModel _applicationModel;
        private readonly DokumentenverwaltungModuleApplication _dokumentenverwaltungModuleApplication;

        public DokumentenverwaltungModule(IApplicationModel applicationModel, DokumentenverwaltungModuleApplication dokumentenverwaltungModuleApplication)
        {
            _applicationModel = applicationModel;
            _dokumentenverwaltungModuleApplication = dokumentenverwaltungModuleApplication;
        }

        public void Initialize()
        {
            this._applicationModel.AddMainModuleApplication(this._dokumentenverwaltungModuleApplication);
        }
    }

    public class DokumentenverwaltungModuleApplication : ActiveAwareModuleApplicationController
    {
        private DokumentenverwaltungViewModel _dokumentenverwaltungViewModel;
        private ContainerControlledLifetimeManager _lifetimeManager;

        public DokumentenverwaltungModuleApplication(IViewToRegionBinder viewToRegionBinder, 
            IModelVisualizationRegistry modelVisualizationRegistry,
            IUnityContainer container,
            IEventAggregator eventAggregator,
            ObjectFactory<DokumentenverwaltungViewModel> dokumentenverwaltungViewModelFactory)
            : base(viewToRegionBinder, eventAggregator)
        {
            _lifetimeManager = new ContainerControlledLifetimeManager();
            // ContainerControlledLifetimeManager makes the container hand out one shared view
            // instance until RemoveValue is called.
            container.RegisterType<IDokumentenverwaltungView, DokumentenverwaltungView>(_lifetimeManager);
            modelVisualizationRegistry.Register<DokumentenverwaltungViewModel, DokumentenverwaltungView>();

            AddInitializationMethods(() =>
            {
                // The view model exists only once this callback has run, and it is null again
                // after OnClose; Validate and OnClose allow for that with null-conditional access.
                _dokumentenverwaltungViewModel = dokumentenverwaltungViewModelFactory.CreateNewInstance();
            });

            // Both handlers join shared composite commands, so other parts of the program can
            // trigger them without a reference to this controller.
            MainCommands.ActivateDokumentenverwaltungByDokumentCommand.RegisterCommand(new DelegateCommand<Dokument>(ActivateDokumentenverwaltungByDokument_Execute));
            MainCommands.CreateNewDokumentCommand.RegisterCommand(new DelegateCommand<object>(CreateNewDokument_Execute));
        }

        private void ActivateDokumentenverwaltungByDokument_Execute(Dokument obj)
        {
            // Activating first means a document request from elsewhere also brings this area to
            // the front; a null parameter only activates it.
            if (!IsActive)
                IsActive = true;
            if (obj != null)
                _dokumentenverwaltungViewModel.SetSelectedDocument(obj);
        }

        public override string Name => "Dokumente";

        protected override void OnFirstActivation()
        {
            // The view model passed here must already exist; the registry entry from the
            // constructor lets the region show it as a DokumentenverwaltungView.
            this.ViewToRegionBinder.Add("MainRegion", this._dokumentenverwaltungViewModel, false);
        }

        protected override void OnActivate()
        {
            List<RendazoMenuItem> items = new List<RendazoMenuItem>();

            // Ties the check mark of the checkable item to IsDetailsVisible on the current view
            // model instance; the menu is rebuilt and re-registered with this controller as owner
            // on every activation.
            Binding detailBinding = new Binding(nameof(DokumentenverwaltungViewModel.IsDetailsVisible)) { Source = this._dokumentenverwaltungViewModel };
            RendazoMenuItem detailItem = new RendazoMenuItem() { Header = "Details einblenden", IsCheckable = true };
            detailItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, detailBinding);
            items.Add(detailItem);

            RendazoMenuItem tableConfigItem = new RendazoMenuItem() { Header = "Tabelle Dokumente anpassen", Command = _dokumentenverwaltungViewModel.ShowTableConfigCommand, };
            items.Add(tableConfigItem);

            RendazoMenuItem toolbarConfigItem = new RendazoMenuItem() { Header = "Toolbar konfigurieren", Command = _dokumentenverwaltungViewModel.ShowToolbarConfigDialogCommand };
            items.Add(toolbarConfigItem);

            RegisterAnsichtMenuCommandParameter parameter = new RegisterAnsichtMenuCommandParameter(this) { RendazoMenuItems = items };
            MainCommands.RegisterAnsichtMenuCommand.Execute(parameter);
        }

        public override void OnClose()
        {
            // Settings are saved before the reference is cleared; the null check covers closing
            // before initialization or closing twice.
            this._dokumentenverwaltungViewModel?.SaveSettings();
            // Drops the container's cached view, so the next resolve builds a new one instead of
            // reusing the closed view.
            this._lifetimeManager.RemoveValue();
            this._dokumentenverwaltungViewModel = null;
            base.OnClose();
        }

        private void CreateNewDokument_Execute(object obj)
        {
            // Without a default unit of work the request is ignored.
            if (DataProviderContainer.DefaultUnitOfWork == null)
                return;

            // A temporary table view model is set up only to run its capture command and is
            // disposed right after.
            using (DocumentTableViewModel vm = new DocumentTableViewModel(DataProviderContainer.DefaultUnitOfWork, false, false))
            {
                // Init runs before the command; the cast requires CaptureDocumentCommand to be a
                // DelegateCommand<object> and throws InvalidCastException otherwise.
                vm.Init();
                ((DelegateCommand<object>)vm.CaptureDocumentCommand).Execute(obj);
            }
        }

        public override bool Validate(ValidationReason reason)
        {
            // With no view model, before initialization or after close, the area reports itself
            // valid.
            return _dokumentenverwaltungViewModel?.Validate(reason) ?? true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Nulling after disposal keeps a repeated Dispose call from disposing the manager
                // twice.
                if (_lifetimeManager != null)
                {
                    _lifetimeManager.Dispose();
                    _lifetimeManager = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
