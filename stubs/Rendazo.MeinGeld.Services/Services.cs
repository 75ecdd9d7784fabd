// Stand-in for the host's Rendazo.MeinGeld.Services: data provider, main commands and toolbar items.
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using Rendazo.ApplicationModel;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.UI.Controls;

namespace Rendazo.MeinGeld.Services
{
    public static class DataProviderContainer
    {
        public static IUnitOfWork DefaultUnitOfWork { get; set; }
    }

    public class ToolbarItem : CustomizableBaseItem
    {
        public ToolbarItem(string module, bool isVisible, string header, ToolbarItem parent, bool isChildEntry = false)
        {
            IsVisible = isVisible;
            Header = header;
        }

        public List<CustomizableBaseItem> Children { get; set; }
    }
}

namespace Rendazo.MeinGeld.Services.Commands
{
    public static class MainCommands
    {
        public static CompositeCommand ActivateDokumentenverwaltungByDokumentCommand { get; } = new CompositeCommand();

        public static CompositeCommand CreateNewDokumentCommand { get; } = new CompositeCommand();

        public static CompositeCommand RegisterAnsichtMenuCommand { get; } = new CompositeCommand();
    }

    public class RegisterAnsichtMenuCommandParameter
    {
        public RegisterAnsichtMenuCommandParameter(ActiveAwareModuleApplicationController owner)
        {
        }

        public List<RendazoMenuItem> RendazoMenuItems { get; set; }
    }
}

namespace Rendazo.MeinGeld.Services.BaseClasses
{
    public class CustomizableBaseItem
    {
        private string _displayHeader;

        public string Header { get; set; }

        public string DisplayHeader
        {
            get => _displayHeader ?? Header;
            set => _displayHeader = value;
        }

        public bool IsVisible { get; set; }
    }

    public class RendazoUserControl : System.Windows.Controls.UserControl
    {
    }
}
