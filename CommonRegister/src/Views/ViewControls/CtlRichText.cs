/*
 * A Run that holds a phrase in DecorationText and runs its ICommand when clicked with the left
 * mouse button. On Loaded it hooks the click handler and, unless Text is bound, copies
 * DecorationText into Text. A change to DecorationText raises DecorationTextChangedEvent, which
 * CtlRichTextBlock uses to rebuild its inlines. That block also writes StartIndex and Length to
 * record where the phrase lies in its text, and it holds these runs in a RichTextCollection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace CommonRegister.Views.ViewControls
{
    public class CtlRichText : Run, ICommandSource
    {
        public int StartIndex
        {
            get; set;
        }
        public int Length
        {
            get; set;
        }

        public event EventHandler DecorationTextChangedEvent;

        public CtlRichText()
        {
            Loaded -= RichText_Loaded;
            Loaded += RichText_Loaded;
        }

        private void RichText_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once. Removing the handler before adding it keeps one
            // subscription, so one click runs the command once.
            MouseLeftButtonDown -= RichText_MouseLeftButtonDown;
            MouseLeftButtonDown += RichText_MouseLeftButtonDown;

            // When Text is bound, the binding is left in place. Otherwise Text is set from
            // DecorationText each time Loaded fires, and changes to DecorationText between loads
            // are not copied.
            var bind = BindingOperations.GetBinding(this, TextProperty);
            if (bind == null)
            {
                Text = this.DecorationText;
            }
        }

        private void RichText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With no Command, or one that cannot execute, a click does nothing here, and MouseDown
            // handlers set in XAML still fire.
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// Turns a null value into "", so DecorationText never returns null.
        /// </summary>
        private static object CoerceText(DependencyObject d, object baseValue)
        {
            return baseValue ?? string.Empty;
        }

        /// <summary>
        /// Raised after coercion for each change of value.
        /// </summary>
        private static void OnDecorationTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CtlRichText richText = d as CtlRichText;
            if (richText != null)
            {
                richText.DecorationTextChangedEvent?.Invoke(d,new EventArgs());
            }
        }

        /// <summary>
        /// Defaults to "" and binds two-way unless a binding states otherwise.
        /// </summary>
        public static readonly DependencyProperty DecorationTextProperty =
            DependencyProperty.Register("DecorationText", typeof(string), typeof(CtlRichText),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDecorationTextChanged, CoerceText));

        public string DecorationText
        {
            get { return (string)GetValue(DecorationTextProperty); }
            set { SetValue(DecorationTextProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CtlRichText),
                new FrameworkPropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(CtlRichText),
                new FrameworkPropertyMetadata((object)null));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(CtlRichText),
                new FrameworkPropertyMetadata((object)null));

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

    }

    public class RichTextCollection : ObservableCollection<CtlRichText>
    { }
}
