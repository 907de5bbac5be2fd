/*
 * Checks the e-mail with the same pattern as RegisterPanel and posts only that address to the
 * server's resendemail page. A transport error or an undecodable reply raises a connection alert,
 * and a nonzero "error" shows the server's message. Zero shows that message as a success alert,
 * and dismissing it clears the field and hides the panel.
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
	/// Asks the web server to send the sign-up confirmation mail again; the reply is JSON
	/// {error, message}.
	/// </summary>
	public class ResendEmailPanel : BaseUIPanel {

		[UIPath("EmailTextfield")]
		private TextfieldStyle1 mEmail;

		[UIPath("CloseButton")]
		private Button mCloseButton;
		[UIPath("ConfirmButton")]
		private Button mConfirmButton;

		public override void Init(object[] arguments) {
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
			// The e-mail is the only form field sent.
			form.AddField ("email", this.mEmail.text);

			// The host is the "server" config value, or SystemResource.DEFAULT_SERVER when none is
			// stored.
			AddHttpRequest ("http://" + SystemResource.Instance.GetConfigString("server") + "/app/web/game/resendemail/", (WWW request) => {
				if (!String.IsNullOrEmpty (request.error)) {
					AlertPanel.AlertShow (3, "ผิดพลาด", "ไม่สามารถเชื่อมต่อกับเซฟเวอร์ได้", true);
					return;
				}
				Hashtable response = (Hashtable)JSON.JsonDecode (request.text);
				if (response == null) {
					AlertPanel.AlertShow (3, "ผิดพลาด", "ไม่สามารถเชื่อมต่อกับเซฟเวอร์ได้", true);
				} else if ((int)((double)response ["error"]) != 0) {
					AlertPanel.AlertShow (3, "ผิดพลาด", (String)response ["message"], true);
				} else {
					AlertPanel.AlertShow (1, "สำเร็จ", (String)response ["message"], (int panel, object[] flag) => {
						this.mEmail.Clear();
						AlertPanel.AlertHide ();
						Hide ();
					}, true, 2);
				}
			}, form, true);
		}
	}
}
