using System;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A test that runs the program from its start, as the host does: the stand-in backend runs in-process (once per
    /// run), each test gets a fresh home folder, an empty scene and the game's singletons as a new process has them.
    /// GAME_TEST_SERVER picks another loopback address for the backend (default 127.0.0.1).
    /// </summary>
    public abstract partial class GameTest : EngineTest
    {
        static readonly object sLock = new object();
        static Backend sBackend;

        protected static readonly string Server = Environment.GetEnvironmentVariable("GAME_TEST_SERVER") ?? "127.0.0.1";
        protected readonly string Home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>The game's log goes on where it went and is kept, to find the engine's "Exception:" lines.</summary>
        protected class Tee : TextWriter
        {
            readonly TextWriter mA, mB;
            public Tee(TextWriter a, TextWriter b) { mA = a; mB = b; }
            public override System.Text.Encoding Encoding { get { return mA.Encoding; } }
            public override void Write(char value) { mA.Write(value); mB.Write(value); }
            public override void Flush() { mA.Flush(); }
        }

        /// <summary>The game's log while run runs; it goes on to the console too.</summary>
        protected static string LogOf(Action run)
        {
            TextWriter game = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(new Tee(game, log));
            try { run(); }
            finally { Console.SetOut(game); }
            return log.ToString();
        }

        protected static Backend Backend
        {
            get
            {
                lock (sLock)
                {
                    if (sBackend == null)
                    {
                        Backend backend = new Backend();
                        backend.Address = Server;
                        backend.Start(Path.Combine(Root(), "002_Game", "data"));
                        sBackend = backend;
                    }
                    return sBackend;
                }
            }
        }

        static string Root([System.Runtime.CompilerServices.CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
        }

        static readonly System.Collections.Generic.Dictionary<FieldInfo, object> sInitial = new System.Collections.Generic.Dictionary<FieldInfo, object>();

        /// <summary>
        /// A static field's value as a new process has it: the value first seen (a table its initializer filled; an
        /// array copied, an empty collection made anew), null for engine objects and delegates.
        /// </summary>
        static object Initial(FieldInfo field)
        {
            object value;
            lock (sInitial)
                if (!sInitial.TryGetValue(field, out value)) sInitial[field] = value = field.GetValue(null);
            if (value == null || value is UnityEngine.Object || value is Delegate) return null;
            if (value is Array) return ((Array)value).Clone();
            if (value is System.Collections.ICollection && ((System.Collections.ICollection)value).Count == 0) return Activator.CreateInstance(value.GetType());
            return value;
        }

        protected GameTest()
        {
            Resources.Root = Path.Combine(Root(), "002_Game", "Resources");
            foreach (Type type in typeof(Core).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters || type.Name.Contains("<")) continue;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!field.IsLiteral && !field.IsInitOnly && (field.FieldType.Assembly == type.Assembly || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || typeof(Delegate).IsAssignableFrom(field.FieldType)) && field.FieldType.IsClass)
                        field.SetValue(null, Initial(field));
            }
            Directory.CreateDirectory(Home);
            if (Environment.GetEnvironmentVariable("GAME_TEST_LOG") != null) Console.SetOut(new StreamWriter(Environment.GetEnvironmentVariable("GAME_TEST_LOG"), true) { AutoFlush = true });
        }

        /// <summary>The start scene and Core, against the stand-in backend.</summary>
        protected void Start()
        {
            Backend.ToString();
            Host.StartScene(Server, Home);
        }

        /// <summary>The in-world scene, once the program has entered the world.</summary>
        protected static Game.GameBundle.Scene.MapScene Map
        {
            get { return Core.GameManager.GetBundle<Game.GameBundle.GameBundle>().GetController<Game.GameBundle.Controller.SceneController>().GetScene<Game.GameBundle.Scene.MapScene>(); }
        }

        protected static void Wait(float seconds) { Host.Frames(seconds); }

        protected static string Screen { get { return EngineHost.Screen(); } }

        /// <summary>
        /// Runs frames until the condition holds; fails once the given seconds have passed both in the game and on the wall
        /// clock (game time runs ahead of real time, and the backend's replies take real time on a loaded machine).
        /// </summary>
        protected static void WaitFor(Func<bool> condition, float seconds = 15f, string what = null)
        {
            System.Diagnostics.Stopwatch wall = System.Diagnostics.Stopwatch.StartNew();
            for (float t = 0; !condition(); t += Host.STEP)
            {
                if (t > seconds && wall.Elapsed.TotalSeconds > seconds) Assert.Fail("timed out waiting for " + (what ?? "the condition") + "\n" + EngineHost.Screen());
                Host.Frames(Host.STEP);
            }
        }

        protected static void WaitForScreen(string text, float seconds = 15f)
        {
            WaitFor(() => EngineHost.Screen().Contains(text), seconds, text);
        }

        protected static void Click(string path)
        {
            EngineHost.Click(path);
            Host.Frames(Host.STEP);
        }

        protected static void Type(string path, string text)
        {
            EngineHost.Type(path, text);
            Host.Frames(Host.STEP);
        }

        protected const string LOGIN = "UI/LoginPanel(Clone)/";

        /// <summary>From the start to the channel screen, logged in with the email.</summary>
        protected void LogIn(string email, string password = "secret")
        {
            Start();
            WaitFor(() => EngineHost.Find(LOGIN + "PreLoginButton/LoginButton") != null, 20f, "the login screen");
            Type(LOGIN + "PreLogin/UsernameInputField", email);
            Type(LOGIN + "PreLogin/PasswordInputField", password);
            Click(LOGIN + "PreLoginButton/LoginButton");
            WaitForScreen("ChannelPanel(Clone)");
        }

        protected const string CHARACTERS = "UI/CharacterListPanel(Clone)/Container/List";
        protected const string ALERT_OK = "UILoading/AlertPanel(Clone)/ButtonGroup/Ok/Button";
        protected const string CREATE = "UI/CreateCharacterPanel(Clone)/";

        /// <summary>The character list's slot cards (CharacterChoice), in slot order.</summary>
        protected static GameObject[] CharacterSlots()
        {
            GameObject list = EngineHost.Find(CHARACTERS);
            GameObject[] slots = new GameObject[list == null ? 0 : list.transform.childCount];
            for (int i = 0; i < slots.Length; i++) slots[i] = list.transform.GetChild(i).gameObject;
            return slots;
        }

        /// <summary>A child of the object by its name, or null (unlike Transform.Find, it never makes one).</summary>
        protected static GameObject Child(GameObject parent, string name)
        {
            foreach (Transform t in parent.transform) if (t.name == name) return t.gameObject;
            return null;
        }

        /// <summary>Waits until nothing covers the screen: no loading screen, no input lock.</summary>
        protected static void WaitForIdle(string what)
        {
            WaitFor(() => EngineHost.Find("UILoading/LoadingPanel(Clone)")?.activeInHierarchy != true && !Screen.Contains("UIModal"), 15f, what);
        }

        /// <summary>From the channel screen (after LogIn): Create Character, the first slot without a character, confirm.</summary>
        protected void OpenCreateScreen()
        {
            WaitFor(() => Screen.Contains("Number \""), 15f, "the channel screen");
            WaitForIdle("the channel screen");
            Click("UI/ChannelCharacterInfoPanel(Clone)/CreateCharaterButton");
            WaitFor(() => CharacterSlots().Length == 3, 15f, "the character list");
            WaitForIdle("the character list");
            GameObject slot = System.Array.Find(CharacterSlots(), s => !Child(s, "InfoDisplay").activeSelf);
            EngineHost.Click(Child(Child(slot, "CreateDisplay"), "CreateDisplayBotton"));
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            WaitFor(() => Screen.Contains("AppearanceColorSlot(Clone)"), 15f, "the create screen");
            WaitForIdle("the create screen");
        }

        /// <summary>On the create screen: the name, Save, confirm.</summary>
        protected void SaveCharacter(string name)
        {
            Type(CREATE + "NameInput", name);
            Click(CREATE + "SaveButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
        }

        /// <summary>
        /// From the channel screen (after LogIn) through the character list and the create screen; ends on the
        /// character list with the new character shown and selected. Play follows with
        /// UI/CharacterInfoPanel(Clone)/PlayButton (back to the channel screen, the character chosen).
        /// </summary>
        protected void CreateCharacter(string name)
        {
            OpenCreateScreen();
            SaveCharacter(name);
            WaitFor(() => Screen.Contains("InfoDisplay (on)") && Screen.Contains("NameText \"" + name + "\""), 15f, "the character " + name + " in the list");
            WaitForIdle("the character list");
        }

        /// <summary>
        /// After Play on the channel screen with a character that never entered the world: the intro movie, then
        /// the in-game cut scene, whose guide's message waits for its Next button, then the tutorial of a first entry;
        /// ends when its close brings the world's HUD back.
        /// </summary>
        protected static void PassIntro()
        {
            WaitForScreen("NextButtonBarCutScene", 40f);
            Click("UI/NPCPopupPanel(Clone)/NextButtonBarCutScene");
            WaitForScreen("TutorialDisplay(Clone)", 30f);
            Click("UI/TutorialDisplay(Clone)/CloseBtn");
        }

        /// <summary>
        /// From the start to the world: LogIn, CreateCharacter, Play on the character list and on the channel
        /// screen, the intro; ends in MapScene with the player spawned under the name and the HUD shown. The items join
        /// the new character's bag on the server before it enters (the bag comes once per entry into the world).
        /// </summary>
        protected void EnterWorld(string email, string name, params GameServer.Item[] items)
        {
            LogIn(email);
            CreateCharacter(name);
            lock (Backend.Store) Backend.Store.Find(name).Inventory.AddRange(items);
            Play(name);
        }

        /// <summary>From the character screen with the new character: to the channels, into the world, past the intro.</summary>
        protected void Play(string name)
        {
            Click("UI/CharacterInfoPanel(Clone)/PlayButton");
            WaitFor(() => Screen.Contains("NameText \"" + name + "\""), 15f, "the channel screen with " + name);
            WaitForIdle("the channel screen");
            Click("UI/ChannelCharacterInfoPanel(Clone)/PlayButton");
            PassIntro();
            WaitFor(() => Screen.Contains("PlayerName \"" + name + "\"") && EngineHost.Find("UILoading/LoadingPanel(Clone)")?.activeInHierarchy != true
                && Map?.GetPlayer() != null, 30f, "the player " + name + " in the world");
        }

        /// <summary>
        /// In the world: up the screen to the right from the start tile (2,2) into the meadow's warp on (0,2), onto the yard,
        /// the character's land; ends with the casual system started and the server's decorate mode open.
        /// </summary>
        protected static void WalkIntoTheYard()
        {
            Map.GetPanel<Game.GameBundle.UI.JoyPanel>().GetControl.MoveAngle = 315f;
            WaitFor(() => Map.cMap.GetMapWorld().Name == "yard" && Map.GetPlayer() != null && GameObject.Find("PointerManager") != null, 20f, "the player on the yard");
            WaitForScreen("DecoratePanel(Clone)");
        }
    }
}
