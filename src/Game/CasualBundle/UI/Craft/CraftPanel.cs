  /*
   * Shows a craft in progress. It listens for CraftDetailPanel's EVENT_CRAFT and takes the
   * maximums for progress, success rate and durability from that detail packet. It then resets the
   * four counters and shows itself once the item icon loads. The Progress, Rate, Durability and
   * Count setters each write their value straight into the matching text and fill image, so later
   * updates only need to assign the property.
   */
  using UnityEngine;
  using UnityEngine.Events;
  using UnityEngine.UI;
  using BaseGame;
  using BaseUI;
  using Service;
  using Game.GameBundle.Controller;
  using Game.GameBundle.Network;
  using Game.GameBundle.UI;
  using Game.GameBundle.DataModel;
  using Game.GameBundle.DataModel.Craft;
  using Game.GameBundle.DataModel.Item;
  using Game.GameBundle.Scene;

  namespace Game.CasualBundle.UI.Craft {
      public class CraftPanel : BaseUIPanel {
          #region UI Parameters
          [UIPath("Item/Icon")]
          private Image mIcon;
          [UIPath("OverallRate/ValueText")]
          private Text mPercent;
          [UIPath("NameText")]
          private Text mNameText;

          [UIPath("Progress/AmountText")]
          private Text mProgressAmount;
          [UIPath("Progress/Bar/FillImage")]
          private Image mProgressFill;

          [UIPath("SuccessRate/AmountText")]
          private Text mSuccessRateAmount;
          [UIPath("SuccessRate/Bar/FillImage")]
          private Image mSuccessRateFill;

          [UIPath("Durability/ValueText")]
          private Text mDurabilityAmount;
          [UIPath("Durability/MaxValueText")]
          private Text mMaxDurabilityAmount;

          [UIPath("HitCount/ValueText")]
          private Text mCountText;

          [UIPath("CloseButton")]
          private Button mCloseButton;
          #endregion

          public CraftPanel() { }

          private int mProgress;
          private int mProgressMax;
          /// <summary>
          /// The fill is value over mProgressMax, so OnCraft must set the maximum before the first
          /// assignment; 3 of 10 shows 3/10 and fills 0.3.
          /// </summary>
          public int Progress {
              get { return mProgress; }
              set {
                  mProgress = value;
                  mProgressAmount.text = value.ToString() + "/" + mProgressMax.ToString();
                  mProgressFill.fillAmount = (float)value/(float)mProgressMax;
              }
          }

          private int mRate;
          private int mRateMax;
          /// <summary>
          /// The same ratio drives the bar and the percent text, which rounds to a whole number: 30
          /// of 40 shows 30/40, fills 0.75 and reads 75%.
          /// </summary>
          public int Rate {
              get { return mRate; }
              set {
                  mRate = value;
                  mSuccessRateAmount.text = value.ToString() + "/" + mRateMax.ToString();
                  mSuccessRateFill.fillAmount = (float)value/(float)mRateMax;
                  mPercent.text = ((float)value / (float)mRateMax * 100).ToString("0") + "%";
              }
          }

          private int mDurability;
          private int mDurabilityMax;
          /// <summary>
          /// Only the current value is written here; the max text is set once in OnCraft.
          /// </summary>
          public int Durability {
              get { return mDurability; }
              set {
                  mDurability = value;
                  mDurabilityAmount.text = value.ToString();
              }
          }

          private int mCount;
          public int Count {
              get { return mCount; }
              set {
                  mCount = value;
                  mCountText.text = value.ToString();
              }
          }

          public override void Init(object[] arguments) {
              mCloseButton.onClick.AddListener(Hide);

              // CraftDetailPanel must already be registered when Init runs, because the listener
              // is attached to it here.
              GetPanel<CraftDetailPanel>().AddListener(CraftDetailPanel.EVENT_CRAFT,OnCraft);
          }

          private void OnCraft(int evt, object[] arguments){
              PacketCraftDetail detail = (PacketCraftDetail)arguments[0];
              // The maximums are stored before the resets below, because the Progress and Rate
              // setters divide by them.
              mProgressMax = detail.Progress;
              mDurabilityMax = detail.Durability;
              mMaxDurabilityAmount.text = detail.Durability.ToString();
              mRateMax = detail.Quality;

              Progress = 0;
              Rate = 0;
              // Durability starts full, and Count, the hit count, starts at zero.
              Durability = mDurabilityMax;
              Count = 0;

              // The panel appears only after the item loads, so the icon and name are in place
              // when it shows.
              ItemResource.Instance.LoadItemAsync(detail.ItemId, item => {
                  mIcon.sprite = item.Icon;
                  mNameText.text = item.Name;
                  Show();
              });
          }

          public override void Destroy() {
              base.Destroy();
          }
      }
  }
