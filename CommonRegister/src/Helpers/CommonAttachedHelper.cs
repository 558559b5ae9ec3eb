/*
 * Registers two attached brush properties that any element can carry, both unset by default. They
 * are read and written through the Get/Set pairs that WPF expects for attached properties used in
 * XAML.
 */
using System.Windows;
using System.Windows.Media;

namespace CommonRegister.Helpers
{
    /// <summary>
    /// Attached brushes for the disabled state of an input: its border (DisableBrush) and its
    /// text (ForeDisableBrush).
    /// </summary>
    static class CommonAttachedHelper
    {
        /// <summary>
        /// Default null, so an element with no brush set reads null from GetDisableBrush.
        /// </summary>
        public static readonly DependencyProperty DisableBrushProperty =
            DependencyProperty.RegisterAttached("DisableBrush", typeof(Brush), typeof(CommonAttachedHelper), new PropertyMetadata(null));

        public static readonly DependencyProperty ForeDisableBrushProperty =
            DependencyProperty.RegisterAttached("ForeDisableBrush", typeof(Brush), typeof(CommonAttachedHelper), new PropertyMetadata(null));

        public static Brush GetDisableBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(DisableBrushProperty);
        }

        public static void SetDisableBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(DisableBrushProperty, value);
        }

        /// <summary>
        /// Registration limits stored values to Brush, so the cast yields a brush or null.
        /// </summary>
        public static Brush GetForeDisableBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ForeDisableBrushProperty);
        }

        public static void SetForeDisableBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(ForeDisableBrushProperty, value);
        }
    }
}
