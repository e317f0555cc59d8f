// Stand-in for Telerik UI for WPF, a commercial control suite that no registry here serves. It
// holds only the members that Command Player uses, on plain WPF controls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}

namespace Telerik.Windows.Controls
{
    public class RadMenu : Menu
    {
    }

    /// <summary>
    /// Keeps a size that can be clicked, as a button whose art is not shipped has no content.
    /// </summary>
    public class RadButton : Button
    {
        public RadButton()
        {
            MinWidth = 24;
            MinHeight = 24;
        }
    }

    /// <summary>
    /// Raises Click and SubmenuOpened with RadRoutedEventArgs, after the MenuItem events.
    /// </summary>
    public class RadMenuItem : MenuItem
    {
        public static readonly new RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("RadClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));
        public static readonly new RoutedEvent SubmenuOpenedEvent = EventManager.RegisterRoutedEvent("RadSubmenuOpened", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public new event RadRoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public new event RadRoutedEventHandler SubmenuOpened
        {
            add { AddHandler(SubmenuOpenedEvent, value); }
            remove { RemoveHandler(SubmenuOpenedEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }

        protected override void OnSubmenuOpened(RoutedEventArgs e)
        {
            base.OnSubmenuOpened(e);
            RaiseEvent(new RadRoutedEventArgs(SubmenuOpenedEvent, this));
        }
    }

    /// <summary>
    /// While busy it covers its area, takes the mouse and shows BusyContent; otherwise it is
    /// collapsed.
    /// </summary>
    public class RadBusyIndicator : Border
    {
        private readonly ContentPresenter m_BusyContent = new ContentPresenter
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };

        public RadBusyIndicator()
        {
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF));
            Child = m_BusyContent;
            Visibility = Visibility.Collapsed;
        }

        public bool IsBusy
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public object BusyContent
        {
            get { return m_BusyContent.Content; }
            set { m_BusyContent.Content = value; }
        }
    }

    public class WindowPreviewClosedEventArgs : EventArgs
    {
        /// <summary>
        /// True keeps the window open.
        /// </summary>
        public bool Cancel { get; set; }
    }

    public class WindowClosedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Shows itself as the Content of a WPF Window owned by Owner, titled with the header's text.
    /// </summary>
    public class RadWindow : ContentControl
    {
        private Window m_Host;

        /// <summary>
        /// The background makes the whole window a drop target when AllowDrop is set.
        /// </summary>
        public RadWindow()
        {
            Background = Brushes.White;
        }

        public Window Owner { get; set; }
        public WindowStartupLocation WindowStartupLocation { get; set; }
        public object Header { get; set; }
        public object Icon { get; set; }
        public bool HideMaximizeButton { get; set; }
        public bool HideMinimizeButton { get; set; }
        public ResizeMode ResizeMode { get; set; }

        public event EventHandler Deactivated;
        public event EventHandler<WindowPreviewClosedEventArgs> PreviewClosed;
        public event EventHandler<WindowClosedEventArgs> Closed;

        public void Show()
        {
            CreateHost().Show();
        }

        public void ShowDialog()
        {
            CreateHost().ShowDialog();
        }

        /// <summary>
        /// Does nothing on a window that is not shown.
        /// </summary>
        public void Close()
        {
            if (m_Host != null)
            {
                m_Host.Close();
            }
        }

        private Window CreateHost()
        {
            TextBlock headerText = Header as TextBlock;
            Window host = new Window
            {
                Owner = Owner,
                Title = headerText != null ? headerText.Text : Convert.ToString(Header),
                WindowStartupLocation = WindowStartupLocation,
                ResizeMode = ResizeMode,
                ShowInTaskbar = false,
                SizeToContent = SizeToContent.WidthAndHeight,
                // Long lines wrap rather than widen the window past this.
                MaxWidth = 800,
                Content = this,
            };

            host.Deactivated += (s, e) =>
            {
                if (m_Host != null && Deactivated != null)
                {
                    Deactivated(this, e);
                }
            };
            host.Closing += (s, e) =>
            {
                WindowPreviewClosedEventArgs args = new WindowPreviewClosedEventArgs();
                if (PreviewClosed != null)
                {
                    PreviewClosed(this, args);
                }

                e.Cancel = args.Cancel;

                // From here on the window is going, so a later Close() does nothing.
                if (!e.Cancel)
                {
                    m_Host = null;
                }
            };
            host.Closed += (s, e) =>
            {
                host.Content = null;
                if (Closed != null)
                {
                    Closed(this, new WindowClosedEventArgs());
                }
            };

            m_Host = host;
            return host;
        }
    }
}
