/*
 * Drives the login screen through GameTest helpers, one test for each way in. Each test first
 * seeds Backend.Store where needed. It then types and clicks by UI path and waits for expected
 * text in the Screen dump. Console output is teed into mLog while the instance lives, and Dispose
 * restores the previous writer and resets FacebookStandIn. The refused-server test restarts the
 * shared backend on another game port and puts it back in a finally block.
 */
using System;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The ways in from the login screen: email login refused, sign up, resend the e-mail, forgot password, Facebook.</summary>
    public class WaysInTests : GameTest, IDisposable
    {
        /// <summary>
        /// Paths of panels created from prefabs; "(Clone)" is the suffix instantiated copies carry
        /// in the scene hierarchy.
        /// </summary>
        const string ALERT = "UILoading/AlertPanel(Clone)/";
        const string REGISTER = "UI/RegisterPanel(Clone)/";
        const string ALPHA = "UILoading/AlphaTestPanel(Clone)/";

        /// <summary>
        /// Static, so every test in a run shares one address, while the random eight-character hex
        /// suffix changes it between runs. Prefixes such as "resend-" and "known-" keep the other
        /// tests' accounts apart from the sign-up one.
        /// </summary>
        static readonly string Email = "way" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

        readonly TextWriter mOut;
        readonly StringWriter mLog = new StringWriter();

        /// <summary>
        /// xUnit builds a new instance for each test, so the tee is installed before each test and
        /// removed by Dispose after it.
        /// </summary>
        public WaysInTests()
        {
            mOut = Console.Out;
            // mLog gathers what the game writes to the console; a Facebook test later searches it
            // for "Exception:".
            Console.SetOut(new Tee(mOut, mLog));
        }

        void OpenLogin()
        {
            Start();
            // Gives the game up to 20 seconds to create the login button.
            WaitFor(() => EngineHost.Find(LOGIN + "PreLoginButton/LoginButton") != null, 20f, "the login screen");
        }

        static void CloseAlert()
        {
            Click(ALERT + "ButtonGroup/Ok/Button");
            // Half a second for the alert to close before the next input.
            Wait(0.5f);
        }

        public void Dispose()
        {
            Console.SetOut(mOut);
            // Clears the id and resets FacebookStandIn after every test, including the tests that
            // never set it.
            FacebookStandIn.StandInUserId = null;
            FacebookStandIn.Reset();
        }

        [Fact]
        public void LoginWithoutAPasswordShowsTheBackendsRefusalAndLetsThePersonTryAgain()
        {
            OpenLogin();
            Type(LOGIN + "PreLogin/UsernameInputField", "nopass@example.com");
            Click(LOGIN + "PreLoginButton/LoginButton");
            // Only the username is typed, so this attempt must be refused with the backend's
            // message and the channel panel must not appear.
            WaitForScreen("Please enter your password");
            Assert.DoesNotContain("ChannelPanel(Clone)", Screen);

            CloseAlert();
            // The username typed earlier stays in its field, so adding the password is enough for
            // the second attempt to reach the channel choice.
            Type(LOGIN + "PreLogin/PasswordInputField", "secret");
            Click(LOGIN + "PreLoginButton/LoginButton");
            WaitForScreen("ChannelChoice(Clone)");
        }

        [Fact]
        public void AGameServerThatRefusesTheConnectionLetsThePersonTryAgain()
        {
            // The data folder lies two levels above this source file's directory, then
            // 002_Game/data; it is needed to start the backend again.
            string data = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "002_Game", "data");
            Backend.Stop();
            // Restarting the backend with its game port moved makes the game connection fail after
            // login.
            Backend.GamePort = 13001;
            Backend.Start(data);
            try
            {
                OpenLogin();
                Type(LOGIN + "PreLogin/UsernameInputField", "refused@example.com");
                Type(LOGIN + "PreLogin/PasswordInputField", "secret");
                Click(LOGIN + "PreLoginButton/LoginButton");
                WaitForScreen("ไม่สามารถเชื่อมต่อกับเซิฟเวอร์ได้");
                CloseAlert();
                Assert.DoesNotContain("AlertPanel(Clone)", Screen);
                // The same alert must come back on a second try, which shows the login screen is
                // still usable after a refused connection.
                Click(LOGIN + "PreLoginButton/LoginButton");
                WaitForScreen("ไม่สามารถเชื่อมต่อกับเซิฟเวอร์ได้");
            }
            finally
            {
                // Runs even when an assertion failed, so later tests find the backend on 13000
                // again.
                Backend.Stop();
                Backend.GamePort = 13000;
                Backend.Start(data);
            }
        }

        /// <summary>
        /// CallerFilePath makes the language fill the default with the calling source file's path,
        /// so this returns where this test file lives.
        /// </summary>
        static string ThisFile([System.Runtime.CompilerServices.CallerFilePath] string file = "") { return file; }

        [Fact]
        public void SignUpShowsTheBackendsAnswerAndClosesTheForm()
        {
            OpenLogin();
            Click(LOGIN + "PreRegisterButton/RegisterButton");
            Type(REGISTER + "EmailTextfield/Input", Email);
            Type(REGISTER + "PasswordTextfield/Input", "pw");
            Type(REGISTER + "ConfirmPasswordTextfield/Input", "pw");
            Click(REGISTER + "ConfirmButton");
            WaitForScreen("A confirmation e-mail was sent to " + Email);
            // The confirmation names the address, and the store must now hold it as registered.
            Assert.True(Backend.Store.IsRegistered(Email));

            CloseAlert();
            // Closing the alert also closes the sign-up form.
            Assert.DoesNotContain("RegisterPanel(Clone)", Screen);

            // Signing up a second time with the same address is refused as already registered.
            Click(LOGIN + "PreRegisterButton/RegisterButton");
            Type(REGISTER + "EmailTextfield/Input", Email);
            Type(REGISTER + "PasswordTextfield/Input", "pw");
            Type(REGISTER + "ConfirmPasswordTextfield/Input", "pw");
            Click(REGISTER + "ConfirmButton");
            WaitForScreen("is already registered");
        }

        [Fact]
        public void ResendTheEmailFromTheSignUpForm()
        {
            // The account is put in the store first, so the resend request finds it.
            Backend.Store.Register("resend-" + Email);
            OpenLogin();
            Click(LOGIN + "PreRegisterButton/RegisterButton");
            Click(REGISTER + "ResendEmailButton");
            Type("UI/ResendEmailPanel(Clone)/EmailTextfield/Input", "resend-" + Email);
            Click("UI/ResendEmailPanel(Clone)/ConfirmButton");
            WaitForScreen("The confirmation e-mail was sent again to resend-" + Email);
            CloseAlert();
            Assert.DoesNotContain("ResendEmailPanel(Clone)", Screen);
        }

        [Fact]
        public void ForgotPasswordIsRefusedForAnUnknownEmailAndSentForAKnownOne()
        {
            // Only the known- address goes into the store; the unknown- one never does, so the
            // first request must be refused.
            Backend.Store.SignIn("known-" + Email);
            OpenLogin();
            Click(LOGIN + "PreForgotPasswordButton/ForgotPasswordButton");
            Type("UI/ForgotPasswordPanel(Clone)/EmailTextfield/Input", "unknown-" + Email);
            Click("UI/ForgotPasswordPanel(Clone)/ConfirmButton");
            WaitForScreen("No account uses the email unknown-" + Email);
            // The alert's title is checked as well as its body text.
            Assert.Equal("ผิดพลาด", EngineHost.Find(ALERT + "TitleText").GetComponent<UnityEngine.UI.Text>().text);

            CloseAlert();
            Type("UI/ForgotPasswordPanel(Clone)/EmailTextfield/Input", "known-" + Email);
            Click("UI/ForgotPasswordPanel(Clone)/ConfirmButton");
            WaitForScreen("A password reset e-mail was sent to known-" + Email);
        }

        [Fact]
        public void FacebookLoginOfANewAccountAsksForTheAlphaCodeAndEveryCodeIsRefused()
        {
            // A fresh id for each run, so the backend has no Facebook account for it yet.
            string fbId = "fb-new-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            FacebookStandIn.StandInUserId = fbId;
            FacebookStandIn.Reset();
            OpenLogin();
            Click(LOGIN + "PreFBLoginButton/FBLoginButton");
            WaitForScreen("AlphaTestPanel(Clone)");

            // The code is refused: the id stays unregistered, the alpha panel stays open, and no
            // exception text reaches the console.
            Type(ALPHA + "LayoutGroup/AlphaTestCodeTextfield/Input", "ALPHA-2015");
            Click(ALPHA + "ConfirmButton");
            WaitForScreen("Invalid alpha code");
            Assert.False(Backend.Store.IsFacebookRegistered(fbId));
            Assert.DoesNotContain("ChannelPanel(Clone)", Screen);
            Assert.Contains("AlphaTestPanel(Clone)", Screen);
            Assert.DoesNotContain("Exception:", mLog.ToString());
        }

        [Fact]
        public void FacebookLoginOfAKnownAccountReachesTheChannelScreen()
        {
            string fbId = "fb-known-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Registered before login, so this Facebook login skips the alpha panel and goes
            // straight to the channel choice.
            Backend.Store.RegisterFacebook(fbId);
            FacebookStandIn.StandInUserId = fbId;
            FacebookStandIn.Reset();
            OpenLogin();
            Click(LOGIN + "PreFBLoginButton/FBLoginButton");
            WaitForScreen("ChannelChoice(Clone)");
            Assert.DoesNotContain("AlphaTestPanel(Clone)", Screen);
        }
    }
}
