/*
 * A trade menu panel with a close button that dispatches EVENT_CLOSE and a money label that tracks
 * the player's gold. The first Show fetches the player status from the map scene and binds its
 * gold to the Gold setter. Later shows reuse that binding.
 */
using UnityEngine.UI;

using BaseUI;
using BaseGame;
using DM = Game.GameBundle.DataModel;


namespace Game.OtherBundle.UI.Trade
{
  public class TradeMenuPanel: BaseUIPanel
  {
    public const int EVENT_CLOSE = 11;

    [UIPath("CloseButton")]
    private Button mCloseButton;

    [UIPath("Money/Value")]
    private Text mCurrentMoneyText;

    private DM.MMO.Status mStatus;

    private DataBindingBinder mBinder;

    public TradeMenuPanel() { }

    public override void Init(object[] arguments)
    {
      mCloseButton.onClick.AddListener(() => Dispatch(EVENT_CLOSE));
    }

    public override void Show()
    {
      // The binding is made only once, on the first Show. mStatus stays null until then, so
      // reading Gold earlier would throw.
      if ( mBinder == null )
      {
        mStatus = GetScene<GameBundle.Scene.MapScene>().GetPlayerStatus();
        mBinder = new BaseGame.DataBindingBinder();
        mBinder.Add(() => mStatus.Gold,
                    () => Gold,
                    DataBindingFlag.ONE);
      }

      base.Show();
    }
    
    /// <summary>
    /// Gold reads from the status but writes only the label, which lets the binder push the status
    /// gold into the display. N0 adds the current culture's group separators, for example 1234567
    /// as 1,234,567.
    /// </summary>
    public int Gold { get { return mStatus.Gold; } set { mCurrentMoneyText.text = value.ToString("N0"); } }
  }
}
