/*
 * Exercises the framework pieces on their own, with no backend: the per-bundle event bus, field
 * injection, data binding, timers and coroutines, and the run component. Each test builds its own
 * objects on the empty scene EngineTest leaves. Where time or input matters, it drives frames and
 * keys through EngineHost, then asserts on what was logged or set.
 */
using System.Collections;
using System.Collections.Generic;
using BaseGame;
using Game.CasualBundle.DataModel.LiveStock;
using Game.CasualBundle.DataModel.LiveStock.Monster;
using Game.GameBundle;
using Game.GameBundle.Controller;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests : EngineTest
    {
        /// <summary>
        /// Injection target: three fields whose types are a controller or a bundle, plus one plain
        /// string that injection must leave alone.
        /// </summary>
        class Injected
        {
            public ServerController cServer;
            public SceneController cScene;
            public GameBundle.GameBundle bGame;
            public string mOther = "kept";
        }

        [Fact]
        public void EventBusRoutesByBundleAlias()
        {
            GameManager gm = new GameManager();
            GameBundle.GameBundle game = gm.GetBundle<GameBundle.GameBundle>();
            CasualBundle.CasualBundle casual = gm.GetBundle<CasualBundle.CasualBundle>();
            List<object> heard = new List<object>();
            EventCallback callback = (evt, args) => heard.Add(args[0]);

            game.AddListener(500, callback);
            game.Dispatch(500, "one");
            // Same event id on another bundle: the callback must not hear it, so listeners are
            // keyed by bundle as well as by id.
            casual.Dispatch(500, "other bundle");
            // After removal, a later dispatch must add nothing, so heard ends with only "one".
            game.RemoveListener(500, callback);
            game.Dispatch(500, "after removal");

            Assert.Equal(new object[] { "one" }, heard.ToArray());
            // A bundle name the event manager has never registered is a KeyNotFoundException, not
            // a silent no-op.
            Assert.Throws<KeyNotFoundException>(() => gm.GetEventManager().Dispatch("NoSuchBundle", 500));
        }

        [Fact]
        public void InjectionFillsControllerAndBundleFieldsByType()
        {
            GameManager gm = new GameManager();
            Injected target = new Injected();

            // Fields are matched by their type, so each must resolve to the very instance the
            // GameManager's bundle holds, as Assert.Same checks.
            gm.Injection(target);

            Assert.Same(gm.GetBundle<GameBundle.GameBundle>().GetController<ServerController>(), target.cServer);
            Assert.Same(gm.GetBundle<GameBundle.GameBundle>().GetController<SceneController>(), target.cScene);
            Assert.Same(gm.GetBundle<GameBundle.GameBundle>(), target.bGame);

            // ClearInjection nulls only the injected fields; mOther keeps its initializer value.
            gm.ClearInjection(target);

            Assert.Null(target.cServer);
            Assert.Null(target.bGame);
            Assert.Equal("kept", target.mOther);
        }

        [Fact]
        public void DataBindingOneWayFollowsTheSourceAndTwoWayBothSides()
        {
            DataBindingBinder binder = new DataBindingBinder();
            MonfarmStatus status = new MonfarmStatus();
            UnityEngine.UI.Text label = new GameObject("Level").AddComponent<UnityEngine.UI.Text>();
            status.Level = 3;
            // One-way binding pushes the current value at once (3 becomes "3") and then on each
            // change of the source.
            binder.Add(() => status.Level, () => label.text);
            Assert.Equal("3", label.text);
            status.Level = 12;
            Assert.Equal("12", label.text);

            ItemLiveStockEquip a = new ItemLiveStockEquip();
            ItemLiveStockEquip b = new ItemLiveStockEquip();
            // TWO binds both ways: a write on either side reaches the other.
            binder.Add(() => a.Id, () => b.Id, DataBindingFlag.TWO);
            a.Id = 5;
            Assert.Equal(5, b.Id);
            b.Id = 7;
            Assert.Equal(7, a.Id);

            // After Clear no binding is left, so the label stays at the last pushed "12" when
            // Level changes.
            binder.Clear();
            status.Level = 40;
            Assert.Equal("12", label.text);
        }

        [Fact]
        public void BaseGameRunsTimersAndCoroutinesOverFrames()
        {
            List<string> log = new List<string>();
            // One-shot timer at 1.05 s, with "x" handed to its callback as args[0].
            BaseGame.BaseGame.Instance.AddTimer(1.05f, (t, a) => log.Add("once " + a[0]), "x");
            // Repeating 0.45 s timer; the expected log holds three ticks in four seconds, so the
            // Destory call in the callback ends it.
            BaseGame.BaseGame.Instance.AddTimer(0.45f, true, (t, a) => { log.Add("tick"); if (t.Count == 2) t.Destory(); });
            BaseGame.BaseGame.Instance.StartCoroutine(Outer(log));

            // 40 frames of 0.1 s run 4 s of game time, enough for every timer and the whole
            // coroutine.
            for (int i = 0; i < 40; i++) EngineHost.Frame(0.1f);

            // Order by elapsed time: inner's 0.65 s wait ends between the first two ticks, and
            // "outer done" comes 1.5 s after inner, after all else.
            Assert.Equal(new[] { "start", "tick", "inner", "tick", "once x", "tick", "outer done" }, log.ToArray());
        }

        [Fact]
        public void RunCmpStopsTheBodyWhenTheKeysAreLetGo()
        {
            GameObject body = new GameObject("Body");
            Rigidbody rb = body.AddComponent<Rigidbody>();
            body.AddComponent<Components.RunCmp>();

            // Holding D for one frame should give a velocity of 3 along x.
            EngineHost.Key(KeyCode.D, true);
            EngineHost.Frame(0.1f);
            Assert.Equal(new Vector3(3, 0, 0), rb.velocity);

            EngineHost.Key(KeyCode.D, false);
            EngineHost.Frame(0.1f);
            Assert.Equal(Vector3.zero, rb.velocity);
        }

        static IEnumerator Outer(List<string> log)
        {
            log.Add("start");
            // Yielding the nested IEnumerator makes Outer wait until Inner finishes, so "inner"
            // precedes the 1.5 s wait.
            yield return Inner(log);
            yield return new WaitForSeconds(1.5f);
            log.Add("outer done");
        }

        static IEnumerator Inner(List<string> log)
        {
            yield return new WaitForSeconds(0.65f);
            log.Add("inner");
        }
    }
}
