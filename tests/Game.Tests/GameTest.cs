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
    public abstract class GameTest : EngineTest
    {
        static readonly object sLock = new object();
        static Backend sBackend;

        protected static readonly string Server = Environment.GetEnvironmentVariable("GAME_TEST_SERVER") ?? "127.0.0.1";
        protected readonly string Home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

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

        protected GameTest()
        {
            Resources.Root = Path.Combine(Root(), "002_Game", "Resources");
            foreach (Type type in typeof(Core).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters || type.Name.Contains("<")) continue;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!field.IsLiteral && !field.IsInitOnly && (field.FieldType.Assembly == type.Assembly || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || typeof(Delegate).IsAssignableFrom(field.FieldType)) && field.FieldType.IsClass)
                        field.SetValue(null, null);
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

        protected static void Wait(float seconds) { Host.Frames(seconds); }

        protected static string Screen { get { return EngineHost.Screen(); } }

        /// <summary>Runs frames until the condition holds; fails after the given game seconds.</summary>
        protected static void WaitFor(Func<bool> condition, float seconds = 15f, string what = null)
        {
            for (float t = 0; !condition(); t += Host.STEP)
            {
                if (t > seconds) Assert.Fail("timed out waiting for " + (what ?? "the condition") + "\n" + EngineHost.Screen());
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
    }
}
