/*
 * A Run that acts as an ICommandSource: a left mouse press executes Command with CommandParameter
 * when CanExecute allows. Setting DecorationText copies it into the run's Text unless Text is
 * bound, and raises DecorationTextChangedEvent so listeners can react to the new phrase.
 * StartIndex and Length are plain properties that hold the phrase's position. RichTextCollection
 * is the list type that holds these phrases.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace ReibootForAndroid.Controls
{
    /// <summary>
    /// A phrase of a RichTextBlock: DecorationText is looked for in the block's Text and shown as
    /// this run; a left click runs Command with CommandParameter (the link phrases bind it).
    /// </summary>
    public class RichText : Run, ICommandSource
    {
        /// <summary>
        /// Set by RichTextBlock from where the phrase stands in its Text.
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// Plain property without change notification; setting it updates nothing by itself.
        /// </summary>
        public int Length { get; set; }

        public event EventHandler DecorationTextChangedEvent;

        public RichText()
        {
            MouseLeftButtonDown += RichText_MouseLeftButtonDown;
        }

        private void RichText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // CanExecute is asked on each press; a null Command or a false answer leaves the press
            // without effect.
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// The run shows its phrase unless its Text is bound.
        /// </summary>
        private static void OnDecorationTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichText richText = (RichText)d;
            // Assigning Text would override a binding, so a bound run keeps its bound text and
            // only DecorationText changes.
            if (BindingOperations.GetBinding(richText, TextProperty) == null)
            {
                richText.Text = (string)e.NewValue;
            }
            // Raised even when Text is bound, so listeners learn of every new phrase.
            richText.DecorationTextChangedEvent?.Invoke(d, EventArgs.Empty);
        }

        /// <summary>
        /// Defaults to an empty string; the callback runs only when the value actually changes, so
        /// setting the same phrase twice raises no event.
        /// </summary>
        public static readonly DependencyProperty DecorationTextProperty =
            DependencyProperty.Register("DecorationText", typeof(string), typeof(RichText),
                new FrameworkPropertyMetadata(string.Empty, OnDecorationTextChanged));

        public string DecorationText
        {
            get { return (string)GetValue(DecorationTextProperty); }
            set { SetValue(DecorationTextProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(RichText));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(RichText));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(RichText));

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }
    }

    /// <summary>
    /// A non-generic subclass so the collection can be created in XAML.
    /// </summary>
    public class RichTextCollection : ObservableCollection<RichText>
    {
    }
}
