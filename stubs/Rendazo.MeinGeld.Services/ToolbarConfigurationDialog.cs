// Stand-in for the host's toolbar configuration dialog: a modal window with a check box per entry.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Rendazo.MeinGeld.Services.BaseClasses;

namespace Rendazo.MeinGeld.Services.Dialogs.ToolbarConfigurationDialog
{
    public class ToolbarConfigurationDialogViewModel
    {
        public static void ShowDialog(IEnumerable<CustomizableBaseItem> items)
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            AddCheckBoxes(panel, items, 0);
            Window window = new Window { Title = "Konfigurieren", Content = new ScrollViewer { Content = panel }, SizeToContent = SizeToContent.WidthAndHeight };
            window.ShowDialog();
        }

        private static void AddCheckBoxes(Panel panel, IEnumerable<CustomizableBaseItem> items, double indent)
        {
            foreach (CustomizableBaseItem item in items)
            {
                CheckBox checkBox = new CheckBox { Content = item.DisplayHeader, DataContext = item, Margin = new Thickness(indent, 2, 0, 2) };
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, nameof(CustomizableBaseItem.IsVisible));
                panel.Children.Add(checkBox);
                if (item is ToolbarItem toolbarItem && toolbarItem.Children != null)
                    AddCheckBoxes(panel, toolbarItem.Children, indent + 16);
            }
        }
    }
}
