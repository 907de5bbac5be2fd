/*
 * Loads UI prefabs and sprites with Resources.Load. CreateUI derives the bundle folder from a
 * type's namespace, while CreateUIPanel wraps a prefab in a newly constructed panel object. Every
 * instance goes under Core.UI unless a parent is given, and interface sprites are cached by name
 * until Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BaseUI;
using Game.GameBundle.DataModel.MMO;

namespace Service
{
    /// <summary>
    /// Builds windows and panels from their prefabs (bundles/[bundle]_bundle/ui/[name]) and hands
    /// out the interface sprites, job icons and colours.
    /// </summary>
    public class UIResource
    {
        public static UIResource Instance { get; set; }

        /// <summary>
        /// Cache of interface sprites by name, null results included.
        /// </summary>
        private Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();

        public UIResource()
        {
            Instance = this;
        }

        private static string GetBundleName(Type type)
        {
            string[] items = type.FullName.Split('.');
            // "Game.GameBundle.UI.RegisterPanel" splits into four parts, so items[1] "GameBundle"
            // becomes "game". A name of two parts or fewer, such as "Service.UIResource", also
            // gets "game".
            return items.Length > 2 ? items[1].Replace("Bundle", string.Empty).ToLower() : "game";
        }

        private static GameObject Instantiate(string bundle, string name, GameObject parent)
        {
            GameObject prefab = Resources.Load<GameObject>("bundles/" + bundle + "_bundle/ui/" + name);
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
            // worldPositionStays false keeps the prefab's local layout under the new parent rather
            // than its world position.
            go.transform.SetParent((parent != null ? parent : Core.UI).transform, false);
            return go;
        }

        public GameObject CreateUI(Type type, GameObject parent)
        {
            return Instantiate(GetBundleName(type), type.Name, parent);
        }

        public T CreateUIPanel<T>(string bundle, string name, GameObject parent) where T : IUIPanel
        {
            // T needs a public parameterless constructor for Activator.CreateInstance.
            T panel = (T)Activator.CreateInstance(typeof(T));
            panel.Object = Instantiate(bundle, name, parent);
            return panel;
        }

        /// <summary>
        /// A full screen backdrop that takes every click, last under the UI root.
        /// </summary>
        public GameObject CreateModal()
        {
            GameObject modal = Instantiate("game", "UIModal", null);
            modal.name = "UIModal";
            // Black at half opacity, so the screen behind stays visible but dimmed.
            modal.GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0.5f);
            // As the last sibling it draws above the children created earlier under the same
            // parent.
            modal.transform.SetAsLastSibling();
            return modal;
        }

        public Sprite GetInterfaceSprite(string name)
        {
            Sprite sprite;
            if (!mSprites.TryGetValue(name, out sprite))
            {
                sprite = Resources.Load<Sprite>("bundles/game_bundle/interface/" + name);
                // A missing sprite is cached as null too, so it is not looked up again until
                // Reset.
                mSprites.Add(name, sprite);
            }
            return sprite;
        }

        public Sprite GetJobIcon(JobID job)
        {
            // The enum name is lowercased, so the icon is looked up at job/[name] in the interface
            // folder.
            return GetJobIcon(job.ToString().ToLower());
        }

        public Sprite GetJobIcon(string job)
        {
            return GetInterfaceSprite("job/" + job);
        }

        public Sprite GetSmallJobIcon(JobID job)
        {
            return GetInterfaceSprite("job/" + job.ToString().ToLower() + "_small");
        }

        /// <summary>
        /// The colour written as 0xRRGGBBAA.
        /// </summary>
        public Color GetColor(uint rgba)
        {
            return Libraries.ColorConvert.FromUint(rgba);
        }

        public Texture GetClimate(string file)
        {
            // Climate textures are loaded on each call and not cached.
            return Resources.Load<Texture>("bundles/game_bundle/Climates/" + file);
        }

        public void Reset()
        {
            mSprites.Clear();
        }
    }
}
