/*
 * Modal panel that presents a finished quest and sends the player's accept or cancel choice to the
 * server. Create caches eight reward slots and hides them. The QUEST_COMPLETE event, registered in
 * Init, hides any open NPC popup, fills in the title, description and rewards, and shows the
 * panel. Confirm sends QuestComplete(true) and cancel sends false, and each then hides the panel.
 */
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel.Event;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.Map;
using Game.GameBundle.Scene;
using Game.OtherBundle.UI.Npc;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Quest {
  class QuestCompletePanel : BaseUIPanel {

    [UIPath("InfoDetail/Title")]
    private Text mTitle;

    [UIPath("InfoDetail/Description")]
    private Text mDesciption;

    [UIPath("ConfirmButton")]
    private Button mButton;

    [UIPath("CancleButton")]
    private Button mCancle;

    Image[] mReward;
    Text[] mRewardCount;
    int mIndexCurrent;

    Controller.PacketController cPacket;
    // The source of UIEvent.QUEST_COMPLETE: the map scene, which dispatches the quest events.
    IListener mChar;

    public QuestCompletePanel() {
    }

    public override void Create() {
      mReward = new Image[8];
      mRewardCount = new Text[8];
      for (int i=0, n = 8 ; i < n ; i++) {

        // Slots are looked up by name, Slot0 through Slot7, and each holds an Image icon and a
        // Text count.
        var icon = mObject.transform.Find("Rewards/LayoutSlot/Slot" + i.ToString() + "/Image").GetComponent<Image>();
        var count = mObject.transform.Find("Rewards/LayoutSlot/Slot" + i.ToString() + "/Text").GetComponent<Text>();

        mReward[i] = icon;
        mRewardCount[i] = count;

        mReward[i].transform.gameObject.SetActive(false);
        mRewardCount[i].transform.gameObject.SetActive(false);
      }
    }

    public override void Init(object[] arguments) {
      mChar = GetScene<MapScene>();
      mChar.AddListener((int)UIEvent.QUEST_COMPLETE, OnQuestComplete);

      mButton.onClick.AddListener(OnAccept);
      mCancle.onClick.AddListener(OnCancle);

    }

    void OnQuestComplete(int evt, object[] arguments) {
      var npcP = GetPanel<NPCPopupPanel>();
      if (npcP.IsShow()) {
        npcP.Hide();
      }
      ShowModal();
      Show();
      var q = (Game.GameBundle.DataModel.Quest.Quest)arguments[0];
      mTitle.text = q.Name;
      mDesciption.text = q.Description;
      // All slots are hidden first so rewards from a previous quest do not stay visible.
      for (int i = 0; i < mReward.Length; i++) {
        mReward[i].transform.gameObject.SetActive(false);
        mRewardCount[i].transform.gameObject.SetActive(false);
      }
      if (q.Rewards != null) {
        mIndexCurrent = 0;
        foreach (var item in q.Rewards) {
          // Copying the running index into a local lets the async item callback fill the slot it
          // was assigned, even after the loop has moved on.
          var index = mIndexCurrent;
          var id = item.Key;
          var amout = item.Value;
          // Negative ids stand for currencies rather than items: -1 uses the gold icon, -2 the
          // crystal icon and -3 the experience icon; any other id loads its item data.
          if (id == -1) {
            Sprite Sprite = UIResource.Instance.GetInterfaceSprite("icon_gold");
            SetItemInSlotActive(index,Sprite,amout);

          } else if (id == -3) {
            Sprite Sprite = UIResource.Instance.GetInterfaceSprite("icon_exp");
            SetItemInSlotActive(index, Sprite, amout);
          } else if (id == -2) {
            Sprite Sprite = UIResource.Instance.GetInterfaceSprite("icon_crystal");
            SetItemInSlotActive(index, Sprite, amout);
          } else {
            // Item slots fill only when loading finishes, so they can appear after the others; for
            // example, a gold reward of 100 followed by one item shows "100" in slot 0 at once and
            // fills slot 1 when the item arrives.
            Service.ItemResource.Instance.LoadItemAsync(id, (Service.ItemData item_) => {
              SetItemInSlotActive(index, item_.Icon, amout);
            });
          }
          mIndexCurrent++;
        }
      }
    }

    void SetItemInSlotActive(int index, Sprite Sprite, int amout) {
      mReward[index].transform.gameObject.SetActive(true);
      mRewardCount[index].transform.gameObject.SetActive(true);

      mReward[index].sprite = Sprite;
      mRewardCount[index].text = amout.ToString();
    }

    void OnAccept() {
      cPacket.QuestComplete(true);
      Hide();
    }

    void OnCancle() {
      cPacket.QuestComplete(false);
      Hide();
    }

    public override void Destroy() {
      mChar.RemoveListener((int)UIEvent.QUEST_COMPLETE, OnQuestComplete);

      base.Destroy();
    }
  }
}
