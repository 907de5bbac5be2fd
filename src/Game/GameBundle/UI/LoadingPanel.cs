/*
 * Full-screen loading overlay kept as a single instance that is created on first use and starts
 * hidden. LoadingShow fades a colored image in and can show a location label with a map-type icon.
 * LoadingHide fades it out and then hides the panel. Each fade runs as an update callback, and
 * when it ends it dispatches EVENT_FINISH and then removes all listeners, so callbacks passed to
 * the static methods fire once. If the panel is already in the requested state, the callback is
 * invoked at once with an empty argument array.
 */
using BaseUI;
using UnityEngine;
using BaseGame;
using UnityEngine.UI;
using Game.GameBundle.Controller;

namespace Game.GameBundle.UI
{
    public class LoadingPanel : BaseUI.BaseUI
    {
        public const int EVENT_FINISH = 10;

        private static LoadingPanel mInstance = null;

        private Image mImage;
        private bool mRunning;
        private Color mColor;
        /// <summary>
        /// 0 while a show fade is current and 1 for a hide fade; RunHide uses it to tell which
        /// timer mRunning refers to.
        /// </summary>
        private float mFlag;
        private float mTimer;
        [UIPath("LoadingLocation")]
        private GameObject mLoadingLocation;
        [UIPath("LoadingLocation/LocationText")]
        private Text mLocationTxt;
        [UIPath("LoadingLocation/HeadImg")]
        private Image mLocationImg;
        [UIPath("LoadingIcon")]
        private GameObject mLoadingIcon;

        public LoadingPanel()
        {
            // Parented under the loading UI root, with size delta and positions zeroed relative to
            // its anchors.
            mObject.transform.SetParent(Core.UILoading.transform);
            mImage = mObject.GetComponent<Image>();
            mImage.rectTransform.localPosition = Vector3.zero;
            mImage.rectTransform.sizeDelta = Vector2.zero;
            mImage.rectTransform.anchoredPosition = Vector2.zero;
            mColor = new Color32(40, 50, 120, 255);
        }

        public static LoadingPanel GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new LoadingPanel();
                mInstance.Hide();
            }
            return mInstance;
        }

        private void OnShowTimer()
        {
            mTimer += Time.deltaTime;
            // Alpha reaches 1 after 0.5 s (0.25 s gives 0.5), then the overlay stays opaque until
            // the 1.5 s mark ends the show.
            mColor.a = mTimer / 0.5f;
            mImage.color = mColor;
            if (mTimer >= 1.5f)
            {
                mRunning = false;
                RemoveOnUpdate(OnShowTimer);
                // Listeners are cleared only after dispatching, so callbacks registered for this
                // fade run, and later fades start with none.
                Dispatch(EVENT_FINISH);
                RemoveListeners();
            }
        }

        private void OnHideTimer()
        {
            mTimer += Time.deltaTime;
            // Fades alpha from 1 to 0 over the first 0.5 s and keeps the location label off; the
            // panel is hidden at the 1 s mark.
            if(mTimer <= 0.5f)
            {
                mLoadingLocation.SetActive(false);
                mColor.a = 1f - mTimer / 0.5f;
                mImage.color = mColor;
            }
            if (mTimer >= 1f)
            {
                mRunning = false;
                RemoveOnUpdate(OnHideTimer);
                Dispatch(EVENT_FINISH);
                RemoveListeners();
                Hide();
            }
        }

        private void RunShow(string mapName)
        {
            if(!mRunning)
            {
                Show();
                mRunning = true;
                if(mapName != null)
                {
                    mLocationTxt.text = Service.MapResource.Instance.GetMinimapData(mapName);
                    // Icon choice: a name containing _city_ is a town. With warpto prefixed, a
                    // name starting with dun_ matches, as dun_cave becomes warptodun_cave.
                    // Anything else gets the out-of-town icon.
                    if (mapName.Contains("_city_"))
                    {
                        mLocationImg.sprite = Service.UIResource.Instance.GetInterfaceSprite("loading_title_town");
                    }
                    else if (("warpto" + mapName).Contains("warptodun_"))
                    {
                        mLocationImg.sprite = Service.UIResource.Instance.GetInterfaceSprite("loading_title_dungeon");
                    }
                    else
                    {
                        mLocationImg.sprite = Service.UIResource.Instance.GetInterfaceSprite("loading_title_out_of_town");
                    }
                    mLoadingLocation.SetActive(true);
                    // The label box width follows the text's preferred width plus 20 and keeps its
                    // current height.
                    mLoadingLocation.GetComponent<RectTransform>().sizeDelta = new Vector2(mLocationTxt.preferredWidth+20, mLoadingLocation.GetComponent<RectTransform>().rect.height);
                }
                else
                {
                    mLoadingLocation.SetActive(false);
                }
                mFlag = 0f;
                mTimer = 0f;
                mColor.a = 0f;
                mImage.color = mColor;
                AddOnUpdate(OnShowTimer);
            }
        }

        private void RunHide()
        {
            // A show still fading in is cancelled without dispatching, so its listeners remain and
            // fire when this hide finishes; if a hide is already running, the call does nothing.
            if (mRunning && mFlag == 0f)
            {
                RemoveOnUpdate(OnShowTimer);
                mRunning = false;
            }
            if (!mRunning)
            {
                mRunning = true;
                mFlag = 1f;
                mTimer = 0f;
                mColor.a = 1f;
                mImage.color = mColor;
                AddOnUpdate(OnHideTimer);
            }
        }

        public static void LoadingShow(ListenerCallback callback = null)
        {
            LoadingShow(null, callback);
        }

        public static void LoadingShow(string mapName, ListenerCallback callback = null)
        {
            LoadingPanel instance = GetInstance();
            if (instance.IsShow())
            {
                if (callback != null)
                {
                    // While the panel counts as shown, no fade is restarted and the callback runs
                    // immediately instead of waiting.
                    callback(EVENT_FINISH, new object[0]);
                }
                return;
            }
            instance.RunShow(mapName);
            if (callback != null)
            {
                instance.AddListener(EVENT_FINISH, callback);
            }
        }

        public static void LoadingHide(ListenerCallback callback = null)
        {
            LoadingPanel instance = GetInstance();
            if (!instance.IsShow())
            {
                if(callback != null)
                {
                    callback(EVENT_FINISH, new object[0]);
                }
                return;
            }
            instance.RunHide();
            if (callback != null)
            {
                instance.AddListener(EVENT_FINISH, callback);
            }
        }
    }
}
