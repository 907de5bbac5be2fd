  /*
   * Draws the fishing fight. The fish icon moves vertically between -50 and 50 as the meter, a
   * fill image shows the remaining wire, and a notice icon warns when wire runs low.
   * Show(direction) fires EVENT_BEGIN_FIGHT and places the panel left or right depending on the
   * facing, and every Hide fires EVENT_END_FIGHT. Initialize resets the gauges and icon and can be
   * called again between fights.
   */
  using UnityEngine;
  using UnityEngine.UI;
  using BaseGame;
  using BaseUI;
  using Service;
  using Game.GameBundle.Controller;
  using Game.GameBundle.Network;
  using Game.GameBundle.DataModel.Fish;

  namespace Game.CasualBundle.UI.Fishing {
      public class FishingPanel : BaseUIPanel {
          #region Event of FishingPanel
          public const int EVENT_BEGIN_FIGHT = 11;
          public const int EVENT_END_FIGHT = 12;
          #endregion

          private const float MeterEmpty = -50f;
          private const float MeterFull = 50f;
          private const float WireEmpty = 0f;
          private const float WireMax = 1f;

          #region UI Parameters
          [UIPath("FishingGauge/Value/Icon")]
          private Image mFishIcon;
          [UIPath("WireGauge/Value")]
          private Image mWireValue;
          [UIPath("WireGauge/Icon")]
          private Image mNotic;
          [UIPath("Distance/Text")]
          private Text mDistance;
          #endregion

          private Sprite mDefaultFishIcon;

          public FishingPanel() { }

          public float WireValue {
              get { return mWireValue.fillAmount; }
              set {
                  // Negative values clamp to 0; the notice turns on at a fill of 0.2 or less, so
                  // 0.15 shows it and 0.25 hides it.
                  float value2 = value;
                  if(value2 < 0)
                      value2 = 0;
                  mWireValue.fillAmount = value2;

                  if(mWireValue.fillAmount <= 0.2f){
                      mNotic.gameObject.SetActive(true);
                  } else {
                      mNotic.gameObject.SetActive(false);
                  }
              }
          }

          public float MeterGauge {
              get { return mFishIcon.transform.localPosition.y; }
              set {
                  mFishIcon.transform.localPosition = Vector3.up * value;
                  // Distance counts down toward the top of the meter: value 0 shows 5.00, 50 shows
                  // 0.00 and -50 shows 10.00.
                  mDistance.text = ((50 - value) / 10).ToString("0.00");
              }
          }

          public bool IsMeterEmpty(){
              return (mFishIcon.transform.localPosition.y <= MeterEmpty);
          }

          public bool IsMeterFull(){
              return (mFishIcon.transform.localPosition.y >= MeterFull);
          }


          public bool IsWireFull(){
              // Returns true once the wire fill is at or below WireEmpty, which is 0.
              return (mWireValue.fillAmount <= WireEmpty);
          }
          public FishMode FishIcon{
              set {
                  string sprite = string.Empty;
                  switch(value){
                      case FishMode.A :  sprite = "fishing_a"; break;
                      case FishMode.B :  sprite = "fishing_b"; break;
                      case FishMode.C :  sprite = "fishing_c"; break;
                      case FishMode.D :  sprite = "fishing_d"; break;
                  }
                  mFishIcon.sprite = UIResource.Instance.GetInterfaceSprite(sprite);
              }
          }

          public override void Init(object[] arguments) {
              // The default sprite is loaded before Initialize, because Initialize assigns it to
              // the fish icon.
              mDefaultFishIcon = UIResource.Instance.GetInterfaceSprite("fishing_icon");
              Initialize();
          }

          public void Initialize(){
              mFishIcon.transform.localPosition = Vector2.zero;
              mDistance.text  = "0.0";
              mWireValue.fillAmount = WireMax;
              MeterGauge = 0;
              mFishIcon.sprite = mDefaultFishIcon;
              mNotic.gameObject.SetActive(false);
          }

          public void Show(int direction) {
              Dispatch(EVENT_BEGIN_FIGHT);
              // Directions 2 to 5 put the panel at x = 80 and the rest at -60, so direction 3
              // gives 80; values outside 0 to 7 throw IndexOutOfRangeException.
              int[] angle = new int[8]{-60, -60, 80, 80, 80, 80, -60, -60};
              mObject.transform.localPosition = Vector3.right * angle[direction];
              Show();
          }

          public override void Hide() {
              // Fires on every Hide, including when FishingStartPanel hides this panel because the
              // player faces land, so listeners can get an end event without a prior begin.
              Dispatch(EVENT_END_FIGHT);
              base.Hide();
          }
      }
  }
