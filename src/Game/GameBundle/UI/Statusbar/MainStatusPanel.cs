/*
 * Shows the currently targeted monster's name, HP fraction and cast progress, along with the skill
 * name during a cast. Instead of listening for focus events, it polls the map scene's target on
 * every update. When the target is not a monster, the panel hides and unbinds. When a different
 * monster appears, it unbinds the old one and binds the new one's status and cast events. Cast
 * events drive a TimerUpdate that fills the cast image.
 */
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Monster;
using UnityEngine.UI;
using BaseGame;
using Game.GameBundle.Scene;
using UnityEngine;
using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.UI.Statusbar
{
    public class MainStatusPanel : BaseUI.BaseUIPanel
    {
        [BaseUI.UIPath("Status")]
        private Image mStatusImage;
        [BaseUI.UIPath("Name")]
        private Text mName;
        [BaseUI.UIPath("HPBar/HP/Image")]
        private Image mHP;
        [BaseUI.UIPath("SkillContent")]
        private GameObject mCast;
        [BaseUI.UIPath("SkillContent/SkillText")]
        private Text mSkillText;
        [BaseUI.UIPath("SkillContent/Cast/Image")]
        private Image mCastImage;

        private MapScene mMapScene;
        private DataModel.Monster.Monster mUnit;
        private TimerUpdate mCastTimer;
        /// <summary>
        /// Chosen by each cast-begin event and read only when a new cast timer is created.
        /// </summary>
        private bool mAutoCastEnd = false;

        private DataBindingBinder mBinder;
        private MonsterStatus mStatus;

        public MainStatusPanel() { }

        public override void Init(object[] arguments)
        {
            mMapScene = GetScene<MapScene>();
            mCast.SetActive(false);
            AddOnUpdate(OnUpdate);
        }

        /// <summary>
        /// Runs every frame. The target is cast with as, so a player or any other non-monster
        /// target counts as no target. Rebinding happens only when the instance changes, so a
        /// monster that stays targeted is bound once.
        /// </summary>
        private void OnUpdate()
        {
            DataModel.Monster.Monster mob = mMapScene.GetTarget() as DataModel.Monster.Monster;
            if (mob == null)
            {
                if (IsShow())
                {
                    Hide();
                    // Hide and UnbindData run only when the panel was showing.
                    UnbindData();
                }
            }
            else
            {
                if (mUnit != mob)
                {
                    UnbindData();
                    // mUnit is replaced only after UnbindData, which needs the old unit to remove
                    // its listeners.
                    mUnit = mob;
                    BindData(mob);
                }
                if (!IsShow())
                {
                    Show();
                }
            }
        }

        private void BindData(DataModel.Monster.Monster mob)
        {
            if (mob == null)
            {
                return;
            }

            mStatus = mob.Status;

            mBinder = new DataBindingBinder();
            mBinder.Add(() => mStatus.Name, () => Name, DataBindingFlag.ONE);
            // HP and MaxHP both feed InfoHP, whose setter ignores the value and recomputes the
            // fraction, e.g. 120 of 480 gives 0.25.
            mBinder.Add(() => mStatus.HP, () => InfoHP, DataBindingFlag.ONE);
            mBinder.Add(() => mStatus.MaxHP, () => InfoHP, DataBindingFlag.ONE);

            mob.AddListener(MapScene.EVENT_UNIT_CAST_BEGIN, CastBegin);
            mob.AddListener(MapScene.EVENT_UNIT_CAST_END, CastEnd);
        }

        private void CastBegin(int evt, BaseUnit unit, object[] args)
        {
            var castId = (int)args[0];
            var castInt = (int)args[1];
            // args[2] is the skill name shown with the bar. args[0] and args[1] are milliseconds,
            // e.g. 2000 becomes 2 seconds. args[3], when present, chooses whether the timer ends
            // the cast itself.
            var skillName = (string)args[2];
            mAutoCastEnd = true;

            if(args.Length > 3)
            {
                mAutoCastEnd = (bool)args[3];
            }
            
            mSkillText.text = skillName;
            CastBegin(castId / 1000.0f, castInt / 1000.0f);
        }

        private void CastEnd(int evt, BaseUnit unit, object[] args)
        {
            CastEnd();
        }

        /// <summary>
        /// Releases the bindings and cast listeners of the current monster, so a former target no
        /// longer drives the bar.
        /// </summary>
        private void UnbindData()
        {
            if (mBinder != null) mBinder.Clear();
            mBinder = null;
            if (mUnit != null)
            {
                mUnit.RemoveListener(MapScene.EVENT_UNIT_CAST_BEGIN, CastBegin);
                mUnit.RemoveListener(MapScene.EVENT_UNIT_CAST_END, CastEnd);
            }
            mUnit = null;
        }

        /// <summary>
        /// Stops the cast and unregisters the per-frame hook, so OnUpdate no longer runs after
        /// teardown.
        /// </summary>
        public override void Destroy()
        {
            CastEnd();
            mUnit = null;
            RemoveOnUpdate(OnUpdate);
            base.Destroy();
        }

        public string Name
        {
            get { return mName.text; }
            set { mName.text = value; }
        }

        private int InfoHP
        {
            get { return mStatus.HP; }
            set { HPPercent = (float)mStatus.HP / mStatus.MaxHP; }
        }

        public float HPPercent
        {
            get { return mHP.fillAmount; }
            set { mHP.fillAmount = value; }
        }

        /// <summary>
        /// True from a cast begin until CastEnd drops the timer.
        /// </summary>
        public bool IsCast()
        {
            return mCastTimer != null;
        }

        /// <summary>
        /// An existing timer is reset, not rebuilt, so its callbacks, including the auto-end
        /// choice, remain those of the cast that created it.
        /// </summary>
        private void CastBegin(float castTime, float startTime)
        { // seconds
            if (mCastTimer == null)
            {
                mCast.SetActive(true);
                if (mAutoCastEnd)
                {
                    mCastTimer = new TimerUpdate(castTime, startTime, (timer, time) =>
                    {
                        mCastImage.fillAmount = time / castTime;
                    }, CastEnd);
                }
                else
                {
                    mCastTimer = new TimerUpdate(castTime, startTime, (timer, time) =>
                    {
                        mCastImage.fillAmount = time / castTime;
                    }, null);
                }
            }
            else
            {
                mCastTimer.Reset(castTime);
            }
            mCastImage.fillAmount = 0;
        }

        private void CastEnd()
        {
            if (mCastTimer != null)
            {
                mCastTimer.Destory();
                mCastTimer = null;
                mCast.SetActive(false);
            }
        }
    }
}
