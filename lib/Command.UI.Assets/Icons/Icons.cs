// Blank placeholder icons: the icon art is not shipped, so each icon keeps only its size.
using System.Windows;
using System.Windows.Controls;

namespace ZensaLix.CommandPlayer.Assets.Icons
{
    public class IconBase : Control
    {
        public IconBase()
        {
            Width = 16;
            Height = 16;
        }
    }

    public class IconAbout : IconBase
    {
    }

    public class IconFileInfo : IconBase
    {
    }

    public class IconMNEReader : IconBase
    {
    }

    /// <summary>
    /// Setting State moves the icon to the visual state of that name, such as "Working",
    /// "Warning" or "InHeader".
    /// </summary>
    public class IconStatus : IconBase
    {
        private string m_State;

        public string State
        {
            get { return m_State; }
            set
            {
                m_State = value;
                VisualStateManager.GoToState(this, value, false);
            }
        }
    }
}
