/*
 * Code-behind for a shared resource dictionary whose context menu serves text boxes across the
 * app. When the menu opens, its handler sizes the items from the main window's search tooltip font
 * size, picks a background from the target's name, and enables cut, copy and paste according to
 * the selection and the clipboard. The command handlers each cast the menu's placement target to
 * TextBox and call the matching editing method on it.
 */
using System;
using System.Windows;
using System.Windows.Controls;



namespace Memo
{
    /// <summary>
    /// Logique d'interaction pour DictionaryRessources.xaml
    /// </summary>
    public sealed partial class DictionaryRessources : ResourceDictionary
    {
        /// <summary>
        /// A load failure is shown in a message box instead of being thrown to the caller.
        /// </summary>
        public DictionaryRessources()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The menu's Tag must hold a double base width, and its first three items must be the cut,
        /// copy and paste MenuItems in that order.
        /// </summary>
        private void contextMenu_opened(object sender, RoutedEventArgs e)
        {
            ContextMenu c = sender as ContextMenu;
            
            c.DataContext = SharedState.Texts;
            c.FontSize = MainWindow.mainWindow.searchToolTip.FontSize;
           
            // The size offset is measured from a 12-point font. At 14 points it is 2, so each item
            // is Tag+22 wide and 29 high; at 10 points it is -2, so each item is Tag-16 wide and
            // 21 high.
            double size = c.FontSize - 12;

            foreach (Control item in c.Items)
            {
                if (item as Separator == null)
                {
                    item.Width = (double)c.Tag + (size > 0 ? (size) * 11 : (size) * 8);
                    item.Height = 25 + size * 2;
                }
            }

            MenuItem cut = (MenuItem)c.Items[0];
            MenuItem copy = (MenuItem)c.Items[1];
            MenuItem paste = (MenuItem)c.Items[2];
            
            Control s = (Control)c.PlacementTarget;

            // A box named "textboxtext" gets the blue background, "contentTextBox" keeps its own,
            // and any other target gets the yellow one.
            if (s.Name == "textboxtext")           
                c.Background = MainWindow.ColorBlue;                       
            else if (s.Name != "contentTextBox")            
                c.Background = MainWindow.ColorYellow;            

            if (Clipboard.ContainsText())            
                paste.IsEnabled = true;            
            else            
                paste.IsEnabled = false;            
            
            if (s as TextBox != null)
            {
                if ((s as TextBox).SelectedText == string.Empty)
                {
                    cut.IsEnabled = copy.IsEnabled = false;
                    return;
                }
                cut.IsEnabled = copy.IsEnabled = true;
                return;
            }
            // A target that is not a TextBox gets cut, copy and paste all disabled, overriding the
            // clipboard check above.
            cut.IsEnabled = copy.IsEnabled = paste.IsEnabled = false;

        }
                
        /// <summary>
        /// Each command handler assumes the clicked item sits directly in a ContextMenu whose
        /// placement target is a TextBox; any other target makes the cast throw.
        /// </summary>
        private void cmdPaste(object sender, RoutedEventArgs e)
        {
            ((TextBox)((ContextMenu)(sender as MenuItem).Parent).PlacementTarget).Paste();
        }

        private void cmdCopy(object sender, RoutedEventArgs e)
        {
            ((TextBox)((ContextMenu)(sender as MenuItem).Parent).PlacementTarget).Copy();     
        }

        private void cmdCut(object sender, RoutedEventArgs e)
        {            
            ((TextBox)((ContextMenu)(sender as MenuItem).Parent).PlacementTarget).Cut();
        }

        private void cmdSelectAll(object sender, RoutedEventArgs e)
        {
            ((TextBox)((ContextMenu)(sender as MenuItem).Parent).PlacementTarget).SelectAll();
        }

        private void cmdDelete(object sender, RoutedEventArgs e)
        {
            ((TextBox)((ContextMenu)(sender as MenuItem).Parent).PlacementTarget).Clear();
        }

        private void cmdUndo(object sender, RoutedEventArgs e)
        {
            ((TextBox)((ContextMenu)(sender as MenuItem).Parent).PlacementTarget).Undo();
        }

        private void cmdRedo(object sender, RoutedEventArgs e)
        {
            ((TextBox)((ContextMenu)(sender as MenuItem).Parent).PlacementTarget).Redo();
        }
    }
}
