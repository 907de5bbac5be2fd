/*
 * Shows a detail panel for one item, filled from an ItemDetail that arrives over the network in
 * reply to a request. Each Show…Detail method stamps a new request id from Environment.TickCount,
 * stores it, and sends the matching packet. OnItemDetail, bound in Init, renders a reply only when
 * its Id equals the stored id, so a reply to an older request is dropped. Rendering picks one of
 * two layouts through AdjustContent: a compact one for plain items and a status-rich one for
 * weapons and armor. Compare stats from that reply are pushed into EquipmentPanel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Service;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.UI.Equipment;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.UI
{
    /// <summary>
    /// Scene references are bound from the UIPath attributes on the fields; the rest of the state
    /// is the request id, the last rendered detail and the position toggle.
    /// </summary>
    public class DescriptionPanel : BaseUIPanel
    {
        /// <summary>
        /// The empty path binds the panel's own root rect, which OnButton moves up and down.
        /// </summary>
        [UIPath("")]
        private RectTransform mRectTransform;

        [UIPath("BGIcon")]
        private Image mBGIcon;

        [UIPath("Icon")]
        private Image mIcon;

        [UIPath("Icon/Equip")]
        private GameObject mEquip;

        [UIPath("Name")]
        private Text mName;

        [UIPath("Type")]
        private Text mType;

        [UIPath("Level")]
        private GameObject mLevelObject;

        [UIPath("Level/Text")]
        private Text mLevelText;

        [UIPath("Durability")]
        private Text mDurability;

        [UIPath("Description")]
        private Text mDescription;

        [UIPath("GenderIcon")]
        private Image mGenderIcon;

        [UIPath("JobIcon")]
        private Image mJobIcon;

        [UIPath("Status/Status1")]
        private Image mStatusImage1;

        [UIPath("Status/Status1/Title")]
        private Text mStatusTitle1;

        [UIPath("Status/Status1/Point")]
        private Text mStatusPoint1;

        [UIPath("Status/Status2")]
        private Image mStatusImage2;

        [UIPath("Status/Status2/Title")]
        private Text mStatusTitle2;

        [UIPath("Status/Status2/Point")]
        private Text mStatusPoint2;

        [UIPath("EquipmentDetail")]
        private GameObject mEquipmentDetail;

        [UIPath("EquipmentDetail/Required/Text")]
        private Text mRequired; // Text

        [UIPath("EquipmentDetail/Level/Text")]
        private Text mLevel; // Text

        [UIPath("EquipmentDetail/MainStatus")]
        private Text mMainStatus; // Text

        [UIPath("EquipmentDetail/Bonus/Status/Content")]
        private RectTransform mContent; // Rect Transform

        [UIPath("EquipmentDetail/Bonus/Status/Content/Text")]
        private Text mStatus; // Text

        [UIPath("EquipmentDetail/Bonus/Status/Content/Text/BonusContainer")]
        private Transform mBonusContainer;

        /// <summary>
        /// The compare texts and the gem slot texts are cleared on every equipment render and on
        /// hide, but are not filled anywhere here.
        /// </summary>
        [UIPath("CompareEquipment")]
        private RectTransform mCompareStatusRect; // Rect Transform

        [UIPath("CompareEquipment/Compare")]
        private GameObject mCompare; // GameObject

        [UIPath("CompareEquipment/CompareStatus")]
        private Text mCompareStatus; // Text

        [UIPath("Board")]
        private GameObject mBoard;

        [UIPath("Board/SpecialAbility/SpecialText")]
        private GameObject mSpecialText;

        [UIPath("Board/SpecialAbility/GemSlot1")]
        private GameObject mGameSlot1;

        [UIPath("Board/SpecialAbility/GemSlot2")]
        private GameObject mGameSlot2;

        [UIPath("Board/SpecialAbility/GemSlot3")]
        private GameObject mGameSlot3;

        [UIPath("Board/SpecialAbility/GemSlot1/Text")]
        private Text mGameSlot1Text;

        [UIPath("Board/SpecialAbility/GemSlot2/Text")]
        private Text mGameSlot2Text;

        [UIPath("Board/SpecialAbility/GemSlot3/Text")]
        private Text mGameSlot3Text;

        /// <summary>
        /// mButton and mButtonImage bind the same "Button" object, one for clicks and one for
        /// swapping its arrow sprite.
        /// </summary>
        [UIPath("Button")]
        private Button mButton;

        [UIPath("Button")]
        private Image mButtonImage;

        /// <summary>
        /// Must be assigned before Init runs, because Init reads the packet event and creates the
        /// binder from it.
        /// </summary>
        public PacketController cPacket;
        private PacketBinder mPacketBinder;

        private EquipmentBoard mEquipmentBoard;

        /// <summary>
        /// Holds the last detail passed to ShowItemDescription(ItemDetail); it is not cleared on
        /// hide.
        /// </summary>
        private ItemDetail mDetail;

        /// <summary>
        /// Zero after Hide, so a reply whose Id was the tick value of an earlier request no longer
        /// matches.
        /// </summary>
        private int mCurrentDetailId; // only the detail matching the latest request is shown
        /// <summary>
        /// False means the collapsed position (y -140, up arrow) and true means the raised position
        /// (y 0, down arrow).
        /// </summary>
        private bool mButtonFlag;

        public DescriptionPanel() : base()
        {

        }

        public override void Init(object[] arguments)
        {
            // Every request sent by the Show…Detail methods is answered through this single
            // ItemDetail handler.
            PacketEvent packetEvent = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add<Action<ItemDetail>>("ItemDetail", packetEvent.ItemDetail, OnItemDetail);
            mButtonFlag = false;
            mButton.onClick.AddListener(OnButton);
        }

        /// <summary>
        /// Each call flips the flag and then applies the state it now holds, so two calls return
        /// the panel to where it started.
        /// </summary>
        private void OnButton() {
            mButtonFlag = !mButtonFlag;
            if (mButtonFlag)
            {
                mRectTransform.anchoredPosition = new Vector2(0f, 0f);
                mButtonImage.sprite = UIResource.Instance.GetInterfaceSprite("GUI_Main_001_Button_Arrow_Down_001");
            }
            else
            {
                mRectTransform.anchoredPosition = new Vector2(0f, -140f);
                mButtonImage.sprite = UIResource.Instance.GetInterfaceSprite("GUI_Main_001_Button_Arrow_Up_001");
            }
        }

        public void ShowInventoryDetail(bool isShow, InventoryType type, int index)
        {
            // Passing false clears and hides the content at once and sends no request.
            if (!isShow)
            {
                HideDescription();
                return;
            }

            // A fresh tick stamp supersedes any request still in flight; only the reply carrying
            // this id will be rendered.
            mCurrentDetailId = Environment.TickCount;

            cPacket.InventoryDetail(mCurrentDetailId, type, index);
        }

        public void ShowEquipmentDetail(bool isShow, PlayerEquipmentType type)
        {
            if (!isShow)
            {
                HideDescription();
                return;
            }

            mCurrentDetailId = Environment.TickCount;

            cPacket.EquipmentDetail(mCurrentDetailId, type);
        }

        /// <summary>
        /// Unlike the inventory, equipment and shop variants, this and the stall and trade variants
        /// have no hide flag and always send a request.
        /// </summary>
        public void ShowItemDetail()
        {
            mCurrentDetailId = Environment.TickCount;

            cPacket.ItemDetail(mCurrentDetailId);
        }

        public void ShowShopDetail(bool isShow, int index)
        {
            if (!isShow)
            {
                HideDescription();
                return;
            }

            mCurrentDetailId = Environment.TickCount;

            cPacket.ShopDetail(mCurrentDetailId, index);
        }

        public void ShowStallDetail(int stallId, int index)
        {
            mCurrentDetailId = Environment.TickCount;

            cPacket.StallItemDetail(mCurrentDetailId, stallId, index);
        }

        public void ShowTradeDetail(bool isOwn, int index)
        {
            mCurrentDetailId = Environment.TickCount;

            cPacket.TradeItemDetail(mCurrentDetailId, isOwn, index);
        }

        private void OnItemDetail(ItemDetail detail)
        {
            // Stale replies are ignored silently, so a fast selection change only ever shows the
            // newest item.
            if (detail.Id == mCurrentDetailId)
            {
                ShowItemDescription(detail);
            }
        }

        /// <summary>
        /// A light variant that fills only the icon, name and first description line. The
        /// description is read at once, while icon and name are set when the async item load calls
        /// back; layout and visibility are left as they are.
        /// </summary>
        public void ShowItemDescription(int itemId) {
            string[] description = ItemResource.Instance.GetItemInfo(itemId);
            ItemResource.Instance.LoadItemAsync(itemId, (it) =>
            {
                mIcon.sprite = it.Icon;
                mName.text = it.Name;
                mDescription.text = description != null ? description[0] : string.Empty;

                mIcon.enabled = true;
            });
        }

        public void ShowItemDescription(ItemDetail detail)
        {
            // A zero or negative item id means there is nothing to show, so the panel is cleared
            // instead of rendered.
            if (detail.ItemId <= 0)
            {
                HideDescription();
                return;
            }

            if (!IsShow())
            {
                // Moving the object to last sibling draws it above its siblings before it is
                // shown.
                Object.transform.SetAsLastSibling();
                Show();
            }

            this.mDetail = detail;
            // After-stats are reset before the compare loops below set them again, so values from
            // a previous item do not carry over.
            GetPanel<EquipmentPanel>().ResetAfterStat();
            // The icon stays hidden until the async load assigns the new sprite, so the old item's
            // icon is never shown next to the new name.
            mIcon.enabled = false;

            ItemResource.Instance.LoadItemAsync(detail.ItemId, (ItemData it) =>
            {
                mIcon.sprite = it.Icon;
                mName.text = it.Name;
                mIcon.enabled = true;
            });

            mBGIcon.gameObject.SetActive(true);
            mLevel.text = " <color=#FF9900FF>" + detail.RequireLevel.ToString() + "</color>";
            mLevelText.text = detail.RequireLevel.ToString();

            if (detail.Type == ItemType.ARMOR)
            {
                // A two-entry gender list shows the shared icon; otherwise the first entry,
                // lowercased, selects the sprite by name.
                if (detail.RequireGender.Length == 2)
                    mGenderIcon.sprite = UIResource.Instance.GetInterfaceSprite("Icon_Gender_All");
                else
                    mGenderIcon.sprite = UIResource.Instance.GetInterfaceSprite("Icon_Gender_" + detail.RequireGender[0].ToString().ToLower());
            }
            else if (detail.Type == ItemType.WEAPON)
                mGenderIcon.sprite = UIResource.Instance.GetInterfaceSprite("Icon_Gender_All");
            else
                mGenderIcon.gameObject.SetActive(false);

            string[] description = ItemResource.Instance.GetItemInfo(detail.ItemId);
            // Only the first entry of the item info is shown, and a null or empty result gives an
            // empty description.
            mDescription.text = description != null && description.Length > 0 ? description[0] : string.Empty;

            // Items other than weapons and armor use the compact layout and stop here, so the
            // required, status and compare fields below are left as they were.
            if (detail.Type != ItemType.WEAPON && detail.Type != ItemType.ARMOR)
            {
                string type = detail.Type.ToString().ToLower();
                // Turns the enum name into title case, for example a value named ABC becomes "abc"
                // and then "Abc".
                mType.text = type[0].ToString().ToUpper() + type.Substring(1, type.Length - 1);

                AdjustContent(false);
                return;
            }

            // Texts are cleared first because the bonus loops below append to mStatus rather than
            // replace it.
            mMainStatus.text = string.Empty;
            mStatus.text = string.Empty;
            mCompareStatus.text = string.Empty;
            mGameSlot1Text.text = string.Empty;
            mGameSlot2Text.text = string.Empty;
            mGameSlot3Text.text = string.Empty;

            AdjustContent(true);

            mRequired.text = string.Empty;
            mRequired.text += " <color=#FF9900FF>LV." + detail.RequireLevel.ToString() + "</color>";
            mRequired.text += " <color=#00FFFFFF>";
            // Every required job is appended, space separated, inside one colour tag.
            for (int i = 0; i < detail.RequireJob.Length; i++)
                mRequired.text += " " + detail.RequireJob[i].ToString();

            mRequired.text += "</color>";

            // Expects RequireJob to hold at least one entry; the icon shows only the first job.
            mJobIcon.sprite = UIResource.Instance.GetSmallJobIcon(detail.RequireJob[0]);

            if (detail.Bonus != null && detail.Bonus.Length > 0)
            {
                // Weapons sum MAX_ATK and MAX_MATK into the two headline stats, skip the MIN
                // values, and list every other bonus on its own line.
                if (detail.Type == ItemType.WEAPON)
                {
                    int attack = 0;
                    int magicattack = 0;
                    foreach (ItemBonus bonus in detail.Bonus)
                    {
                        bool flag = false;
                        switch (bonus.Type)
                        {
                            case StatusID.MIN_ATK:
                                break;
                            case StatusID.MAX_ATK:
                                attack += bonus.Value;
                                break;
                            case StatusID.MIN_MATK:
                                break;
                            case StatusID.MAX_MATK:
                                magicattack += bonus.Value;
                                break;
                            case StatusID.DEF:
                                flag = true;
                                break;
                            case StatusID.MDEF:
                                flag = true;
                                break;
                            default:
                                flag = true;
                                break;
                        }
                        // N0 formats with group separators and no decimals in the current culture.
                        // For example bonuses MAX_ATK 10, MAX_ATK 5 and DEF 1200 give attack 15
                        // and a status text of "DEF 1,200".
                        if (flag)
                        {
                            if (mStatus.text.Length == 0)
                                mStatus.text = bonus.Type.ToString() + " " + bonus.Value.ToString("N0");
                            else
                                mStatus.text += "\n" + bonus.Type.ToString() + " " + bonus.Value.ToString("N0");
                        }
                    }

                    mStatusImage1.sprite = UIResource.Instance.GetInterfaceSprite("Icon_ATK");
                    // The headline titles are fixed literal strings, set again on every render.
                    mStatusTitle1.text = "โจมตี";
                    mStatusPoint1.text = attack.ToString();
                    mStatusImage2.sprite = UIResource.Instance.GetInterfaceSprite("Icon_MATK");
                    mStatusTitle2.text = "โจมตีเวทย์";
                    mStatusPoint2.text = magicattack.ToString();
                    // Only MAX_ATK, MAX_MATK, DEF and MDEF compare values are copied to
                    // EquipmentPanel; any other bonus type is ignored.
                    foreach (ItemBonus bonus in detail.BonusCompare)
                    {
                        switch (bonus.Type)
                        {
                            case StatusID.MAX_ATK:
                                GetPanel<EquipmentPanel>().AfterMaxAtk = bonus.Value;
                                break;
                            case StatusID.MAX_MATK:
                                GetPanel<EquipmentPanel>().AfterMaxMatk = bonus.Value;
                                break;
                            case StatusID.DEF:
                                GetPanel<EquipmentPanel>().AfterDef = bonus.Value;
                                break;
                            case StatusID.MDEF:
                                GetPanel<EquipmentPanel>().AfterMdef = bonus.Value;
                                break;
                        }
                    }
                }
                else if (detail.Type == ItemType.ARMOR)
                {
                    // Armor mirrors the weapon case with DEF and MDEF as the headline stats, and
                    // lists every other bonus in the status text.
                    int def = 0;
                    int mdef = 0;
                    foreach (ItemBonus bonus in detail.Bonus)
                    {
                        bool flag = false;
                        switch (bonus.Type)
                        {
                            case StatusID.DEF:
                                def += bonus.Value;
                                break;
                            case StatusID.MDEF:
                                mdef += bonus.Value;
                                break;
                            case StatusID.MAX_HP:
                                flag = true;
                                break;
                            case StatusID.MAX_MP:
                                flag = true;
                                break;
                            case StatusID.MAX_ATK:
                                flag = true;
                                break;
                            case StatusID.MAX_MATK:
                                flag = true;
                                break;
                            default:
                                flag = true;
                                break;
                        }
                        if (flag)
                        {
                            // Entries are appended as "TYPE +value" followed by two spaces. A line
                            // break is added only when the total text length is odd. For example
                            // "MAX_HP +50  " is 12 characters, so no break follows it, while
                            // "MAX_HP +5  " is 11 characters and gets one.
                            mStatus.text += bonus.Type.ToString() + " +" + bonus.Value.ToString("N0") + "  ";
                            if (mStatus.text.Length % 2 == 1)
                                mStatus.text += "\n";
                        }
                    }

                    mStatusImage1.sprite = UIResource.Instance.GetInterfaceSprite("Icon_DEF");
                    mStatusTitle1.text = "ป้องกัน";
                    mStatusPoint1.text = def.ToString();
                    mStatusImage2.sprite = UIResource.Instance.GetInterfaceSprite("Icon_MDEF");
                    mStatusTitle2.text = "ป้องกันเวทย์";
                    mStatusPoint2.text = mdef.ToString();
                    // Same compare mapping as the weapon branch, so the after-stats reflect the
                    // armor's reply.
                    foreach (ItemBonus bonus in detail.BonusCompare)
                    {
                        switch (bonus.Type)
                        {
                            case StatusID.MAX_ATK:
                                GetPanel<EquipmentPanel>().AfterMaxAtk = bonus.Value;
                                break;
                            case StatusID.MAX_MATK:
                                GetPanel<EquipmentPanel>().AfterMaxMatk = bonus.Value;
                                break;
                            case StatusID.DEF:
                                GetPanel<EquipmentPanel>().AfterDef = bonus.Value;
                                break;
                            case StatusID.MDEF:
                                GetPanel<EquipmentPanel>().AfterMdef = bonus.Value;
                                break;
                        }
                    }
                }
            }

            // The scroll content height is fitted to the bonus text plus 10 units plus the bonus
            // container's height, so the whole list can be scrolled.
            mContent.sizeDelta = new Vector2(mContent.sizeDelta.x, mStatus.preferredHeight + 10 + mBonusContainer.transform.GetComponent<RectTransform>().rect.height);
            if (!IsShow())
                Show();

            // The equip marker follows the Equip flag in the detail.
            mEquip.SetActive(detail.Equip);

            // The gem slots are shown only in the equipment layout; HideDescription switches them
            // off again.
            mGameSlot1.SetActive(true);
            mGameSlot2.SetActive(true);
            mGameSlot3.SetActive(true);
        }

        /// <summary>
        /// True selects the equipment layout and false the compact one; the type label is always
        /// the opposite of the other parts.
        /// </summary>
        private void AdjustContent(bool flag)
        {
            mEquipmentDetail.SetActive(flag);
            mLevelObject.SetActive(flag);
            mType.gameObject.SetActive(!flag);
            mJobIcon.gameObject.SetActive(flag);
            mGenderIcon.gameObject.SetActive(flag);
            mBoard.SetActive(flag);
            mSpecialText.SetActive(flag);
            mStatusImage1.gameObject.SetActive(flag);
            mStatusImage2.gameObject.SetActive(flag);
            
            var description = (RectTransform)mDescription.gameObject.transform;
            // The compact layout widens the description from 234 to 553 so it fills the space left
            // by the hidden equipment parts.
            description.sizeDelta = new Vector2(flag == true ? 234 : 553, description.sizeDelta.y);
        }

        /// <summary>
        /// Resets every text and visual part, so the next render starts blank whichever layout it
        /// uses.
        /// </summary>
        public void HideDescription()
        {
            mIcon.enabled = false;

            mName.text = string.Empty;
            mType.text = string.Empty;
            mLevel.text = string.Empty;
            mDescription.text = string.Empty;
            mMainStatus.text = string.Empty;
            mStatus.text = string.Empty;
            mRequired.text = string.Empty;
            mCompareStatus.text = string.Empty;
            mGameSlot1Text.text = string.Empty;
            mGameSlot2Text.text = string.Empty;
            mGameSlot3Text.text = string.Empty;
            AdjustContent(false);
            mEquip.SetActive(false);
            mJobIcon.gameObject.SetActive(false);
            mGenderIcon.gameObject.SetActive(false);
            mStatusImage1.gameObject.SetActive(false);
            mStatusImage2.gameObject.SetActive(false);
            mGameSlot1.SetActive(false);
            mGameSlot2.SetActive(false);
            mGameSlot3.SetActive(false);
            mBGIcon.gameObject.SetActive(false);
            // Hiding always leaves the toggle in its false state, so the next show starts
            // collapsed.
            if (mButtonFlag)
                OnButton();
        }

        public override void Hide()
        {
            // Zeroing the id before clearing means a reply that arrives after hiding no longer
            // matches an earlier request.
            mCurrentDetailId = 0;
            HideDescription();

            base.Hide();
        }

        public override void Destroy()
        {
            // Clears the binder created in Init, which holds the ItemDetail handler registration,
            // before the base teardown runs.
            mPacketBinder.Clear();
            base.Destroy();
        }
    }
}
