/*
 * Drives the login screen. Init hooks the buttons, listens on bGame for the server's CONNECT and
 * NOTICE commands and fills the fields from saved config. A login click locks the UI and asks
 * cServer to log in. A failed reply shows an alert, unlocks the UI and allows another attempt. A
 * successful NOTICE slides the controls away, saves the remember choice and stores an Account with
 * the crystal count. Once the loading overlay has faded in, it creates the channel scene. The
 * email and back buttons swap layouts with iTween and shift LogoPanel to match, and Destroy
 * removes the bGame listeners.
 */
using BaseGame;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Service;

namespace Game.GameBundle.UI
{
    public class LoginPanel : BaseUIPanel
    {
        #region ClassMember
        public GameBundle bGame;
        public ServerController cServer;
        public SceneController cScene;

        /// <summary>
        /// The Pre and Post GameObjects that have no Button act as position markers: tweens move
        /// the real buttons onto their world positions.
        /// </summary>
        [UIPath("PreLogin")]
        private GameObject mPreLogin;  
        [UIPath("PreLoginPosition")]
        private GameObject mPreLoginPosition;   
        [UIPath("PreLogin/UsernameInputField")]
        private InputField mUsername;
        [UIPath("PreLogin/RememberPasswordToggle")]
        private Toggle mUsernameRemember;
        [UIPath("PreLogin/PasswordInputField")]
        private InputField mPassword;
        [UIPath("PreLoginButton")]
        private GameObject mLogin;
        [UIPath("PreRegisterButton")]
        private GameObject mSignUp;
        [UIPath("PreForgotPasswordButton")]
        private GameObject mForgetPassword;
        /// <summary>
        /// Same object as mLogin; OnEmailLogin uses it as the target position for the login button,
        /// which is its own child.
        /// </summary>
        [UIPath("PreLoginButton")]
        private GameObject mLoginGameObject;
        [UIPath("PreLoginButton/LoginButton")]
        private Button mLoginButton;
        [UIPath("PreRegisterButton")]
        private GameObject mSignUpGameObject;
        [UIPath("PreRegisterButton/RegisterButton")]
        private Button mSignUpButton;
        [UIPath("PreForgotPasswordButton")]
        private GameObject mForgetPasswordGameObject;
        [UIPath("PreForgotPasswordButton/ForgotPasswordButton")]
        private Button mForgetPasswordButton;
        [UIPath("PreFBLoginButton")]
        private GameObject mFBLogin;
        [UIPath("PreFBLoginButton/FBLoginButton")]
        private Button mFBLoginButton;
        [UIPath("PreEmailLoginButton")]
        private GameObject mEmailLogin;
        [UIPath("PreEmailLoginButton/EmailLoginButton")]
        private Button mEmailLoginButton;
        [UIPath("PreLogin/BackButton")]
        private Button mBackButton;
        [UIPath("PostLogin")]
        private GameObject mPostLogin;
        [UIPath("PostLoginButton")]
        private GameObject mPostLoginButton;
        [UIPath("PostRegisterButton")]
        private GameObject mPostSignUpButton;
        [UIPath("PostForgotPasswordButton")]
        private GameObject mPostForgetPasswordButton;
        [UIPath("PostFBLoginButton")]
        private GameObject mPostFBLoginButton;
        [UIPath("PostEmailLoginButton")]
        private GameObject mPostEmailLoginButton;


        private float mDeleyTime;
        /// <summary>
        /// True while a login request may be sent; it is cleared when one is sent and set again
        /// only by a failure reply, so repeated clicks do not send twice.
        /// </summary>
        private bool mNotLogin;
        #endregion 

        public LoginPanel()
        {
            
        }

        public override void Init(object[] arguments)
        {
            mNotLogin = true;
            mLoginButton.onClick.AddListener(OnLogin);
            mSignUpButton.onClick.AddListener(OnSignUp);
            mForgetPasswordButton.onClick.AddListener(OnForgetPassword);
            mFBLoginButton.onClick.AddListener(OnFBLogin);
            mEmailLoginButton.onClick.AddListener(OnEmailLogin);
            mBackButton.onClick.AddListener(OnBack);
            // NOTICE is handled as the login result; both listeners are removed in Destroy.
            bGame.AddListener((int)CommandName.CONNECT, OnServerConnect);
            bGame.AddListener((int)CommandName.NOTICE, OnServerLogin);
            // Each saved value is applied only if present, so without saved config the fields keep
            // their scene values.
            if (Service.SystemResource.Instance.HasConfig("email"))
            {
                mUsername.text = Service.SystemResource.Instance.GetConfigString("email");
            }
            if (Service.SystemResource.Instance.HasConfig("email_remember"))
            {
                mUsernameRemember.isOn = Service.SystemResource.Instance.GetConfigBool("email_remember");
            }
            if (Service.SystemResource.Instance.HasConfig("password"))
            {
                mPassword.text = Service.SystemResource.Instance.GetConfigString("password");
            }
            SoundResource.Instance.LoadConfigSound();
        }

        private void OnLogin()
        {
            // The lock is released by OnServerConnect on failure or by OnServerLogin.
            Core.LockUI();
            if (mNotLogin)
            {
                mNotLogin = false;
                cServer.Login(mUsername.text, mPassword.text);
                SoundResource.Instance.OnSoundActive(1004);
            }           
            

        }

        private void OnSignUp()
        {
            GetPanel<RegisterPanel>().ShowModal();
        }

        private void OnFBLogin()
        {
            cServer.FBLogin();
        }

        private void OnEmailLogin()
        {
            // Switches to the email form: the social buttons move to their Post markers, the form
            // to PreLoginPosition and the three form buttons onto their Pre markers, each with its
            // own timing values, while the logo shifts aside.
            iTween.MoveTo(mFBLoginButton.gameObject,mPostFBLoginButton.transform.position, 1.4F, .1f);
            iTween.MoveTo(mEmailLoginButton.gameObject, mPostEmailLoginButton.transform.position, 1.4F, .1f);
            iTween.MoveTo(mPreLogin, mPreLoginPosition.transform.position, 2.5F, .25f);
            iTween.MoveTo(mLoginButton.gameObject, mLoginGameObject.transform.position, 1.4F, .5f);
            iTween.MoveTo(mSignUpButton.gameObject, mSignUpGameObject.transform.position, 1.8F, .5f);
            iTween.MoveTo(mForgetPasswordButton.gameObject, mForgetPasswordGameObject.transform.position, 2.2F, .5f);

            GetPanel<LogoPanel>().SetLoginEmail();
        }

        private void OnForgetPassword()
        {
            GetPanel<ForgotPasswordPanel>().ShowModal();
        }

        private void OnBack()
        {
            // Reverses OnEmailLogin and first closes any open register or forgot-password modal;
            // the form buttons go to Post markers and the social buttons return to their Pre
            // markers.
            GetPanel<RegisterPanel>().Hide();
            GetPanel<ForgotPasswordPanel>().Hide();
            iTween.MoveTo(mPreLogin,mPostLogin.transform.position,2.5F);
            iTween.MoveTo(mLoginButton.gameObject, mPostLoginButton.transform.position, 1.4F, .1f);
            iTween.MoveTo(mSignUpButton.gameObject, mPostSignUpButton.transform.position, 1.4F, .2f);
            iTween.MoveTo(mForgetPasswordButton.gameObject, mPostForgetPasswordButton.transform.position, 1.4F, .3f);
            iTween.MoveTo(mFBLoginButton.gameObject, mFBLogin.transform.position, 1.4F, .2f);
            iTween.MoveTo(mEmailLoginButton.gameObject, mEmailLogin.transform.position, 1.4F, .2f);

            GetPanel<LogoPanel>().SetLoginFirst();
        }

        public void OnMoveLogin()
        {
           
        }

        public void OnMoveIn()
        {
            // MoveFrom starts the two social buttons at their Post markers and animates them to
            // where they stand now.
            iTween.MoveFrom(mFBLoginButton.gameObject, mPostFBLoginButton.transform.position, 2.6F, .5f);
            iTween.MoveFrom(mEmailLoginButton.gameObject, mPostEmailLoginButton.transform.position, 2.6F, .5f);
        }

        /// <summary>
        /// Same as the back layout, except the social buttons also go to their Post markers, which
        /// clears the whole screen after a successful login.
        /// </summary>
        private void OnMoveOut()
        {
            iTween.MoveTo(mPreLogin, mPostLogin.transform.position, 2.5F);
            iTween.MoveTo(mLoginButton.gameObject, mPostLoginButton.transform.position, 1.4F, .1f);
            iTween.MoveTo(mSignUpButton.gameObject, mPostSignUpButton.transform.position, 1.4F, .2f);
            iTween.MoveTo(mForgetPasswordButton.gameObject, mPostForgetPasswordButton.transform.position, 1.4F, .3f);
            iTween.MoveTo(mFBLoginButton.gameObject, mPostFBLoginButton.transform.position, 1.4F, .1f);
            iTween.MoveTo(mEmailLoginButton.gameObject, mPostEmailLoginButton.transform.position, 1.4F, .1f);
        }

        private void OnServerConnect(int evt, params object[] arguments)
        {
            // arguments are [0] the success flag and [1] the error message when it failed; success
            // needs no action here because the login result arrives as NOTICE.
            bool success = (bool)arguments[0];
            if (!success)
            {
                mNotLogin = true;
                AlertPanel.AlertShow(3, "ผิดพลาด", (string)arguments[1],true,false);
                Core.UnLockUI();
                return;
            }
        }

        private void OnServerLogin(int evt,params object[] arguments)
        {
            // Unlocked before the branch so both outcomes release the UI.
            Core.UnLockUI();
            // arguments are [0] the success flag, [1] the error message and, on success, [2] the
            // crystal count as a boxed int.
            bool success = (bool)arguments[0];
            if (!success)
            {
                mNotLogin = true;
                AlertPanel.AlertShow(3, "ผิดพลาด", (string)arguments[1], true,false);
                return;
            }
            OnMoveOut();

            if (mUsernameRemember.isOn)
            {
                SystemResource.Instance.SetConfig("email", mUsername.text);
                SystemResource.Instance.SetConfig("password", mPassword.text);
                SystemResource.Instance.SetConfig("email_remember", mUsernameRemember.isOn);
            }
            else
            {
                SystemResource.Instance.SetConfig("email", "");
                SystemResource.Instance.SetConfig("password", "");
                SystemResource.Instance.SetConfig("email_remember", false);
            }
            SystemResource.Instance.SaveConfig();

            Account account = new Account();
            account.Crystal = (int)arguments[2];
            // Stored in the game manager's shared store under the key account.
            mGameManager.GetStoreData()["account"] = account;
            // ChannelScene is created in the loading callback, so it appears only once the overlay
            // is opaque, or at once if the overlay was already shown.
            LoadingPanel.LoadingShow(delegate (int evt2, object[] args2) 
            {                
                cScene.Create<Scene.ChannelScene>(); 
            });
        }
        
        public override void Destroy()
        {
            bGame.RemoveListener((int)CommandName.CONNECT, OnServerConnect);
            bGame.RemoveListener((int)CommandName.NOTICE, OnServerLogin);
            base.Destroy();
        }
    }
}
