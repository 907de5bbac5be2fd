/*
 * Shows an alert on a bare canvas and checks that the panel's fields reach the right prefab
 * children: the Ok button, the message text and, with BUTTON_ALL, the Cancel group.
 */
using Game.GameBundle.UI;
using Service;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class UIPathTests : GameTest
    {
        [Fact]
        public void WindowFieldsBindToThePrefabsChildrenAndWork()
        {
            Core.UILoading = new GameObject("UILoading", typeof(RectTransform));
            Core.UILoading.AddComponent<Canvas>();
            Core.UI = Core.UILoading;
            new UIResource();
            // Left null so that Assert.True at the end fails unless the Ok click ran the callback,
            // which stores args[1].
            bool? answer = null;

            AlertPanel.AlertShow(AlertPanel.TYPE_NOTICE, "Title", "Body", (evt, args) => answer = (bool)args[1], false, AlertPanel.BUTTON_ALL);

            GameObject ok = EngineHost.Find("UILoading/AlertPanel(Clone)/ButtonGroup/Ok/Button");
            Assert.NotNull(ok.GetComponent<Button>());
            Assert.Equal("Body", EngineHost.Find("UILoading/AlertPanel(Clone)/Message").GetComponent<Text>().text);
            Assert.True(EngineHost.Find("UILoading/AlertPanel(Clone)/ButtonGroup/Cancel").activeSelf);
            EngineHost.Click("UILoading/AlertPanel(Clone)/ButtonGroup/Ok/Button");
            Assert.True(answer);
        }
    }
}
