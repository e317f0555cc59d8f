using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Command.UI.Localization;

namespace Command.UI.Controls
{
    /// <summary>
    /// A panel shown over a grid of the window: its title, its body and a close button, in a box
    /// on a shade that covers the whole grid. Closing it removes it from its parent.
    /// </summary>
    public class Dialog : UserControl
    {
        private readonly TextBlock m_Title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 8) };
        private readonly ContentPresenter m_Body = new ContentPresenter();

        public Dialog()
        {
            Button close = new Button { Content = Strings.Dialog_Close, MinWidth = 80, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (s, e) => Close();

            DockPanel box = new DockPanel();
            DockPanel.SetDock(m_Title, Dock.Top);
            DockPanel.SetDock(close, Dock.Bottom);
            box.Children.Add(m_Title);
            box.Children.Add(close);
            box.Children.Add(m_Body);

            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
            Content = new Border
            {
                Background = Brushes.White,
                Padding = new Thickness(16),
                MinWidth = 300,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Child = box,
            };
        }

        public string Title
        {
            get { return m_Title.Text; }
            set { m_Title.Text = value; }
        }

        /// <summary>
        /// What the dialog shows between its title and its close button.
        /// </summary>
        public object Body
        {
            get { return m_Body.Content; }
            set { m_Body.Content = value; }
        }

        /// <summary>
        /// Called once the dialog is in its grid. The shade then spans every row, and the box
        /// stays in the middle.
        /// </summary>
        public void Show()
        {
            Grid grid = Parent as Grid;
            if (grid != null)
            {
                Grid.SetRowSpan(this, Math.Max(1, grid.RowDefinitions.Count));
            }

            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
        }

        public void Close()
        {
            Panel parent = Parent as Panel;
            if (parent != null)
            {
                parent.Children.Remove(this);
            }
        }
    }
}
