/*
 * Plays a full-screen movie for a chosen character slot and then moves on to an in-game cut scene.
 * Init reads the movie name and slot from its arguments and binds the ActivePlayer packet event.
 * ShowLoadingDeley waits 1.2 seconds, shows the panel, starts the movie coroutine and hides the
 * loading screen; the coroutine then leaves the channel and creates the cut scene. An ActivePlayer
 * reply shows loading, orders the balloon, main UI and loading canvases, then creates the map
 * scene.
 */
using UnityEngine;
using System.Collections;
using BaseUI;
using BaseGame;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;

namespace Game.GameBundle.UI
{
    public class MoviePanel : BaseUIPanel
    {
        public SceneController cScene;
        public PacketController cPacket;
        public GameController cGame;
        private PacketBinder mPacketBinder;
		private PacketBinder mServerBinder;
        private float mDeleyTime;
        private float mMovietime;
        private int mSlot;
        private string mMovieName;

        public override void Init(object[] arguments)
        {
            // Expects arguments[0] to be the movie name string and arguments[1] a boxed int slot;
            // other types fail the casts.
            mMovieName = (string)arguments[0];
            mSlot = (int)arguments[1];
            PacketEvent Event = cPacket.GetPacketEvent();
			mPacketBinder = cPacket.CreateBinder();
            // The Action<bool, string> type selects the private two-argument OnActivePlayer
            // overload, not the public one that sends the request.
            mPacketBinder.Add<System.Action<bool, string>>("ActivePlayer", Event.ActivePlayer, OnActivePlayer);
        }

		public void ShowLoadingDeley()
		{
            AddTimer(1.2f, (Timer t, object[] a) => {
                Show();
                OnRunMovie();
                LoadingPanel.LoadingHide();
                t.Destory();
            });
		}

        public void OnRunMovie()
        {
            StartCoroutine(streamVideo(mMovieName + ".mp4"));
        }

        private IEnumerator streamVideo(string video)
        {
            Handheld.PlayFullScreenMovie(video, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
            // The in-game cut scene starts 1.5 seconds after the movie call returns, so the
            // request is not sent while the full-screen movie is starting.
            yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(1.5f); 
            OnInGameCutScene();
        }

        public void OnActivePlayer()
        {
            cGame.plySlotInfo(mSlot);
            cPacket.ActivePlayer(mSlot);
        }

        public void OnInGameCutScene()
        {
            cGame.plySlotInfo(mSlot);
            cPacket.LeaveChannel();
            cScene.Create<Game.GameBundle.Scene.CutScene>("CS00001");
        }

        private void OnActivePlayer(bool success, string message)
        {
            cPacket.Wait(true);
            Core.UnLockUI();
            LoadingPanel.LoadingShow((int evt, object[] args) => {
                // Sorting orders 0, 1 and 2 draw the balloon canvas lowest, the main UI above it
                // and the loading canvas on top.
                var uiCanvasBalloon = Core.UIBalloon.GetComponent<Canvas>();
                uiCanvasBalloon.renderMode = RenderMode.ScreenSpaceOverlay;
                uiCanvasBalloon.sortingOrder = 0;
                var uiCanvas = Core.UI.GetComponent<Canvas>();
                uiCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
                uiCanvas.sortingOrder = 1;
                var uiLoadingCanvas = Core.UILoading.GetComponent<Canvas>();
                uiLoadingCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
                uiLoadingCanvas.sortingOrder = 2;
                cScene.Create<MapScene>();
            });
        }

    }
}
