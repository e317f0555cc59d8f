using Telerik.Windows.Controls;

namespace ZensaLix.CommandPlayer.Theme.Controls
{
    /// <summary>
    /// An item of the application's main menu. An item without a header of its own shows the menu
    /// sign, so that the menu can be opened.
    /// </summary>
    public class RadMenuItemMainMenu : RadMenuItem
    {
        public RadMenuItemMainMenu()
        {
            Header = "≡";
        }
    }
}
