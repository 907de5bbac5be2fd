/*
 * Shows weather on the map scene from server packets: a start packet puts a particle effect under
 * the main camera, and a stop packet fades it out. mPrefab holds the single active effect, and its
 * instance name tells which climate is running, so a repeated start for the same climate does
 * nothing. For rain, splash objects are made under mClimates, a container built in OnLoadMap, and
 * each runs a coroutine that lasts only while mPrefab is that same rain instance. Init needs
 * cPacket assigned, and a map must be loaded before rain so that the container exists.
 */
#pragma warning disable 109
namespace Game.OtherBundle.SystemExtension {
    internal class ClimateExtension : BaseUI.BaseSystemExtension<Game.GameBundle.Scene.MapScene> {
        public Game.GameBundle.Controller.PacketController cPacket;
        private Game.GameBundle.Network.PacketBinder mPacketBinder;
        private Game.GameBundle.Controller.MapController cMap;
        private UnityEngine.GameObject mClimates;
        private UnityEngine.GameObject mPrefab;
        public ClimateExtension(Game.GameBundle.Scene.MapScene scene) : base(scene) {
        }
        public override void Panel() {
        }
        public override void Run() {
        }
        public override void Init() {
            Game.GameBundle.Network.PacketEvent packetEvent = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            // Each binder entry links a named packet event to its handler, so the start and stop
            // packets reach the methods below.
            mPacketBinder.Add < System.Action < Game.OtherBundle.DataModel.MapClimate > > ("MapClimateStart", packetEvent.MapClimateStart, OnMapClimateStart);
            mPacketBinder.Add < System.Action > ("MapClimateStop", packetEvent.MapClimateStop, OnMapClimateStop);
            mScene.AddListener(Game.GameBundle.Scene.MapScene.EVENT_LOAD_MAP, OnLoadMap);
            // OnUpdate is empty; it is registered here and removed again in Destroy.
            AddOnUpdate(OnUpdate);
        }
        private void OnLoadMap(int evt, object[] arguments) {
            // The splash container goes with its map (MapWorld.Destroy), so each map loaded gets a
            // new one, and rain that is falling gets new splashes there.
            if (mClimates != null) return;
            mClimates = new UnityEngine.GameObject("climates");
            mClimates.transform.SetParent(cMap.GetMapWorld().Object.transform);
            // Unity names an instance after its resource plus "(Clone)", so this name test is how
            // running rain is recognised.
            if (mPrefab != null && "RainParticleSystem(Clone)".Equals(mPrefab.name)) SetRain(10);
        }
        /// <summary>
        /// Dispatches a start packet to one effect, unless the loaded map forbids that climate.
        /// </summary>
        private void OnMapClimateStart(Game.OtherBundle.DataModel.MapClimate climate) {
            Game.GameBundle.Map.MapWorld world = cMap.GetMapWorld();
            if (world != null) {
                var disallowClimates = world.DisAllowClimate;
                if (disallowClimates != null) {
                    foreach (var c in disallowClimates) {
                        // The map's list holds climate values as ints. If SNOW's value is listed
                        // and SNOW arrives, any running effect is destroyed at once and nothing
                        // new starts.
                        if (c == (int) climate) {
                            OnClimateClear();
                            return;
                        }
                    }
                }
            }

            // In each case, a live instance of the same climate means nothing happens, while a
            // different one is destroyed at once (no fade, unlike OnMapClimateStop) before the new
            // one is made. A value with no case leaves the current effect as it is.
            switch (climate) {
            case Game.OtherBundle.DataModel.MapClimate.RAIN:
                if (mPrefab != null) {
                    if ("RainParticleSystem(Clone)".Equals(mPrefab.name)) return;
                    OnClimateClear();
                }
                // Ten splash coroutines are started here; each keeps running only while mPrefab is
                // this rain, so clearing or replacing the prefab ends them all.
                mPrefab = CreatePrefab("rain/RainParticleSystem", new UnityEngine.Vector3(-83.0f, 360.0f, 0.0f));
                // SetRain parents splashes to mClimates, so it relies on OnLoadMap having run
                // first.
                SetRain(10);
                // Only rain starts a sound: it is loaded asynchronously and played on the climate
                // channel when the load callback fires.
                Service.SoundResource.Instance.LoadSoundAsyncBGM(109, sound => Service.SoundResource.Instance.PlaySoundClimate(sound.Sound));
                break;
            case Game.OtherBundle.DataModel.MapClimate.FALL:
                if (mPrefab != null) {
                    if ("LeafFallParticleSystem(Clone)".Equals(mPrefab.name)) return;
                    OnClimateClear();
                }
                mPrefab = CreatePrefab("leaf_fall/LeafFallParticleSystem", new UnityEngine.Vector3(200.0f, 260.0f, 0.0f));
                break;
            case Game.OtherBundle.DataModel.MapClimate.SNOW:
                if (mPrefab != null) {
                    if ("SnowParticleSystem(Clone)".Equals(mPrefab.name)) return;
                    OnClimateClear();
                }
                mPrefab = CreatePrefab("snow/SnowParticleSystem", new UnityEngine.Vector3(0.0f, 200.0f, 0.0f));
                break;
            case Game.OtherBundle.DataModel.MapClimate.FIREFLY:
                if (mPrefab != null) {
                    if ("FireflyParticleSystem(Clone)".Equals(mPrefab.name)) return;
                    OnClimateClear();
                }
                mPrefab = CreatePrefab("firefly/FireflyParticleSystem", UnityEngine.Vector3.zero);
                break;
            }
        }

        /// <summary>
        /// Fades out instead of cutting off: emission stops so live particles can finish, mPrefab
        /// is cleared at once so splash loops end and a new start makes a fresh effect, and the old
        /// object is destroyed ten seconds later.
        /// </summary>
        private void OnMapClimateStop() {
            if (mPrefab != null) {
                // The particle system must sit on the prefab's root object, since only that object
                // is searched.
                var particleSystem = mPrefab.GetComponent<UnityEngine.ParticleSystem>();
                var particleSystemEmission = particleSystem.emission;
                particleSystemEmission.enabled = false;
                // A local copy is captured for the timer because mPrefab is nulled straight after.
                var prefab = mPrefab;
                mPrefab = null;
                Service.SoundResource.Instance.StopSoundClimate();
                AddTimer(10.0f, (t, arguments) => {
                    UnityEngine.Object.Destroy(prefab);
                    // The timer ends itself after one firing, so the delayed destroy runs once.
                    t.Destory();
                }, new object[0]);
            }
        }

        /// <summary>
        /// Clears the effect immediately. Nulling mPrefab also makes every running splash loop exit
        /// at its next check.
        /// </summary>
        private void OnClimateClear() {
            UnityEngine.Object.Destroy(mPrefab);
            mPrefab = null;
            Service.SoundResource.Instance.StopSoundClimate();
        }

        private void OnUpdate() {
        }

        /// <summary>
        /// Loads the effect from Resources and parents it to the main camera so it follows the
        /// view, at the given local offset. For example, "snow/SnowParticleSystem" loads
        /// "bundles/game_bundle/Climates/snow/SnowParticleSystem", and the instance is named
        /// "SnowParticleSystem(Clone)", which is what the start checks compare against.
        /// </summary>
        private UnityEngine.GameObject CreatePrefab(string path, UnityEngine.Vector3 position) {
            var prefab = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("bundles/game_bundle/Climates/" + path, typeof (UnityEngine.GameObject))) as UnityEngine.GameObject;
            prefab.transform.SetParent(UnityEngine.Camera.main.transform);
            prefab.transform.localPosition = position;
            return prefab;
        }

        /// <summary>
        /// Makes the given number of splash objects. Each gets its own coroutine tied to the
        /// current mPrefab.
        /// </summary>
        private void SetRain(int climates) {
            for (int i = 0; i < climates; i++) {
                var climate = new Game.OtherBundle.DataModel.Climate("rain/rainsplash", 25, 20, 2);
                climate.transform.SetParent(mClimates.transform);
                StartCoroutine(RunAnimation(climate, mPrefab));
            }
        }

        /// <summary>
        /// Each pass waits a random 0 to 1 second, then picks a tile near the player. Int
        /// Random.Range excludes its upper bound, so a player at (50, 40) gives x in 40..59 and y
        /// in 25..54. Blocked or missing tiles are skipped, and the splash plays frames 1..frames
        /// at 0.1 s each before it hides.
        /// </summary>
        private System.Collections.IEnumerator RunAnimation(Game.OtherBundle.DataModel.Climate climate, UnityEngine.GameObject rain) {
            int frames = climate.GetFrames();
            while (mPrefab == rain) {
                int frame = 1;
                yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(0f, 1f));
                // A splash whose map was left is gone with it; the new map has its own.
                if (climate.transform == null) break;
                // A continue goes back to the loop test, so the rain check still runs on every
                // skipped pass.
                if (mScene.GetPlayer() == null) continue;
                Game.GameBundle.Map.Tile firstTile = null;
                if (mScene.GetPlayer().Tile != null) firstTile = mScene.GetPlayer().Tile;
                else continue;
                int x = UnityEngine.Random.Range(firstTile.x - 10, firstTile.x + 10);
                int y = UnityEngine.Random.Range(firstTile.y - 15, firstTile.y + 15);
                Game.GameBundle.Map.Tile dropTile = cMap.GetMapWorld().MapTile.GetTileByCoordinate(x, y);
                if (dropTile == null) continue;
                if (dropTile.Type == Game.GameBundle.Map.TileType.BLOCK || dropTile.Type == Game.GameBundle.Map.TileType.THROUGH) continue;
                climate.transform.position = dropTile.HeightPoint;
                climate.Display(true);
                while (frame <= frames) {
                    climate.Frame(frame++);
                    yield return new UnityEngine.WaitForSeconds(0.1f);
                }
                climate.Display(false);
            }
            // Reached only once mPrefab is no longer this rain, so each splash object is destroyed
            // after its last pass ends.
            climate.Destroy();
            yield return null;
        }

        /// <summary>
        /// Destroys the effect without a fade. Nulling mPrefab makes any splash loop still running
        /// exit at its next check.
        /// </summary>
        public override void Destroy() {
            Service.SoundResource.Instance.StopSoundClimate();
            RemoveOnUpdate(OnUpdate);
            if (mPrefab != null) UnityEngine.Object.Destroy(mPrefab);
            mPrefab = null;
            base.Destroy();
        }
    }
}
