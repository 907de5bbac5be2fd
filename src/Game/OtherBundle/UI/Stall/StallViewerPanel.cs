/*
 * Lists the players viewing a stall in a scrolling container and always keeps at least MIN_SLOT
 * (8) rows, with empty placeholders filling the rest. A new viewer takes the first slot whose
 * CharId is 0, or a new slot, and its toggle is registered in a ToggleManager keyed by char id.
 * Selecting a toggle opens the unit menu at that slot's position, and deselecting closes it. The
 * stall menu's shop and chat events open the panel, and its hide event destroys every slot and
 * resets the count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using BaseGame;

using Libraries;
using Game.OtherBundle.DataModel.Stall;
using Game.GameBundle.UI.Unit;

namespace Game.OtherBundle.UI.Stall
{
  using DM = Game.GameBundle.DataModel;

  public class StallViewerPanel: BaseUIPanel
  {
    private const int MIN_SLOT = 8;

    [UIPath("TotalText")]
    private Text mTotalText;

    [UIPath("PlayerList/Container")]
    private Transform mContainer;

    [UIPath("PlayerList/Scrollbar")]
    private Scrollbar mScrollbar;

    private List<StallViewerSlot> mSlotList;

    private ToggleManager mSlotManager;

    private StallViewerSlot mCurrentSlot;

    private StallMenuPanel mStallMenuPanel;

    private UnitMenuPanel mUnitMenuPanel;

    private int mViewerCount;

    public StallViewerPanel() { }

    public override void Init(object[] arguments)
    {
      mSlotList = new List<StallViewerSlot>();

      mUnitMenuPanel = GetPanel<UnitMenuPanel>();

      mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);

      mSlotManager = new ToggleManager(true);
      mSlotManager.OnSelect += new System.Action<int>(OnSelectSlot);
      mSlotManager.OnDeselect += new System.Action<int>(OnDeselectSlot);

      mStallMenuPanel = GetPanel<StallMenuPanel>();
      // The shop and chat events both open the panel; EVENT_HIDE clears and hides it.
      mStallMenuPanel.AddListener(StallMenuPanel.EVENT_OPEN_STALL_SHOP, OnOpenPanel);
      mStallMenuPanel.AddListener(StallMenuPanel.EVENT_OPEN_STALL_CHAT, OnOpenPanel);
      mStallMenuPanel.AddListener(BaseUIPanel.EVENT_HIDE, OnClose);

      mViewerCount = 0;
      TotalViewer = 0;

      CreateMinSlot();
    }

    public override void Destroy()
    {
      ClearSlot();
      base.Destroy();
    }

    /// <summary>
    /// Adds empty rows from index start up to MIN_SLOT; for example, CreateMinSlot(5) adds 3. Empty
    /// rows are not registered with the toggle manager.
    /// </summary>
    private void CreateMinSlot(int start = 0)
    {
      for ( int i = start; i < MIN_SLOT; ++i )
      {
        var slot = new StallViewerSlot();
        slot.Transform.SetParent(mContainer);
        mSlotList.Add(slot);
      }
    }

    private void ClearSlot()
    {
      // Toggle registrations are cleared before the slot objects are destroyed. The emptied list
      // then makes the next OnOpenPanel rebuild the placeholders.
      mSlotManager.Clear(true);
      foreach ( var slot in mSlotList )
      {
        slot.Destroy();
      }
      mSlotList.Clear();
    }

    private void OnOpenPanel(int evt, object[] arguments)
    {
      if ( !IsShow() ) { Show(); }

      // After OnClose the list is empty, so this recreates all MIN_SLOT placeholders.
      if ( mSlotList.Count < MIN_SLOT ) { CreateMinSlot(); }
    }

    private void OnClose(int evt, object[] arguments)
    {
      mViewerCount = 0;

      ClearSlot();
      
      Hide();
    }

    public void AddViewer( StallPlayerView view )
    {      
      // Reuses the first empty placeholder. A new row is appended only when every slot is taken,
      // so the list can grow past MIN_SLOT.
      var slot = mSlotList.FirstOrDefault(item => item.CharId == 0);
      if ( slot != null )
      {
        slot.SetView(view);
        // Registration follows SetView because the toggle is keyed by the char id that SetView
        // assigns.
        mSlotManager.Add(slot.CharId, slot.GetToggle());
      }
      else
      {
        slot = new StallViewerSlot();
        slot.Transform.SetParent(mContainer);
        slot.SetView(view);
        mSlotList.Add(slot);

        mSlotManager.Add(slot.CharId, slot.GetToggle());
      }

      // The viewer count is kept apart from the list length, since placeholders inflate the
      // length.
      TotalViewer = ++mViewerCount;
    }

    public void RemoveViewer( int id )
    {
      // An unknown id leaves the count unchanged and only reaches the refill check below.
      var slot = mSlotList.FirstOrDefault(item => item.CharId == id);
      if ( slot != null )
      {
        mSlotList.Remove(slot);
        mSlotManager.Remove(slot.CharId);
        slot.Destroy();

        TotalViewer = --mViewerCount;
      }

      // A removed viewer's row is dropped rather than emptied, so a placeholder is appended to
      // restore the minimum. For example, removing one of 8 rows leaves 7, and CreateMinSlot(7)
      // adds one empty row at the end.
      if ( mSlotList.Count < MIN_SLOT )
      {
        CreateMinSlot(mSlotList.Count);
      }
    }

    private void OnSelectSlot( int id )
    {
      var slot = mSlotList.FirstOrDefault(item => item.CharId == id);
      if ( slot != null )
      {
        // Opens the unit menu for that character at the slot's world position and records the slot
        // as current.
        mUnitMenuPanel.DisplayMenu(slot.CharId, slot.Object.transform.position, true);
        CurrentSlot = slot;
      }
    }

    private void OnDeselectSlot( int id )
    {
      mUnitMenuPanel.CloseMenu();
      GetPanel<GameBundle.UI.Community.CommunityPlayerListPanel>().RemoveMenuListener();

      CurrentSlot = null;
    }

    /// <summary>
    /// The label has no getter; mViewerCount holds the real value.
    /// </summary>
    private int TotalViewer { set { mTotalText.text = $"({ value }) ผู้เข้าชมตอนนี้ "; } }

    public StallViewerSlot CurrentSlot
    {
      get { return mCurrentSlot; }
      set { mCurrentSlot = value; }
    }
  }

  /// <summary>
  /// A viewer row that stays empty until SetView. SetView builds a temporary player from the view,
  /// renders its Spine model into an image under the Point object, and then destroys the temporary
  /// player.
  /// </summary>
  public class StallViewerSlot: BaseUI.BaseUI
  {
    [UIPath("")]
    private Toggle mToggle;

    [UIPath("Point")]
    private GameObject mViewPoint;

    [UIPath("Name")]
    private Text mNameText;

    [UIPath("Loading")]
    private GameObject mLoading;

    [UIPath("Empty")]
    private GameObject mEmpty;

    private DM.Player.PlayerImage mPlayerImage;

    private int mCharId;

    public StallViewerSlot()
    {
      // A CharId of 0 is what StallViewerPanel.AddViewer treats as a free slot.
      mCharId = 0;
      CharName = string.Empty;
    }

    public override void Destroy()
    {
      if ( mPlayerImage != null ) { mPlayerImage.Destory(); }      

      base.Destroy();
    }

    public void SetView( StallPlayerView view )
    {
      mEmpty.SetActive(false);
      mLoading.SetActive(true);
      
      // Frees the previous viewer's image before a new one is built for this slot.
      if ( mPlayerImage != null ) { mPlayerImage.Destory(); }
      
      CharId = view.Id;
      CharName = view.Name;

      DM.Player.Player player = new DM.Player.Player(CharId);
      player.Gender = view.Gender;
      player.View.Appearance.SetBodySkin("default", view.Appearance.HeadColor);
      player.View.Appearance.SetView(view.Appearance);
      player.View.Equipment.SetView(view.Equipment);
      player.View.Apply(()=>
      {
        // If the slot was destroyed before the view finished applying, the callback does nothing
        // more.
        if ( Object == null ) { return; }
        
        mPlayerImage = player.Spine.ToImage(true, true);
        mPlayerImage.SetParent(mViewPoint);
        mPlayerImage.SetScale(1.2f, 1.2f);
        
        // The image has been made from the Spine model, so the temporary player is no longer
        // needed.
        player.Destroy();

        mLoading.SetActive(false);
        mNameText.gameObject.SetActive(true);
      });
    }

    public Toggle GetToggle() { return mToggle; }

    public int CharId { get { return mCharId; } set { mCharId = value; } }

    public string CharName { get { return mNameText.text; } set { mNameText.text = value; } }
  }
}
