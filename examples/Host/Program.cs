// Stands in for the MeinGeld shell: loads the Dokumentenverwaltung module as the shell does.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Rendazo.ApplicationModel;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.ModelVisualization;
using Rendazo.ApplicationModel.ViewToRegionBinding;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Dokumentenverwaltung;
using Rendazo.MeinGeld.Services;
using Rendazo.MeinGeld.Services.Commands;
using Unity;

namespace Host
{
    internal static class Program
    {
        /// <summary>
        /// WPF windows and controls need a single-threaded apartment thread, so Main must run in
        /// one.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application application = new Application();
            UnityContainer container = new UnityContainer();
            ApplicationModel applicationModel = new ApplicationModel();
            ViewToRegionBinder viewToRegionBinder = new ViewToRegionBinder();
            // The registry keeps the container so that CreateView can resolve view types through
            // it.
            ModelVisualizationRegistry modelVisualizationRegistry = new ModelVisualizationRegistry(container);
            container.RegisterInstance<IApplicationModel>(applicationModel);
            container.RegisterInstance<IViewToRegionBinder>(viewToRegionBinder);
            container.RegisterInstance<IModelVisualizationRegistry>(modelVisualizationRegistry);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            // The view models read their repositories from this static unit of work, so it is set
            // before the module is resolved.
            DataProviderContainer.DefaultUnitOfWork = new UnitOfWork();

            MenuItem ansichtMenu = new MenuItem { Header = "Ansicht" };
            MainCommands.RegisterAnsichtMenuCommand.RegisterCommand(new DelegateCommand<RegisterAnsichtMenuCommandParameter>(parameter =>
            {
                // Each execution replaces the menu's items with the parameter's items instead of
                // appending to them.
                ansichtMenu.Items.Clear();
                parameter.RendazoMenuItems.ForEach(item => ansichtMenu.Items.Add(item));
            }));

            container.Resolve<DokumentenverwaltungModule>().Initialize();
            // Takes the first controller added through the registered IApplicationModel; if none
            // was added, this index throws.
            ActiveAwareModuleApplicationController moduleApplication = applicationModel.MainModuleApplications[0];
            // The first true runs the controller's initialization methods, then OnFirstActivation,
            // then OnActivate.
            moduleApplication.IsActive = true;

            Menu menu = new Menu();
            menu.Items.Add(ansichtMenu);
            // The menu is docked at the top. The view added after it fills the rest, since a
            // DockPanel's last child fills by default.
            DockPanel.SetDock(menu, Dock.Top);
            DockPanel content = new DockPanel();
            content.Children.Add(menu);
            // The Regions indexer throws if nothing was bound to MainRegion during activation.
            // CreateView resolves the view registered for that model's type and sets the model as
            // its DataContext.
            content.Children.Add(modelVisualizationRegistry.CreateView(viewToRegionBinder.Regions["MainRegion"]));

            Window window = new Window { Title = moduleApplication.Name, Content = content };
            window.Closing += (sender, e) =>
            {
                // A failed close validation cancels the closing, so the window stays open;
                // otherwise the controller gets OnClose before the window closes.
                if (moduleApplication.Validate(ValidationReason.Close))
                    moduleApplication.OnClose();
                else
                    e.Cancel = true;
            };
            application.Run(window);
        }
    }
}
