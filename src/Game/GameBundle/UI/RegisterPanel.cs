/*
 * Checks the sign-up fields locally and posts the e-mail and password to the server's register
 * page only when all three checks pass: the e-mail has the expected shape, the password is not
 * empty, and the repeat matches. A transport error or an undecodable reply raises a connection
 * alert. A nonzero "error" shows the server's message as an error, and zero shows it as a success
 * alert whose callback empties and hides the form.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

using Service;
using Components;
using Libraries;
using BaseUI;

namespace Game.GameBundle.UI {
	/// <summary>
	/// Sign-up form of the login screen: e-mail, password and its repeat are posted to the login
	/// server, which answers with JSON {error, message}.
	/// </summary>
	public class RegisterPanel : BaseUIPanel {

		[UIPath("EmailTextfield")]
		private TextfieldStyle1 mEmail;
		[UIPath("PasswordTextfield")]
		private TextfieldStyle1 mPassword;
		[UIPath("ConfirmPasswordTextfield")]
		private TextfieldStyle1 mConfirmPassword;

		[UIPath("CloseButton")]
		private Button mCloseButton;
		[UIPath("ConfirmButton")]
		private Button mConfirmButton;
		[UIPath("ResendEmailButton")]
		private Button mResendEmailButton;

		/// <summary>
		/// Wires the three buttons to their handlers; the close button calls Hide directly.
		/// </summary>
		public override void Init(object[] arguments) {
			this.mCloseButton.onClick.AddListener(Hide);
			this.mConfirmButton.onClick.AddListener(OnConfirm);
			this.mResendEmailButton.onClick.AddListener(OnResendEmail);
		}

		private void OnResendEmail() {
			// Plays sound_db id 1004, the same id OnConfirm plays, before opening the resend panel
			// modally.
			SoundResource.Instance.OnSoundActive(1004);
			GetPanel<ResendEmailPanel>().ShowModal();
		}

		private void OnConfirm() {
			SoundResource.Instance.OnSoundActive(1004);
			bool check = Regex.IsMatch(this.mEmail.text, @"^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,5})$");
			if(!check) {
				AlertPanel.AlertShow (3, "ผิดพลาด", "อีเมลไม่ถูกรูปแบบ กรุณาใส่ใหม่อีกครั้ง", true);
				return;
			}
			// Only an empty password is refused; any other text goes on to the match check.
			if(this.mPassword.text.Length == 0) {
				AlertPanel.AlertShow (3, "ผิดพลาด", "กรุณากรอกรหัสผ่าน", true);
				return;
			}
			// The comparison is exact and case-sensitive, and the repeat itself is never sent.
			if(this.mPassword.text != this.mConfirmPassword.text) {
				AlertPanel.AlertShow (3, "ผิดพลาด", "รหัสผ่านไม่ตรงกัน กรุณาใส่ใหม่อีกครั้ง", true);
				return;
			}

			WWWForm form = new WWWForm ();
			form.AddField ("email", this.mEmail.text);
			form.AddField ("password", this.mPassword.text);

			AddHttpRequest ("http://" + SystemResource.Instance.GetConfigString("server") + "/skyroute/web/game/register/", (WWW request) => {
				if (!String.IsNullOrEmpty (request.error)) {
					AlertPanel.AlertShow (3, "ผิดพลาด", "ไม่สามารถเชื่อมต่อกับเซฟเวอร์ได้", true);
					return;
				}
				// JsonDecode gives null for invalid JSON or a literal null body, and the next
				// branch treats both like a lost connection.
				Hashtable response = (Hashtable)JSON.JsonDecode (request.text);
				if (response == null) {
					AlertPanel.AlertShow (3, "ผิดพลาด", "ไม่สามารถเชื่อมต่อกับเซฟเวอร์ได้", true);
				} else if ((int)((double)response ["error"]) != 0) {
					AlertPanel.AlertShow (3, "ผิดพลาด", (String)response ["message"], true);
				} else {
					// The form is cleared and closed once the success alert is dismissed.
					AlertPanel.AlertShow (1, "สำเร็จ", (String)response ["message"], (int panel, object[] flag) => {
						this.mEmail.Clear();
						this.mPassword.Clear();
						this.mConfirmPassword.Clear();
						AlertPanel.AlertHide ();
						Hide ();
					}, true, 2);
				}
			}, form, true);
		}
	}
}
