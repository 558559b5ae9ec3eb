using CommonRegister.Enums;
using CommonRegister.Helpers;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace CommonRegister.HelpersInternal
{
    /// <summary>
    /// The input rules (e-mail, password, code) and the view plumbing: texts, error marks, brushes
    /// and the UI thread. The rules touch no WPF type.
    /// </summary>
    static class ViewHelper
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex PasswordRegex = new Regex(@"^(?=.*[A-Za-z])(?=.*[0-9]).{8,20}$");
        private static readonly Regex CodeRegex = new Regex(@"^[0-9]{6}$");

        internal static int CheckEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return (int)EnumResultType.EmailEmpty;
            }
            if (!EmailRegex.IsMatch(email))
            {
                return (int)EnumResultType.EmailInputError;
            }
            return (int)EnumResultType.Success;
        }

        /// <summary>
        /// 8 to 20 characters with at least one letter and one digit; with an e-mail given, the
        /// password may be neither the e-mail nor the e-mail backwards.
        /// </summary>
        internal static int CheckPassword(string password, string email)
        {
            if (string.IsNullOrEmpty(password))
            {
                return (int)EnumResultType.PasswordEmpty;
            }
            if (!PasswordRegex.IsMatch(password))
            {
                return (int)EnumResultType.PasswordInputError;
            }
            if (!string.IsNullOrEmpty(email))
            {
                if (string.Equals(password, email, StringComparison.OrdinalIgnoreCase))
                {
                    return (int)EnumResultType.PasswordEqualsEmail;
                }
                if (string.Equals(password, new string(email.Reverse().ToArray()), StringComparison.OrdinalIgnoreCase))
                {
                    return (int)EnumResultType.PasswordInverseEmail;
                }
            }
            return (int)EnumResultType.Success;
        }

        /// <summary>
        /// The e-mailed code: six digits.
        /// </summary>
        internal static int CheckCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return (int)EnumResultType.CodeEmpty;
            }
            if (!CodeRegex.IsMatch(code))
            {
                return (int)EnumResultType.CodeInputError;
            }
            return (int)EnumResultType.Success;
        }

        internal static void UIThreadBeginInvoke(Action action, DispatcherPriority priority)
        {
            Application.Current.Dispatcher.BeginInvoke(action, priority);
        }

        internal static Brush GetOpacityBrush(Brush brush, double opacity)
        {
            var clone = brush.Clone();
            clone.Opacity = opacity;
            return clone;
        }

        /// <summary>
        /// A ComRg_* text of the loaded language dictionary; "" when it has none.
        /// </summary>
        internal static string GetResource(string key)
        {
            return Application.Current?.TryFindResource(key) as string ?? "";
        }

        /// <summary>
        /// The text of a result. With include, only a result among list (any result when list
        /// is empty) has one; without it, only a result not among list. Success and None have none.
        /// </summary>
        internal static string GetErrorString(EnumResultType result, bool include = true, params EnumResultType[] list)
        {
            if (result == EnumResultType.Success || result == EnumResultType.None)
            {
                return "";
            }
            bool listed = list.Length == 0 || list.Contains(result);
            if (include != listed)
            {
                return "";
            }
            return GetResource("ComRg_Text_Error_" + result);
        }

        internal static void ReSetErrorState(Control ctl, TextBlock errorText, TextBlock serverErrorText = null)
        {
            errorText.Text = "";
            if (serverErrorText != null)
            {
                serverErrorText.Text = "";
            }
            ctl.BorderBrush = GetOpacityBrush(ResourceDictionaryHelper.TextBrush, 0.3);
        }

        /// <summary>
        /// Shows the result's text under the control and marks its border, or clears both when
        /// GetErrorString gives no text for it.
        /// </summary>
        internal static void SetErrorState(Control ctl, TextBlock errorText, EnumResultType result, bool include, params EnumResultType[] list)
        {
            var text = GetErrorString(result, include, list);
            if (text == "")
            {
                ReSetErrorState(ctl, errorText);
                return;
            }
            errorText.Text = text;
            errorText.Foreground = Brushes.Red;
            ctl.BorderBrush = Brushes.Red;
        }
    }
}
