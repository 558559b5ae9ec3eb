/*
 * Extends the stock button with a dependency property and a content template built in code. Any
 * content is drawn beside a small dashed ring whose visibility follows ButtonImageVisibility:
 * Visible shows the ring, and Collapsed hides it and frees its space.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CommonRegister.Controls
{
    /// <summary>
    /// A button that shows a busy ring before its content while ButtonImageVisibility is Visible.
    /// </summary>
    public class LogonImageButton : Button
    {
        /// <summary>
        /// Default Collapsed, so a new button shows only its content until the property is set.
        /// </summary>
        public static readonly DependencyProperty ButtonImageVisibilityProperty =
            DependencyProperty.Register("ButtonImageVisibility", typeof(Visibility), typeof(LogonImageButton), new PropertyMetadata(Visibility.Collapsed));

        public Visibility ButtonImageVisibility
        {
            get { return (Visibility)GetValue(ButtonImageVisibilityProperty); }
            set { SetValue(ButtonImageVisibilityProperty, value); }
        }

        public LogonImageButton()
        {
            // The ring sits first in a horizontal panel, with 6 units of right margin between it
            // and the content.
            var ring = new FrameworkElementFactory(typeof(Ellipse));
            ring.SetValue(WidthProperty, 12.0);
            ring.SetValue(HeightProperty, 12.0);
            ring.SetValue(MarginProperty, new Thickness(0, 0, 6, 0));
            ring.SetValue(Shape.StrokeProperty, Brushes.Gray);
            ring.SetValue(Shape.StrokeThicknessProperty, 2.0);
            ring.SetValue(Shape.StrokeDashArrayProperty, new DoubleCollection { 2, 1 });
            // Found by walking up to the nearest LogonImageButton, since inside the template the
            // data context is the content, not the button.
            ring.SetBinding(VisibilityProperty, new Binding("ButtonImageVisibility") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(LogonImageButton), 1) });
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding());
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(ring);
            panel.AppendChild(content);
            // Assigning ContentTemplate anywhere else replaces this whole tree, and the ring with
            // it.
            ContentTemplate = new DataTemplate { VisualTree = panel };
        }
    }
}
