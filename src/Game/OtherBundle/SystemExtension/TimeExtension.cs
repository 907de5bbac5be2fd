/*
 * Sets the map's lighting and ambience from the server's time-of-day environment. On map load it
 * builds the lights of the lightEnvironment layer and requests the environment; each
 * MapEnvironment packet then picks the filter colour, whether the player light may be on, which
 * environment lights show, and which ambient sound plays. Warps, activated checkpoints and the
 * player get point lights as they spawn, and every frame the camera filter's background fades
 * toward the target colour held in mEnvClr.
 */
using BaseGame;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Warp;
using Libraries;
using Game.GameBundle.Map;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Game.OtherBundle.DataModel;
using Service;
using Settings;
using UnityEngine;


namespace Game.OtherBundle.SystemExtension
{
    public class TimeExtension : BaseSystemExtension<MapScene>
    {
        public PacketController cPacket;
        private PacketBinder mPacketBinder;

        private MapController cMap;
        private MapWorld mMap;
        /// <summary>
        /// Camera under the main camera's SpriteLightKit child; its background colour is the
        /// environment tint.
        /// </summary>
        private Camera mCameraFilter;
        private LightFilter mPlayerLight;
        /// <summary>
        /// Last player-light decision, kept so a player spawned after the environment packet starts
        /// in the right state.
        /// </summary>
        bool mIsLight = false;

        /// <summary>
        /// Target colour, start colour and fade progress; as a struct field it is changed in place.
        /// </summary>
        private TimeFade mEnvClr;

        public TimeExtension(MapScene scene) : base(scene) { }

        public override void Panel()
        {

        }

        public override void Run()
        {

        }

        public override void Init()
        {
            //Get CameraFilter
            Transform TCameraFilter = Camera.main.transform.Find("SpriteLightKit");
            // Init requires a SpriteLightKit child carrying a Camera under the main camera.
            mCameraFilter = TCameraFilter.GetComponent<Camera>();

            //init Packet
            var evt = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add<System.Action<MapEnvironment>>("MapEnvironment", evt.MapEnvironment, OnMapEnvironment);

            //add Listener Scene
            mScene.AddListener(MapSceneEventName.LOAD_MAP, OnLoadMap);
            mScene.AddListener(MapSceneEventName.PLAYER_SPAWN, OnPlayerSpawn);
            mScene.AddListener(MapSceneEventName.PLAYER_UNSPAWN, OnPlayerUnspawn);
            mScene.AddListener(MapSceneEventName.SPAWN_UNIT, OnSpawnUnit);

            //init Update
            AddOnUpdate(OnUpdate);
        }

        /// <summary>
        /// Warps get a light at once; a checkpoint gets one when it activates, and straight away if
        /// it is already active.
        /// </summary>
        private void OnSpawnUnit(int evt, object[] arguments)
        {
            var unit = (BaseUnit)arguments[0];
            var type = unit.Type;
            switch (type)
            {
                case UnitType.WARP:
                    TurnLight(unit.Object, 40, 30, 0, 0); break;
                case UnitType.CHECKPOINT:
                    var checkpoint = (Checkpoint)unit;
                    checkpoint.AddListener(Checkpoint.EVENT_ACTIVATED, (ativate, baseUnit, args) =>
                    {
                        TurnLight(checkpoint.Object, 40, 40, -10, 140).color = ColorSettings.CHECKPOINT_LIGHT_COLOR;
                    });
                    if (checkpoint.IsActivated)
                    {
                        TurnLight(checkpoint.Object, 40, 40, -10, 140).color = ColorSettings.CHECKPOINT_LIGHT_COLOR;
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates a new child light under obj with the given local scale and offset; each call
        /// adds another light object.
        /// </summary>
        private LightFilter TurnLight(GameObject obj, float scale_x, float scale_y, float x, float y)
        {
            LightFilter LightFilter = new LightFilter(new GameObject("light"), "spright-lights_point");
            LightFilter.transform.SetParent(obj.transform);
            LightFilter.transform.localScale = new Vector2(scale_x, scale_y);
            LightFilter.transform.localPosition = new Vector2(x, y);
            return LightFilter;
        }

        private void OnPlayerSpawn(int evt, object[] arguments)
        {
            Player player = (Player)arguments[0];
            mPlayerLight = TurnLight(player.Info.Object, 50, 50, 0, -70);
            // Applies the last environment decision, since the player may spawn after the packet
            // arrived.
            mPlayerLight.Object.SetActive(mIsLight);
        }

        private void OnPlayerUnspawn(int evt, object[] arguments)
        {
            mPlayerLight = null;
        }

        /// <summary>
        /// Wraps each configured light of the layer in a LightFilter with its colour, then asks the
        /// server for the environment, answered by OnMapEnvironment.
        /// </summary>
        private void OnLoadMap(int evt, object[] arguments)
        {
            mMap = cMap.GetMapWorld();
            mMap.GetMapLayer("lightEnvironment").Lights.ForEach(delegate (LightData data)
            {
                LightFilter lightFilter = new LightFilter(data.Light, data.TextureName, data.Config);
                lightFilter.color = data.color;
            });
            cPacket.MapEnvironment();
        }

        private void OnMapEnvironment(MapEnvironment environment)
        {
            // The environment value indexes the map's colour theme, and alpha is forced to 1 so
            // the tint is opaque.
            Color envFilterColor = ColorConvert.FromARGBInt(mMap.ColorTheme((int)environment));
            envFilterColor.a = 1;

            //enable Player Light
            if (mMap.DisAllowPlayerLight != null)
            {
                // The player light goes off when the environment is listed and on when the loop
                // reaches the last entry without a match; an empty array leaves mIsLight as it
                // was.
                for (int i = 0; i < mMap.DisAllowPlayerLight.Length; i++)
                {
                    if ((int)environment == mMap.DisAllowPlayerLight[i])
                    {
                        mIsLight = false;
                        break;
                    }
                    else if (i == mMap.DisAllowPlayerLight.Length - 1)
                    {
                        mIsLight = true;
                    }
                }
            }
            else
            {
                mIsLight = true;
            }
            if (mPlayerLight != null) { mPlayerLight.Object.SetActive(mIsLight); }

            //Change color
            mEnvClr.CurrentColor = envFilterColor;
            // The fade starts from the colour shown right now, so a change during a fade continues
            // from the current tint.
            mEnvClr.PreviousColor = mCameraFilter.backgroundColor;

            //Change light
            mMap.GetMapLayer("lightEnvironment").Lights.ForEach(data =>
            {
                // Each light's Time is a bit mask over environments, read by IsShowTime.
                data.Light.SetActive(IsShowTime(data.Time, (int)environment));
            });

            //change music
            if (environment == MapEnvironment.DAWN || environment == MapEnvironment.MORNING || environment == MapEnvironment.NOON)
            {
                // Dawn, morning and noon use sound 102; every other environment uses 101.
                SoundResource.Instance.LoadSoundAsyncBGM(102, (sound) =>
                {
                    SoundResource.Instance.PlaySoundEnvironment(sound.Sound);
                });
            }
            else
            {
                SoundResource.Instance.LoadSoundAsyncBGM(101, (sound) =>
                {
                    SoundResource.Instance.PlaySoundEnvironment(sound.Sound);
                });
            }
        }

        /// <summary>
        /// Tests bit atTime of the mask, with -1 meaning never shown. For example, mask 5 (binary
        /// 101) with atTime 2 gives atBit 4, 5 &amp; 4 = 4, shifted right by 2 gives 1, so true;
        /// with atTime 1, 5 &amp; 2 = 0, so false.
        /// </summary>
        public bool IsShowTime(int useTimeBinary, int atTime)
        {
            if (useTimeBinary == -1) { return false; }

            int atBit = 1 << atTime;
            int showTime = (useTimeBinary & atBit) >> atTime;

            if (showTime == 0) { return false; }

            return true;
        }




        private void OnUpdate()
        {
            CheckShowPlayerLight();
            ChangeColorFrames();
        }
        private void CheckShowPlayerLight()
        {
            if (mCameraFilter.backgroundColor.Equals(mEnvClr.CurrentColor))
            {

            }
        }

        /// <summary>
        /// Fade grows by deltaTime / 2, so a change takes about two seconds; Color.Lerp clamps at
        /// 1, so the colour lands exactly on the target, after which Fade returns to 0.
        /// </summary>
        private void ChangeColorFrames()
        {
            if (mCameraFilter.backgroundColor.Equals(mEnvClr.CurrentColor))
            {
                mEnvClr.Fade = 0;
                return;
            }
            float mDelay = 2;
            mEnvClr.Fade += Time.deltaTime / mDelay;
            mCameraFilter.backgroundColor = Color.Lerp(mEnvClr.PreviousColor, mEnvClr.CurrentColor, mEnvClr.Fade);
        }





        public override void Destroy()
        {
            // Removes the per-frame callback added in Init before the base cleanup.
            RemoveOnUpdate(OnUpdate);
            base.Destroy();
        }





        private struct TimeFade
        {
            public Color CurrentColor, PreviousColor;
            public float Fade;
        }
    }
}
