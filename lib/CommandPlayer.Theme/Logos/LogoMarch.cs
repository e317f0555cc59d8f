using System.Windows.Controls;

namespace ZensaLix.CommandPlayer.Theme.Logos
{
    /// <summary>
    /// The start screen's logo: a blank placeholder of the logo's size, as the art is not shipped.
    /// </summary>
    public class LogoMarch : Control
    {
        public LogoMarch()
        {
            Width = 240;
            Height = 80;
        }
    }
}
