using System;
using System.Windows;
using System.Windows.Input;

namespace ZensaLix.CommandPlayer.Theme.Controls
{
    /// <summary>
    /// A window without the system frame. Its styles come from the theme's dictionary, merged into
    /// its Resources; a press on the header drags it.
    /// </summary>
    public class WindowBorderless : Window
    {
        public static readonly DependencyProperty ShowCaptionButtonsProperty = DependencyProperty.Register("ShowCaptionButtons", typeof(bool), typeof(WindowBorderless), new PropertyMetadata(true));

        public bool ShowCaptionButtons
        {
            get { return (bool)GetValue(ShowCaptionButtonsProperty); }
            set { SetValue(ShowCaptionButtonsProperty, value); }
        }

        public WindowBorderless()
        {
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/CommandPlayer.Theme;component/Themes/WindowBorderless.xaml") });

            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow(this)));
            // The one button maximizes, or restores a maximized window.
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, (s, e) =>
            {
                if (WindowState == WindowState.Maximized)
                    SystemCommands.RestoreWindow(this);
                else
                    SystemCommands.MaximizeWindow(this);
            }));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // The header is the caption buttons' strip and the application's header row below it.
            // Presses that a control of the header has taken never reach here, and a full screen
            // window, which hides the caption buttons, stays where it is.
            FrameworkElement captionButtons = GetTemplateChild("CaptionButtons") as FrameworkElement;
            double headerHeight = (double)FindResource("ApplicationHeaderHeight_Grid") + (captionButtons != null ? captionButtons.ActualHeight : 0);
            if (ShowCaptionButtons && e.GetPosition(this).Y < headerHeight)
            {
                DragMove();
            }
        }
    }
}
