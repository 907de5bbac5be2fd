/*
 * Collects an email address and posts it to the server's forgot-password endpoint. Init hooks the
 * close button to Hide and the confirm button to OnConfirm. OnConfirm checks the text locally,
 * sends the form and reports each outcome through AlertPanel.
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
using Game.GameBundle.Scene;

namespace Game.GameBundle.UI {
	public class ForgotPasswordPanel : BaseUIPanel {

		[UIPath("EmailTextfield")]
		private TextfieldStyle1 mEmail;

		[UIPath("CloseButton")]
		private Button mCloseButton;
		[UIPath("ConfirmButton")]
		private Button mConfirmButton;

		public override void Init(object[] arguments) {
			SoundResource.Instance.LoadConfigSound();
			this.mCloseButton.onClick.AddListener(Hide);
			this.mConfirmButton.onClick.AddListener(OnConfirm);
		}

		private void OnConfirm() {
			SoundResource.Instance.OnSoundActive(1004);
			bool check = Regex.IsMatch(this.mEmail.text, @"^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,5})$");
			if(!check) {
				AlertPanel.AlertShow (3, "ผิดพลาด", "อีเมลไม่ถูกรูปแบบ กรุณาใส่ใหม่อีกครั้ง", true);
				return;
			}

			WWWForm form = new WWWForm ();
			form.AddField ("email", this.mEmail.text);

			// The host comes from the "server" config value. The callback tells apart three
			// failures: transport errors, a reply that does not decode to a table, and a
			// server-side error.
			AddHttpRequest ("http://" + SystemResource.Instance.GetConfigString("server") + "/app/web/game/forgotpassword/", (WWW request) => {
				if (!String.IsNullOrEmpty (request.error)) {
					AlertPanel.AlertShow (3, "ผิดพลาด", "ไม่สามารถเชื่อมต่อกับเซฟเวอร์ได้", true);
				} else {
					Hashtable response = (Hashtable)JSON.JsonDecode (request.text);
					if (response == null) {
						AlertPanel.AlertShow (3, "ผิดพลาด", "ไม่สามารถเชื่อมต่อกับเซฟเวอร์ได้", true);
					} else {
						// The cast assumes the decoder returns numbers as double; any non-zero
						// error shows the server's own message.
						int error = (int)((double)response ["error"]);
						if (error != 0) {
							AlertPanel.AlertShow (3, "ผิดพลาด", (String)response ["message"], true);
						} else {
							// On success, the alert's callback clears the email field and closes
							// the alert.
							AlertPanel.AlertShow (1, "สำเร็จ", (String)response ["message"], (int panel, object[] flag) => {
								this.mEmail.Clear();
								AlertPanel.AlertHide ();
							}, true, 2);
						}
					}
				}
			}, form, true);
		}
	}
}
