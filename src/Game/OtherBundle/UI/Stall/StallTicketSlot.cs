/*
 * A selectable row for one stall ticket item. The constructor stores the ids. An item id of 0
 * shows fixed placeholder text with the icon and detail hidden; any other id starts an
 * asynchronous item load that fills in the name and icon when it returns. Destroy removes the icon
 * object first, so a load that finishes later finds a null icon and stops.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using Service;

namespace Game.OtherBundle.UI.Stall
{
  public class StallTicketSlot: BaseUI.BaseUI
  {
    [UIPath("")]
    private Toggle mToggle;

    [UIPath("Icon")]
    private Image mIcon;

    [UIPath("NameText")]
    private Text mName;

    [UIPath("MiniDetailText")]
    private Text mDetail;

    private int mId;

    private int mInvId;

    private int mItemId;

    public StallTicketSlot( int id, int itemId, int invId )
    {
      mId = id;
      mItemId = itemId;
      mInvId = invId;

      // The icon stays hidden until a matching item has loaded, so no stale or empty sprite is
      // shown.
      mIcon.enabled = false;

      // An item id of 0 skips the load entirely and shows only the fixed placeholder text.
      if ( itemId == 0 )
      {
        mName.text = "ไม่มีตั๋วตั้งร้านค้า";
        Object.SetActive(true);
        // With the detail text hidden, the name is moved to a fixed local offset.
        mName.transform.localPosition = new Vector3(-55f, 15);
        mDetail.gameObject.SetActive(false);
        mIcon.gameObject.SetActive(false);
        return;
      }
      
      ItemResource.Instance.LoadItemAsync(itemId, (item) => {

        // The row may already be destroyed when the load completes.
        if ( mIcon == null )
          return;

        // A result for a different item id is ignored, leaving the icon hidden.
        if ( itemId == item.Id )
        {
          mName.text = item.Name;
          mIcon.sprite = item.Icon;
          mIcon.enabled = true;
        }


      });
    }

    public Toggle Button { get { return mToggle; } }

    public int Id { get { return mId; } }

    public int ItemId { get { return mItemId; } }

    public int InventoryIndex { get { return mInvId; } }

    public override void Destroy()
    {
      if ( mIcon != null )
      {
        UnityEngine.Object.DestroyImmediate(mIcon.gameObject);
        mIcon = null;
      }
      base.Destroy();
    }
  }
}
