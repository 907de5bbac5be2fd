/*
 * Shows timed banners over the map, driven by MapScene events subscribed to in Init. When a map
 * finishes loading, a scaling banner shows the text looked up for that map. A job switch also
 * shows a scaling banner, and SetAnnouncement with tick -1 shows a fading quest banner. While mRun
 * is set, new banner requests are ignored; Hide and the start of a map load clear it. Each banner
 * runs on chained timers: grow or fade in, hold for mTick seconds, shrink or fade out, then hide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;
using Game.GameBundle.Scene;
using Game.GameBundle.Map;
using Components;

namespace Game.GameBundle.UI
{
    class AnnouncementPanel : BaseUIPanel
    {
        private MapScene mMapScene;

        public const int EVENT_NPC_TALK = 10;

        [UIPath ("BG")]
        private Image mBG;
        [UIPath ("Title")]
        private Text mTitleText;
        [UIPath ("SubTitle")]
        private Text mSubTitleText;
        [UIPath ("AnnounmentQuest")]
        private GameObject mAnnounmentQuest;
        [UIPath ("AnnounmentQuest/Title/BGMiddle/Title")]
        private Text mQuestTitleText;
        [UIPath ("AnnounmentQuest/SubTitle/BGMiddle/SubTitle")]
        private Text mQuestSubTitleText;
        /// <summary>
        /// Holds the time in seconds between a banner appearing and starting to disappear.
        /// </summary>
        private float mTick;
        /// <summary>
        /// True while a banner animation runs; while it is set, new banner requests are ignored.
        /// </summary>
        private bool mRun;
        /// <summary>
        /// True while the quest banner runs, so the main banner's late hide timer leaves it alone.
        /// </summary>
        private bool mIsQuest;
        private bool mEnded;

        public AnnouncementPanel()
        {

        }

        public override void Init(object[] arguments)
        {
            this.mMapScene = this.GetScene<Game.GameBundle.Scene.MapScene>();
            // MapScene.EVENT_SWITCH_JOB carries a JobID in arguments[0]; MapScene.EVENT_LOAD_MAP_END
            // carries the loaded MapWorld in arguments[0].
            this.mMapScene.AddListener(MapScene.EVENT_SWITCH_JOB, new ListenerCallback(this.OnAnnouncementSwitchJob));
            this.mMapScene.AddListener(MapScene.EVENT_LOAD_MAP_BEGIN, new ListenerCallback(this.OnLoadMapBegin));
            this.mMapScene.AddListener(MapScene.EVENT_LOAD_MAP_END, new ListenerCallback(this.OnLoadMapEnd));
            // mTick starts at 0, and a quest banner shown before any other banner uses that as its
            // hold time.
            this.mTick = 0f;
        }     

        private void OnLoadMapBegin(int evt, object[] arguments)
        {
            this.mRun = false;
            base.Hide();
        }

        private void OnLoadMapEnd(int evt, object[] arguments)
        {
            MapWorld mapWorld = (MapWorld) arguments[0];
            // The NPC-talk event fires on every finished map load, even when no banner text is
            // found.
            Dispatch(AnnouncementPanel.EVENT_NPC_TALK);
            string mapResourceData = Service.MapResource.Instance.GetMinimapData(mapWorld.Name);
            if (mapResourceData != null)
            {
                this.SetAnnouncement(mapResourceData.ToString(), string.Empty, 3000);
            }
        }

        public void SetAnnouncement(string title, string subTitle, int tick)
        {
            // A tick of -1 selects the fading quest banner instead of the scaling one.
            if (tick == -1)
            {
                this.SetAnnouncementQuest(title, subTitle, 3);
            }
            else if (!this.mRun)
            {
                this.ResetBanner();
                this.mTitleText.text = title;
                this.mSubTitleText.text = subTitle;
                // Example: a tick of 3000 gives a 3 s hold, so the banner hides about 0.5 + 3 +
                // 1.1 = 4.6 s after it appears.
                this.mTick = ((float) tick) / 1000f;
                base.Show();
                this.ScaleTo();
            }
            
        }

        public void SetAnnouncementQuest(string title, string subTitle, int tick)
        {
            if (!this.mRun)
            {
                // The main banner parts are made fully transparent so that only the quest banner
                // is visible.
                this.mBG.color = new Color(1f, 1f, 1f, 0f);
                Color titleColor = mTitleText.color;
                titleColor.a = 0f;
                this.mTitleText.color = titleColor;
                Color subTitleColor = mSubTitleText.color;
                subTitleColor.a = 0f;
                this.mSubTitleText.color = subTitleColor;
                this.mObject.transform.localPosition = new Vector3(0f, 140f);
                this.mIsQuest = true;
                this.mRun = true;
                this.mAnnounmentQuest.SetActive(true);
                // Moving the panel to the last sibling draws it above the other UI under the same
                // parent.
                this.Object.transform.SetAsLastSibling();
                this.mQuestTitleText.text = title;
                this.mQuestSubTitleText.text = subTitle;
                base.Show();
                // The banner fades in over 1 s, starts fading out 1.1 s + mTick later, and hides
                // 1.1 s after that. This mTick is whatever the last banner left; with 0 it hides
                // at 2.2 s.
                iTween.FadeTo(this.mAnnounmentQuest, 1f, 1f);
                this.AddTimer(1.1f + this.mTick, delegate(Timer timer, object[] args)
                {
                    iTween.FadeTo(this.mAnnounmentQuest, 0f, 1f);
                    AddTimer(1.1f, delegate(Timer timer2, object[] args2)
                    {
                        this.mIsQuest = false;
                        this.Hide();
                        
                    });
                });
            }
        }

        /// <summary>The main banner opaque again (a quest banner fades it out) and at its place.</summary>
        private void ResetBanner()
        {
            this.mBG.color = new Color(1f, 1f, 1f, 1f);
            Color titleColor = mTitleText.color;
            titleColor.a = 1f;
            this.mTitleText.color = titleColor;
            Color subTitleColor = mSubTitleText.color;
            subTitleColor.a = 1f;
            this.mSubTitleText.color = subTitleColor;
            this.mObject.transform.localPosition = new Vector3(0f, 140f);
        }

        public void OnAnnouncementSwitchJob(int evt, object[] arguments)
        {
            if (!this.mRun)
            {
                this.ResetBanner();
                string job = string.Empty;
                // arguments[0] must be a JobID, and its enum name is placed in the fixed message.
                job = ((JobID)arguments[0]).ToString();
                this.mTitleText.text = "สลับอาชีพเป็น " + job + " สำเร็จ";
                this.mSubTitleText.text = "สลับอาชีพ";
                this.mTick = 2f;
                base.Show();
                this.ScaleTo();
            }
                
        }

        private void ScaleTo()
        {
            // The background takes the wider text's preferred width plus 100 and keeps a fixed
            // height. For example, title widths of 300 and 200 give a 400-wide background.
            if (mTitleText.preferredWidth > mSubTitleText.preferredWidth)
            {
                this.mBG.rectTransform.sizeDelta = new Vector2(mTitleText.preferredWidth + 100f, 86.7f);
            }
            else
            {
                this.mBG.rectTransform.sizeDelta = new Vector2(mSubTitleText.preferredWidth + 100f, 86.7f);
            }
            
            // Background and title are collapsed to zero width before they grow back to full width
            // over 0.5 s.
            this.mBG.rectTransform.localScale = new Vector3(0f, 1f);
            this.mTitleText.rectTransform.localScale = new Vector3(0f, 1f);
            this.mRun = true;
            iTween.ScaleTo(this.mBG.gameObject, new Vector3(1f, 1f), 0.5f);
            iTween.ScaleTo(this.mTitleText.gameObject, new Vector3(1f, 1f), 0.5f);
            iTween.ScaleTo(this.mSubTitleText.gameObject, new Vector3(1f, 1f), 0.5f);
            this.AddTimer(0.5f + this.mTick, delegate(Timer timer, object[] args)
            {
                iTween.ScaleTo(this.mBG.gameObject, new Vector3(0f, 1f), 0.5f);
                iTween.ScaleTo(this.mTitleText.gameObject, new Vector3(0f, 1f), 0.5f);
                iTween.ScaleTo(this.mSubTitleText.gameObject, new Vector3(0f, 1f), 0.5f);
                AddTimer(1.1f, delegate(Timer timer2, object[] args2)
                {
                    // The hide is skipped while a quest banner runs, so this late timer does not
                    // close it.
                    if (!this.mIsQuest)
                    {
                        this.Hide();
                    }
                    
                });
            });
        }

        private void onFadeInComeplete(Timer timer, params object[] arguments)
        {
            if (!this.mRun)
            {
                this.mRun = true;
                this.mTick--;
                this.mObject.AddComponent<Tween>().FadeOut(this.mObject, 1f, this.mTick, new TimerCallback(this.onFadeOutComeplete));
                this.mTitleText.gameObject.AddComponent<Tween>().FadeOut(this.mTitleText.gameObject, 1f, this.mTick, new TimerCallback(this.onFadeOutComeplete));
                this.mSubTitleText.gameObject.AddComponent<Tween>().FadeOut(this.mSubTitleText.gameObject, 1f, this.mTick, new TimerCallback(this.onFadeOutComeplete));
            }
                
        }

        private void onFadeOutComeplete(Timer timer, params object[] arguments)
        {
            base.Hide();
            this.mRun = false;
        }

        /// <summary>
        /// Only the scene calls this (the banners show with base.Show), to show again what its Hide
        /// found shown; a banner that ended meanwhile stays hidden.
        /// </summary>
        public override void Show()
        {
            if (!this.mEnded) base.Show();
        }

        public override void Hide()
        {
            // A Hide of a banner already hidden is, for the scene's Show, one that ended meanwhile.
            this.mEnded = !this.IsShow();
            base.Hide();
            // Clearing mRun lets the next banner request start.
            this.mRun = false;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
