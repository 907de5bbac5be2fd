// The engine's part, and no more: the start scene, Core, frames, and a person's input from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Host
{
    public const float STEP = 0.05f;

    /// <summary>The start scene's objects, as the engine would load them, then Core on its own object.</summary>
    public static void StartScene(string server, string home)
    {
        Application.persistentDataPath = home;
        Service.SystemResource config = new Service.SystemResource();
        config.SetConfig("server", server);
        config.SaveConfig();
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GameObject lightKit = new GameObject("SpriteLightKit");
        lightKit.transform.SetParent(camera.transform, false);
        lightKit.AddComponent<Camera>();
        foreach (string name in new[] { "UI", "UIBalloonText", "UILoading" })
        {
            GameObject root = new GameObject(name, typeof(RectTransform));
            root.AddComponent<Canvas>();
        }
        new GameObject("UIDamage", typeof(RectTransform));
        new GameObject("UIEventSystem").AddComponent<EventSystem>();
        new GameObject("Core").AddComponent<Core>();
        Frames(STEP);
    }

    /// <summary>Runs frames for the given game seconds, letting real time pass for the network.</summary>
    public static void Frames(float seconds)
    {
        for (float t = 0f; t < seconds - 0.0001f; t += STEP)
        {
            EngineHost.Frame(STEP);
            Thread.Sleep(5);
        }
    }

    /// <summary>The map the player is on, or null.</summary>
    static Game.GameBundle.Map.MapWorld MapWorld()
    {
        Game.GameBundle.Scene.MapScene scene = Core.GameManager == null ? null : Core.GameManager.GetBundle<Game.GameBundle.GameBundle>().GetController<Game.GameBundle.Controller.SceneController>().GetScene<Game.GameBundle.Scene.MapScene>();
        return scene == null || scene.cMap == null ? null : scene.cMap.GetMapWorld();
    }

    /// <summary>A finger on the screen where the world point shows, lifted.</summary>
    static void Tap(Vector3 at)
    {
        foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended, TouchPhase.Canceled })
        {
            EngineHost.Touch(at, phase);
            Frames(0.1f);
        }
    }

    /// <summary>The shown objects under the path, with what the game knows more of them: a map unit's tile, a skeleton's animation.</summary>
    static string World(string path)
    {
        Dictionary<GameObject, Game.GameBundle.Map.Tile> tiles = new Dictionary<GameObject, Game.GameBundle.Map.Tile>();
        Game.GameBundle.Map.MapWorld map = MapWorld();
        if (map != null)
            foreach (Game.GameBundle.DataModel.Unit.BaseUnit unit in map.GetUnitStores((Game.GameBundle.DataModel.Unit.UnitType[])Enum.GetValues(typeof(Game.GameBundle.DataModel.Unit.UnitType))))
                if (unit.Object != null && unit.Tile != null) tiles[unit.Object] = unit.Tile;
        return EngineHost.World(path, go =>
        {
            string more = tiles.ContainsKey(go) ? " tile (" + tiles[go].x + ", " + tiles[go].y + ")" : "";
            foreach (Spine.Unity.SkeletonAnimation skeleton in go.GetComponents<Spine.Unity.SkeletonAnimation>())
                if (skeleton.AnimationName != null) more += " anim " + skeleton.AnimationName;
            // the look: what each slot of a skeleton shows (a player's parts and equipment, an emotion's face)
            foreach (Spine.Unity.SkeletonRenderer skeleton in go.GetComponents<Spine.Unity.SkeletonRenderer>())
                if (skeleton.skeleton != null)
                    foreach (Spine.Slot slot in skeleton.skeleton.Slots)
                        if (slot.Attachment != null && !slot.Hide && !slot.Disable) more += " " + slot.Attachment.Name;
            return more;
        });
    }

    public static int Main(string[] args)
    {
        string server = "127.0.0.1";
        string home = System.IO.Path.Combine(Environment.CurrentDirectory, "home");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server") server = args[i + 1];
            else if (args[i] == "--home") home = args[i + 1];
            else if (args[i] == "--fb-user") Facebook.Unity.FacebookStandIn.StandInUserId = args[i + 1];
        }
        StartScene(server, home);
        // standard input is read beside the frames, which go on in real time while no line has come
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string read;
            while ((read = Console.ReadLine()) != null) lines.Add(read);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!lines.IsCompleted)
        {
            string line;
            if (!lines.TryTake(out line, (int)(STEP * 1000)))
            {
                if (!lines.IsCompleted) EngineHost.Frame(STEP);
                continue;
            }
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                switch (words[0])
                {
                    case "click": EngineHost.Click(words[1]); break;
                    case "type": EngineHost.Type(words[1], words.Length > 2 ? words[2] : ""); break;
                    case "press": EngineHost.Press(words[1]); break;
                    case "release": EngineHost.Release(words[1]); break;
                    case "hold":    // hold <path> <dx> <dy>: a drag held from the object, moved by (dx, dy), until letgo
                        string[] by = words[2].Split(' ');
                        EngineHost.BeginDrag(words[1], float.Parse(by[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(by[1], System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "letgo": EngineHost.EndDrag(); break;
                    case "drag": EngineHost.Drag(words[1], words[2]); break;    // drag <from> <to>: dropped onto the target
                    case "tap":     // tap <path>: a finger on a world object (a unit of the map); tap <x> <y>: on that tile of the map
                        int x, y;
                        if (words.Length == 3 && int.TryParse(words[1], out x) && int.TryParse(words[2], out y))
                        {
                            Game.GameBundle.Map.Tile tile = MapWorld() == null ? null : MapWorld().MapTile.GetTileByCoordinate(x, y);
                            if (tile == null) throw new ArgumentException("no tile " + x + " " + y + " on the map");
                            Tap(tile.Point);
                        }
                        else Tap(EngineHost.Find(words[1]).transform.position);
                        break;
                    case "world": Console.Write(World(rest)); break;   // world <path>: the rest of the line is the path
                    case "add":     // add <path> <type name>: a component of the game (or the engine) as a scene carries it; a missing root is made
                        string at = rest.Substring(0, rest.LastIndexOf(' ')), name = rest.Substring(rest.LastIndexOf(' ') + 1);
                        Type type = Array.Find(typeof(Core).Assembly.GetTypes(), t => t.Name == name || t.FullName == name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name, true);
                        GameObject target = EngineHost.Find(at);
                        if (target == null && at.Contains("/")) throw new ArgumentException("no object at " + at);
                        (target ?? new GameObject(at)).AddComponent(type);
                        break;
                    case "key":     // key <KeyCode> down|up
                        if (words[2] != "down" && words[2] != "up") throw new ArgumentException("key <KeyCode> down|up");
                        EngineHost.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words[2] == "down");
                        break;
                    case "wait": Frames(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "screen": Console.Write(EngineHost.Screen()); break;
                    case "quit": EngineHost.Quit(); return 0;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
                if (Array.IndexOf(new[] { "click", "type", "drag", "add", "key" }, words[0]) >= 0) Frames(STEP);
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        EngineHost.Quit();
        return 0;
    }
}
