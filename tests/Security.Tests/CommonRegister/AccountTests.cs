/*
 * Runs the account flows (sign-up, logon, password reset and account info) against a StandInServer
 * on a free loopback port, and checks ViewHelper's input rules. Each test instance has its own
 * server, log and random e-mail address, and points the static
 * ResourceDictionaryHelper.ProductInfo at its server. Sign-up and reset read the six-digit code
 * from the server's log. Operations that end asynchronously go through Run, which waits for
 * ViewDataBase.OperateEnded. The shared LogonAccountViewModel's UserInfo is emptied when each test
 * starts and ends.
 */
using CommonRegister.Enums;
using CommonRegister.Helpers;
using CommonRegister.HelpersInternal;
using CommonRegister.Models;
using CommonRegister.ViewModels;
using CommonRegister.ViewModels.NewRegister;
using Server;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Security.Tests.Account
{
    /// <summary>
    /// The account jobs against the stand-in server, through the view models as the views call
    /// them; asynchronous results are read where the views get them (ViewDataBase.OperateEnded).
    /// </summary>
    public class AccountTests : IDisposable
    {
        /// <summary>
        /// Meets the password rules checked below: nine characters, with both letters and digits.
        /// </summary>
        private const string Password = "Passw0rd1";
        /// <summary>
        /// Collects the server's output; the server writes to it only through the synchronized
        /// wrapper made in the constructor, because it writes from its own threads.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();
        private readonly StandInServer _server;
        /// <summary>
        /// A new address per instance, so no test's account clashes with another's.
        /// </summary>
        private readonly string _email = Guid.NewGuid().ToString("N") + "@example.com";

        public AccountTests()
        {
            int port = FreePort();
            _server = new StandInServer(TextWriter.Synchronized(_log));
            _server.Start(port, ".");
            // ProductInfo is static, so every test replaces all of it, which also undoes a test
            // that changed ApiUrl.
            ResourceDictionaryHelper.ProductInfo = new ProductInfo { ProductID = 7, ApiUrl = "http://127.0.0.1:" + port, ClientID = "id", ClientSecret = "secret" };
            // The logon view model is one shared instance, so a user left over from an earlier
            // test would otherwise be seen.
            LogonAccountViewModel.Instance.ViewData.UserInfo = null;
        }

        public void Dispose()
        {
            // Logon clears UserInfo after any result but Success; the tests call its work only.
            LogonAccountViewModel.Instance.ViewData.UserInfo = null;
            _server.Stop();
        }

        /// <summary>
        /// LogonByPassword is the work that Logon runs off the UI thread; Logon itself cannot run
        /// here, as it names a WPF type. For any result but Success, Logon clears UserInfo.
        /// </summary>
        [Fact]
        public void LogonWithSignedUpAccount_GetsToken_ButLicenceCheckRefuses()
        {
            SignUp();
            var registered = false;
            Action<DllWrapper.Register.RegisterResult, RegisterInfoModel> changed = (result, info) => registered = true;
            // RegisterStateChangedAction is a static event, so the handler is removed in finally
            // even when the assert fails.
            CommonUrlAction.RegisterStateChangedAction += changed;
            try
            {
                Assert.Equal((int)EnumResultType.ExpireOrNotRegister, LogonAccountViewModel.Instance.LogonByPassword(_email, Password));
            }
            finally
            {
                CommonUrlAction.RegisterStateChangedAction -= changed;
            }
            // The logon still stores a token although the licence check refuses the account.
            Assert.False(string.IsNullOrEmpty(LogonAccountViewModel.Instance.ViewData.UserInfo?.access_token));
            Assert.False(registered);
        }

        [Theory]
        [InlineData(false, "Wr0ngPassword", EnumResultType.EmailPwdInputError)]
        [InlineData(true, Password, EnumResultType.NetworkError)]
        public void LogonFails_WithResultCode(bool serverDown, string password, EnumResultType expected)
        {
            SignUp();
            if (serverDown)
            {
                // Nothing listens on a new free port, so the request fails and the result is
                // NetworkError.
                ResourceDictionaryHelper.ProductInfo.ApiUrl = "http://127.0.0.1:" + FreePort();
            }
            Assert.Equal((int)expected, LogonAccountViewModel.Instance.LogonByPassword(_email, password));
            // The constructor set UserInfo to null, and a failed logon leaves it that way.
            Assert.Null(LogonAccountViewModel.Instance.ViewData.UserInfo);
        }

        [Fact]
        public void ResetPassword_WithEmailedCode_ReplacesThePassword()
        {
            SignUp();
            var vm = new ResetAccountPasswordViewModel();
            // Asks the server to e-mail a code; LastCode then reads it from the log.
            Assert.Equal(EnumResultType.Success, Run(() => vm.GetVertifyCode(_email)).ResultType);
            var data = Run(() => vm.DoAction(_email, LastCode(), "N3wPassword"));

            // A reset is reported as the ChangePassword operation.
            Assert.Equal(EnumCommonRegisterOperateType.ChangePassword, data.CurrentOperate);
            Assert.Equal(EnumResultType.Success, data.ResultType);
            // The old password is now rejected as wrong input, while the new one gets as far as
            // the licence check.
            Assert.Equal((int)EnumResultType.EmailPwdInputError, LogonAccountViewModel.Instance.LogonByPassword(_email, Password));
            Assert.Equal((int)EnumResultType.ExpireOrNotRegister, LogonAccountViewModel.Instance.LogonByPassword(_email, "N3wPassword"));
        }

        [Fact]
        public void AccountInfo_OfLoggedOnAccount_HasNoLicence()
        {
            SignUp();
            LogonAccountViewModel.Instance.LogonByPassword(_email, Password);
            var vm = new AccountInfoViewModel();
            // Needs the logon above to have filled UserInfo, or reading access_token would throw.
            Run(() => vm.GetZendeLioPermissions(LogonAccountViewModel.Instance.ViewData.UserInfo.access_token));

            // None is the result on which AccountInfoView shows the account.
            Assert.Equal(EnumResultType.None, vm.ViewData.ResultType);
            Assert.Empty(vm.ViewData.ZendeLioPermissions);
        }

        [Theory]
        [InlineData("", EnumResultType.EmailEmpty)]
        [InlineData("user@example", EnumResultType.EmailInputError)]
        [InlineData("us er@example.com", EnumResultType.EmailInputError)]
        [InlineData("user@example.com", EnumResultType.Success)]
        public void CheckEmail(string email, EnumResultType expected)
        {
            // The checks return int codes, so each expected enum value is cast before comparing.
            Assert.Equal((int)expected, ViewHelper.CheckEmail(email));
        }

        [Theory]
        [InlineData("", "", EnumResultType.PasswordEmpty)]
        [InlineData("abcdefgh", "", EnumResultType.PasswordInputError)]
        [InlineData("12345678", "", EnumResultType.PasswordInputError)]
        [InlineData("abc1234", "", EnumResultType.PasswordInputError)]
        [InlineData("abc123456789012345678", "", EnumResultType.PasswordInputError)]
        [InlineData("Ab1@x.io", "ab1@x.io", EnumResultType.PasswordEqualsEmail)]
        [InlineData("oi.x@1ba", "ab1@x.io", EnumResultType.PasswordInverseEmail)]
        [InlineData("abc12345", "ab1@x.io", EnumResultType.Success)]
        [InlineData("abcdefghij1234567890", "", EnumResultType.Success)]
        public void CheckPassword(string password, string email, EnumResultType expected)
        {
            Assert.Equal((int)expected, ViewHelper.CheckPassword(password, email));
        }

        /// <summary>
        /// Exactly six digits, and a leading zero is allowed.
        /// </summary>
        [Theory]
        [InlineData("", EnumResultType.CodeEmpty)]
        [InlineData("12a456", EnumResultType.CodeInputError)]
        [InlineData("12345", EnumResultType.CodeInputError)]
        [InlineData("1234567", EnumResultType.CodeInputError)]
        [InlineData("012345", EnumResultType.Success)]
        public void CheckCode(string code, EnumResultType expected)
        {
            Assert.Equal((int)expected, ViewHelper.CheckCode(code));
        }

        /// <summary>
        /// Both steps must succeed: getting the code, then signing up with it.
        /// </summary>
        private void SignUp()
        {
            var vm = new SignupAccountViewModel();
            Assert.Equal(EnumResultType.Success, Run(() => vm.GetVertifyCode(_email)).ResultType);
            Assert.Equal(EnumResultType.Success, Run(() => vm.DoAction(_email, LastCode(), Password)).ResultType);
        }

        /// <summary>
        /// The stand-in server writes each e-mailed code to its log.
        /// </summary>
        private string LastCode()
        {
            // Each e-mailed code is appended to the log, so the last match is the newest; with no
            // match at all the indexer throws.
            var codes = Regex.Matches(_log.ToString(), "verification code (\\d{6})");
            return codes[codes.Count - 1].Groups[1].Value;
        }

        /// <summary>
        /// Starts an operation and waits for its result.
        /// </summary>
        private static ViewDataBase Run(Action start)
        {
            var done = new TaskCompletionSource<ViewDataBase>();
            // TrySetResult keeps the first end reported; a second end is ignored instead of
            // throwing.
            Action<EnumCommonRegisterOperateType, ViewDataBase> ended = (operate, data) => done.TrySetResult(data);
            // Subscribed before start, so an operation that ends at once is not missed.
            ViewDataBase.OperateEnded += ended;
            try
            {
                start();
                // After 30 seconds the test fails instead of hanging.
                Assert.True(done.Task.Wait(30000));
                return done.Task.Result;
            }
            finally
            {
                // OperateEnded is static, so each Run removes its own handler.
                ViewDataBase.OperateEnded -= ended;
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port, and the listener is stopped again so that
            // the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
