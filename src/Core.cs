/*
 * Bootstraps the game. On Awake it caches the scene's UI roots by name in static fields; on Start
 * it creates and starts the GameManager and then destroys its own object, leaving only the statics
 * behind. It also provides a static modal that locks UI input and helpers that unload Resources
 * assets.
 */
using UnityEngine;

using BaseUI;
using BaseGame;
using Game;
using Service;

public class Core : MonoBehaviour
{
    public static GameObject UI;
    public static GameObject UIDamage;
    public static GameObject UIBalloon;
    public static GameObject UILoading;
    public static GameObject UIEventSystem;

    public static GameManager GameManager;

    private static UIModal mLockUI;

    void Awake()
    {
        // GameObject.Find returns null for a name missing from the scene, so any of these fields
        // can be null.
        UI = GameObject.Find("UI");
        UIDamage = GameObject.Find("UIDamage");
        UIBalloon = GameObject.Find("UIBalloonText");
        UILoading = GameObject.Find("UILoading");
        UIEventSystem = GameObject.Find("UIEventSystem");
    }

    void Start()
    {
        GameManager = new GameManager();

        GameManager.StartUp();

        // The statics stay usable afterwards because they point to other objects.
        GameObject.Destroy(gameObject);

        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// The first call creates the modal; later calls show it again only if it is hidden. UnLockUI
    /// destroys it, so the next lock creates a new one.
    /// </summary>
    public static void LockUI()
    {
        if (mLockUI == null)
        {
            mLockUI = new UIModal();
        }
        else if (!mLockUI.IsShow())
        {
            mLockUI.Show();
        }
    }

    public static void UnLockUI()
    {
        if (mLockUI != null)
        {
            mLockUI.Destory();
            mLockUI = null;
        }
    }

    /// <summary>
    /// LoadAll loads every asset of type T under the Resources path, and each one is then unloaded.
    /// </summary>
    public static void UnLoadAsset<T>(string path) where T : UnityEngine.Object
    {
        T[] atlases = Resources.LoadAll<T>(path);
        foreach (T atlas in atlases)
        {
            Resources.UnloadAsset(atlas);
        }
    }

    public static void UnLoadSpineAsset(string path)
    {
        UnLoadAsset<Spine.Unity.SkeletonDataAsset>(path);
        UnLoadAsset<Spine.Unity.AtlasAsset>(path);
        UnLoadAsset<Material>(path);
        UnLoadAsset<Texture2D>(path);
    }
}
