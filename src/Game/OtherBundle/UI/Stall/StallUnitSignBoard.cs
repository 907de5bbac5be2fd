/*
 * A clickable sign attached above a unit. The constructor parents it to the unit's object 140
 * units up, starts it hidden, and makes the board button dispatch EVENT_SELECT with the unit's id.
 * The setters only change the text, the board sprite and whether the button can be clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using Service;

namespace Game.OtherBundle.UI.Stall
{
  using DM = Game.GameBundle.DataModel;

  public class StallUnitSignBoard: BaseUI.BaseUI
  {
    public const int EVENT_SELECT = 10;

    [UIPath("Board")]
    private Button mButton;

    [UIPath("Board")]
    private Image mBoardImage;

    [UIPath("Board/Text")]
    private Text mMessageText;

    private DM.Unit.BaseUnit mUnit;

    public StallUnitSignBoard( DM.Unit.BaseUnit unit )
    {
      mUnit = unit;

      // Passing false for worldPositionStays makes the offset below relative to the unit.
      this.Object.transform.SetParent( unit.Object.transform, false );
      this.Object.transform.localPosition = new UnityEngine.Vector3(0, 140, 0);

      this.Object.SetActive(false);

      mButton.onClick.AddListener(() => {
        this.Dispatch(EVENT_SELECT, mUnit.Id);
      });
    }

    public string BoardMessage { set { mMessageText.text = value; } }

    public Sprite SetBoardImage { set { mBoardImage.sprite = value; } }

    public bool SetButtonActive { set { mButton.interactable = value; } }
  }
}
