/*
 * Shows a skill's details whenever a SkillDetail packet arrives, and slides the panel between an
 * expanded and a collapsed position. Init subscribes OnSkillDetail through a packet binder and
 * wires the toggle button, and Destroy clears that binder. OnSkillDetail fills a current-level
 * section and a next-level section from the skill info. FilterTextByLevel and FilterTextByLevel2
 * pick the per-level option out of the text strings, and the upgrade points are then passed to the
 * SkillBoard panel. mButtonFlag is the only state used across calls: OnButton flips it, and
 * HideDescription and Hide read it to collapse the panel.
 */
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Network;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI
{
	public class DescriptionSkillPanel : BaseUI.BaseUIPanel
	{

		/// <summary>
		/// The empty path binds the panel's own RectTransform, which OnButton moves to expand or
		/// collapse the panel.
		/// </summary>
		[BaseUI.UIPath("")]
		private RectTransform mRectTransform;

		[BaseUI.UIPath("Icon")]
		private Image mIcon;

		[BaseUI.UIPath("Icon/Equip")]
		private GameObject mEquip;

		[BaseUI.UIPath("Name")]
		private Text mName;

		[BaseUI.UIPath("Level")]
		private Text mLevel;

		[BaseUI.UIPath("Durability")]
		private Text mDurability;

		[BaseUI.UIPath("ShortDescription")]
		private Text mShortDescription;

		[BaseUI.UIPath("Required")]
		private Text mRequired;

		[BaseUI.UIPath("Type")]
		private Image mTypeImage;

		[BaseUI.UIPath("LevelGroupIcon")]
		private GameObject mLevelIcon;

		[BaseUI.UIPath("LevelGroupIcon/1")]
		private Image mLevelIcon1;

		[BaseUI.UIPath("LevelGroupIcon/2")]
		private Image mLevelIcon2;

		[BaseUI.UIPath("LevelGroupIcon/3")]
		private Image mLevelIcon3;

		[BaseUI.UIPath("LevelGroupIcon/4")]
		private Image mLevelIcon4;

		[BaseUI.UIPath("LevelGroupIcon/5")]
		private Image mLevelIcon5;

		[BaseUI.UIPath("CurrentSkillDetail")]
		private GameObject mCurrentSkill;

		[BaseUI.UIPath("CurrentSkillDetail/Icon")]
		private Image mCurrentIconSkill;

		[BaseUI.UIPath("CurrentSkillDetail/SkillName")]
		private Text mSkillName;

		[BaseUI.UIPath("CurrentSkillDetail/MainSkillDetail")]
		private Text mMainSkillDetail;

		[BaseUI.UIPath("CurrentSkillDetail/MainSkillDetail/Mana/BGValue/Value")]
		private Text mMainSkillMana;

		[BaseUI.UIPath("CurrentSkillDetail/MainSkillDetail/CastTime/BGValue/Value")]
		private Text mMainSkillCastTime;

		[BaseUI.UIPath("CurrentSkillDetail/MainSkillDetail/Cooldown/BGValue/Value")]
		private Text mMainSkillCooldown;

		[BaseUI.UIPath("CurrentSkillDetail/MainSkillDetail/Duration/BGValue/Value")]
		private Text mMainSkillDuration;

		[BaseUI.UIPath("CurrentSkillDetail/Description")]
		private Text mCurrentDescription;

		[BaseUI.UIPath("CurrentSkillDetail/SkillDetail/Attack/BGValue/Value")]
		private Text mSkillAttack;

		[BaseUI.UIPath("CurrentSkillDetail/SpacialCondition/Text")]
		private Text mCurrentSpConditon;

		[BaseUI.UIPath("NextSkillDetail")]
		private GameObject mNextSkill;

		[BaseUI.UIPath("NextSkillDetail/Icon")]
		private Image mNextIconSkill;

		[BaseUI.UIPath("NextSkillDetail/SkillName")]
		private Text mNextSkillName;

		[BaseUI.UIPath("NextSkillDetail/MainSkillDetail")]
		private Text mNextMainSkillDetail;

		[BaseUI.UIPath("NextSkillDetail/MainSkillDetail/Mana/BGValue/Value")]
		private Text mNextMainSkillMana;

		[BaseUI.UIPath("NextSkillDetail/MainSkillDetail/CastTime/BGValue/Value")]
		private Text mNextMainSkillCastTime;

		[BaseUI.UIPath("NextSkillDetail/MainSkillDetail/Cooldown/BGValue/Value")]
		private Text mNextMainSkillCooldown;

		[BaseUI.UIPath("NextSkillDetail/MainSkillDetail/Duration/BGValue/Value")]
		private Text mNextMainSkillDuration;

		[BaseUI.UIPath("NextSkillDetail/Description")]
		private Text mNextDescription;

		[BaseUI.UIPath("NextSkillDetail/SkillDetail/Attack/BGValue/Value")]
		private Text mNextSkillAttack;

		[BaseUI.UIPath("NextSkillDetail/Required/Text")]
		private Text mNextRequired;

		[BaseUI.UIPath("NextSkillDetail/SpacialCondition/Text")]
		private Text mNextSpConditon;

		[BaseUI.UIPath("NextSkillDetail/UpgradePoint/Point/Text")]
		private Text mUpgradePoint;

		/// <summary>
		/// mButton and mButtonImage bind the same object: one receives the click, the other shows
		/// the arrow sprite.
		/// </summary>
		[BaseUI.UIPath("Button")]
		private Button mButton;

		[BaseUI.UIPath("Button")]
		private Image mButtonImage;

		/// <summary>
		/// Must be assigned before Init runs, because Init reads the packet event and creates the
		/// binder from it.
		/// </summary>
		public PacketController cPacket;
		private PacketBinder mPacketBinder;

		private Equipment.EquipmentBoard mEquipmentBoard;

		private DataModel.Item.ItemDetail mDetail;

		private int mCurrentDetailId;

		/// <summary>
		/// True while expanded at (0, 0) and false while collapsed at (0, -150); Init starts it
		/// false.
		/// </summary>
		private bool mButtonFlag;

		public override void Init (object[] arguments)
		{
			PacketEvent e = cPacket.GetPacketEvent ();
			mPacketBinder = cPacket.CreateBinder ();
			// Routes every SkillDetail packet to OnSkillDetail until Destroy clears the binder.
			mPacketBinder.Add<System.Action<PacketSkillDetail>> ("SkillDetail", e.SkillDetail, OnSkillDetail);
			mButtonFlag = false;
			mButton.onClick.AddListener (OnButton);
		}

		private void OnButton ()
		{
			// Each click flips the state, so two clicks return the panel to where it started.
			mButtonFlag = !mButtonFlag;
			if (mButtonFlag) {
				mRectTransform.anchoredPosition = new Vector2 (0.0f, 0.0f);
				mButtonImage.sprite = UIResource.Instance.GetInterfaceSprite ("GUI_Main_001_Button_Arrow_Down_001");
			} else {
				mRectTransform.anchoredPosition = new Vector2 (0.0f, -150.0f);
				mButtonImage.sprite = UIResource.Instance.GetInterfaceSprite ("GUI_Main_001_Button_Arrow_Up_001");
			}
		}

		private void OnSkillDetail (PacketSkillDetail detail)
		{
			// Showing happens first, so a packet received while hidden still fills the fields
			// below.
			if (!IsShow ()) {
				Show ();
			}

			// The same sprite is reused for the header icon and both detail sections.
			mIcon.sprite = Service.MMOResource.Instance.GetSkill (detail.SkillID).Icon;
			mIcon.enabled = true;
			mCurrentIconSkill.sprite = mIcon.sprite;
			mNextIconSkill.sprite = mIcon.sprite;

			mName.text = MMOResource.Instance.GetSkillInfo (detail.SkillID).SkillName;
			mSkillName.text = mName.text + " " + detail.Level.ToString();
			// The next-level name always uses Level + 1, but at MaxLevel the next section is
			// hidden further down.
			mNextSkillName.text = mName.text + " " + (detail.Level + 1).ToString();

			DataModel.Skill.SkillSlot slot = GetScene<Scene.MapScene> ().GetSkillManager ().GetSkillSlot (detail.JobType, detail.Job, detail.Stance, detail.Slot);

			// LIMIT_BREAK and NONE set nothing, so mTypeImage keeps the sprite left by the
			// previous packet.
			switch (MMOResource.Instance.GetSkillInfo (detail.SkillID).SkillType) {
			case SkillType.PASSIVE:
				{
					mTypeImage.sprite = UIResource.Instance.GetInterfaceSprite ("Skill_Type_Passive");
				}
				break;
			case SkillType.ACTIVE:
				{
					mTypeImage.sprite = UIResource.Instance.GetInterfaceSprite ("Skill_Type_Active");
				}
				break;
			case DataModel.MMO.SkillType.LIMIT_BREAK:
				break;
			case DataModel.MMO.SkillType.NONE:
				break;
			}

			SkillInfoData skillinfo = MMOResource.Instance.GetSkillInfo (detail.SkillID);

			// Detail and Required mark their options with parentheses, while Description marks
			// them with square brackets.
			mShortDescription.text = FilterTextByLevel2 (detail.Level, skillinfo.Detail);
			mCurrentDescription.text = FilterTextByLevel (detail.Level, skillinfo.Description);
			// At MaxLevel the next description reuses the current level rather than asking for an
			// option past the last one.
			mNextDescription.text = FilterTextByLevel ((detail.Level < detail.MaxLevel ? detail.Level + 1 : detail.Level), skillinfo.Description);

			// Required shows the condition for the level being upgraded to. It shows centred
			// dashes at MaxLevel or when the requirement string is empty.
			if (detail.Level < detail.MaxLevel) {

				if (skillinfo.Required != string.Empty) {
					mRequired.text = FilterTextByLevel2 (detail.Level + 1, skillinfo.Required);
					mRequired.alignment = TextAnchor.MiddleLeft;
				} else {
					mRequired.text = "- - - - -";
					mRequired.alignment = TextAnchor.MiddleCenter;
				}
			} else {
				mRequired.text = "- - - - -";
				mRequired.alignment = TextAnchor.MiddleCenter;
			}

			SetIconLevel (detail.Level, detail.MaxLevel);

			// lv indexes the per-level arrays below: current uses index Level - 1 and next uses
			// index Level.
			int lv = detail.Level - 1;

			// With Level 0, lv would be -1, so the current section is hidden instead of being
			// indexed.
			if (detail.Level != 0) {
				mCurrentSkill.SetActive (true);
				mMainSkillMana.text = (skillinfo.UseMP != null ? skillinfo.UseMP [lv].ToString () : "- - -");
				mMainSkillCastTime.text = (skillinfo.CastTime != null ? skillinfo.CastTime [lv].ToString () : "- - -");
				mMainSkillCooldown.text = (skillinfo.Cooldown != null ? skillinfo.Cooldown [lv].ToString () : "- - -");
				mMainSkillDuration.text = (skillinfo.Duration != null ? skillinfo.Duration [lv].ToString () : "- - -");
			} else {
				mCurrentSkill.SetActive (false);
			}

			// The next section reads index lv + 1, which equals Level. For example, Level 2 with
			// MaxLevel 3 reads current stats at index 1 and next stats at index 2, and Level 0
			// reads next stats at index 0. Any array that is null shows dashes instead.
			if (detail.Level != detail.MaxLevel) {
				mNextSkill.SetActive (true);
				mNextMainSkillMana.text = (skillinfo.UseMP != null ? skillinfo.UseMP [lv + 1].ToString () : "- - -");
				mNextMainSkillCastTime.text = (skillinfo.CastTime != null ? skillinfo.CastTime [lv + 1].ToString () : "- - -");
				mNextMainSkillCooldown.text = (skillinfo.Cooldown != null ? skillinfo.Cooldown [lv + 1].ToString () : "- - -");
				mNextMainSkillDuration.text = (skillinfo.Duration != null ? skillinfo.Duration [lv + 1].ToString () : "- - -");
			} else {
				mNextSkill.SetActive (false);
			}

			// Hands the packet's upgrade points to the SkillBoard panel so it can set its upgrade
			// button.
			GetPanel<Skill.SkillBoard> ().SetUpskillButton (detail.UpgradePoint);
		}

		/// <summary>
		/// Star n becomes active when Level is at least n, so Level 2 gives two active stars and
		/// one inactive star. Only the first three stars are shown or changed here.
		/// </summary>
		private void SetIconLevel (int Level, int Maximum)
		{
			mLevelIcon1.gameObject.SetActive (true);
			mLevelIcon2.gameObject.SetActive (true);
			mLevelIcon3.gameObject.SetActive (true);

			if (Level >= 1) {
				mLevelIcon1.sprite = UIResource.Instance.GetInterfaceSprite ("Icon_Star_Active");
			} else {
				mLevelIcon1.sprite = UIResource.Instance.GetInterfaceSprite ("Icon_Star_Inactive");
			}

			if (Level >= 2) {
				mLevelIcon2.sprite = UIResource.Instance.GetInterfaceSprite ("Icon_Star_Active");
			} else {
				mLevelIcon2.sprite = UIResource.Instance.GetInterfaceSprite ("Icon_Star_Inactive");
			}

			if (Level >= 3) {
				mLevelIcon3.sprite = UIResource.Instance.GetInterfaceSprite ("Icon_Star_Active");
			} else {
				mLevelIcon3.sprite = UIResource.Instance.GetInterfaceSprite ("Icon_Star_Inactive");
			}
		}

		/// <summary>
		/// Copies description character by character. Text outside square brackets is kept as it
		/// is, while each bracketed group is read as comma-separated options and reduced to the
		/// option for Level. For example, "Deals [10,20,30] damage" at Level 2 becomes "Deals 20
		/// damage". The brackets and the commas inside them are dropped. Length is read, so
		/// description must not be null.
		/// </summary>
		private string FilterTextByLevel (int Level, string description)
		{
			string s = string.Empty;
			bool find = false;
			bool Level1 = false;
			bool Level2 = true;
			bool Level3 = true;
			int choice = 0;
			for (int i = 0; i < description.Length; i++) {
				if (description [i] == '[') {
					find = true;
					continue;
				} else if (description [i] == ']') {
					// Closing a group resets every selector, so each bracketed group is chosen on
					// its own.
					Level1 = false;
					Level2 = true;
					Level3 = true;
					choice = 0;
					find = false;
					continue;
				}

				if (find) {
					// Level 1 or lower, including 0 and negative levels, keeps text up to the
					// first comma, that is, the first option.
					if (Level <= 1) {
						if (description [i] == ',') {
							Level1 = true;
							continue;
						}

						if (Level1) {
							continue;
						}
					} else if (Level == 2) {
						// Each comma toggles Level2, so options 2, 4 and so on are kept.
						// "[a,b,c,d]" gives "bd".
						if (description [i] == ',') {
							Level2 = !Level2;
							continue;
						}

						if (Level2) {
							continue;
						}
					} else if (Level == 3) {
						// The first comma clears Level2 and each later comma clears Level3, so
						// text from the third option onward is kept. "[a,b,c,d]" gives "cd".
						if (description [i] == ',') {
							if (Level2) {
								Level2 = false;
							} else {
								Level3 = false;
							}
							continue;
						}

						if (Level2 || Level3) {
							continue;
						}
					} else {
						// From Level 4 up, choice counts the commas and only option number Level
						// is kept. "[a,b,c,d]" at Level 4 gives "d".
						if (description [i] == ',') {
							choice++;
							continue;
						}

						if (choice != Level - 1) {
							continue;
						}
					}
				}

				// A '[' with no matching ']' leaves option filtering on for the rest of the
				// string.
				s += description [i];
			}

			return s;
		}

		/// <summary>
		/// Follows the same option rules as FilterTextByLevel but uses parentheses as group
		/// markers, so any literal parentheses in Detail or Required are treated as option groups.
		/// </summary>
		private string FilterTextByLevel2 (int Level, string description)
		{
			string s = string.Empty;
			bool find = false;
			bool Level1 = false;
			bool Level2 = true;
			bool Level3 = true;
			int choice = 0;
			for (int i = 0; i < description.Length; i++) {
				if (description [i] == '(') {
					find = true;
					continue;
				} else if (description [i] == ')') {
					Level1 = false;
					Level2 = true;
					Level3 = true;
					choice = 0;
					find = false;
					continue;
				}

				if (find) {
					if (Level <= 1) {
						if (description [i] == ',') {
							Level1 = true;
							continue;
						}

						if (Level1) {
							continue;
						}
					} else if (Level == 2) {
						if (description [i] == ',') {
							Level2 = !Level2;
							continue;
						}

						if (Level2) {
							continue;
						}
					} else if (Level == 3) {
						if (description [i] == ',') {
							if (Level2) {
								Level2 = false;
							} else {
								Level3 = false;
							}
							continue;
						}

						if (Level2 || Level3) {
							continue;
						}
					} else {
						if (description [i] == ',') {
							choice++;
							continue;
						}

						if (choice != Level - 1) {
							continue;
						}
					}
				}

				s += description [i];
			}

			return s;
		}


		private void AdjustContent (bool flag)
		{
		}

		public void HideDescription ()
		{
			// Collapses the panel only when it is expanded, by going through OnButton so the arrow
			// sprite changes as well.
			if (mButtonFlag) {
				OnButton ();
			}
		}

		public override void Hide ()
		{
			// Collapsing before the base Hide makes the panel reappear collapsed the next time it
			// is shown.
			HideDescription ();
			base.Hide ();
		}

		public override void Destroy ()
		{
			// Clearing the binder first stops further SkillDetail packets from reaching this
			// panel.
			mPacketBinder.Clear ();
			base.Destroy ();
		}
	}
}
