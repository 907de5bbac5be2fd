/*
 * A modal dialog for choosing how many of an item to move in a trade. Show resets the amount to 1,
 * stores both slots, and caps the amount at the drop slot's item count. It opens modally only
 * after the item's icon and name have loaded. Plus never raises the amount past the cap, minus
 * never lowers it below 1, and OK dispatches EVENT_OK with both slots and the amount before
 * hiding.
 */
using BaseUI;
using UnityEngine.UI;
using Service;

namespace Game.OtherBundle.UI.Trade
{
  using Inventory = GameBundle.UI.Inventory;
  
  public class TradeAmountPanel: BaseUI.BaseUIPanel
  {
    public const int EVENT_OK = 11;

    [UIPath("Item/Icon")]
    private Image mIcon;

    [UIPath("Name")]
    private Text mName;

    [UIPath("CancelButton")]
    private Button mCancelButton;

    [UIPath("OkButton")]
    private Button mOkButton;

    [UIPath("Amount/Text")]
    private Text mAmount;

    [UIPath("PlusButton")]
    private Button mPlusButton;

    [UIPath("MinusButton")]
    private Button mMinusButton;

    private Inventory.InventorySlot mSlot;

    private Inventory.InventorySlot mDropSlot;

    private int mMaxAmount;

    public TradeAmountPanel() { }

    /// <summary>
    /// The amount is stored only as the displayed text, so every read parses it again.
    /// </summary>
    private int Amount { get { return int.Parse(mAmount.text); } }

    public override void Init(object[] arguments)
    {
      mCancelButton.onClick.AddListener(Hide);

      mOkButton.onClick.AddListener(() =>
      {
        Dispatch(EVENT_OK, mSlot, mDropSlot, Amount);
        Hide();
      });

      mPlusButton.onClick.AddListener(()=>
      {
        if ( Amount < mMaxAmount )
        {
          mAmount.text = (Amount + 1).ToString();
        }
      });

      mMinusButton.onClick.AddListener(()=>
      {
        if ( Amount > 1 )
        {
          mAmount.text = (Amount - 1).ToString();
        }
      });
    }

    public void Show( Inventory.InventorySlot slot, Inventory.InventorySlot dropSlot )
    {
      mAmount.text = "1";
      mSlot = slot;
      mDropSlot = dropSlot;
      // For example, a drop slot holding 5 allows amounts from 1 to 5.
      mMaxAmount = dropSlot.ItemAmount;

      mIcon.enabled = false;
      ItemResource.Instance.LoadItemAsync(dropSlot.ItemId, (item) =>
      {
        // A result for another item id is ignored, and in that case the panel is never shown.
        if ( dropSlot.ItemId == item.Id )
        {
          mIcon.sprite = item.Icon;
          mName.text = item.Name;
          mIcon.enabled = true;
          ShowModal();
        }
      });
    }
  }
}
