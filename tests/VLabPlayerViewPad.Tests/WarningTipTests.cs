/*
 * Covers two small pieces of UI. One test checks that the hint window shows the translated text
 * for a message key and closes on its button. The other checks that ButtonClickState shows its
 * label on pointer down or enter and hides it on up or exit, only while the button is
 * interactable.
 */
using System.Reflection;
using RalvoRo.CommonUI;
using RalvoRo.VLabPlayerViewPad;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabPlayerViewPad.Tests
{
    public class WarningTipTests
    {
        [Fact]
        public void TheTipShowsTheTranslatedMessageAndItsButtonClosesIt()
        {
            // The lab loaded here supplies the translation for the Msg_NoPower key.
            TestHost.Start("cyclical.json");
            var tip = TestHost.Open<WarningTipWnd>(typeof(HintWndViewModel), "Msg_NoPower");
            Assert.Equal("The heater has no power", TestHost.Find(tip, "BG/Message").GetComponent<Text>().text);

            Engine.Click(TestHost.Find(tip, "BG/Button"));
            // There is no Step after the click, so the window must close at once; Unity's ==
            // detects the destroyed window.
            Assert.True(tip == null);
            Assert.Null(TestHost.UIManager.GetWnd(typeof(HintWndViewModel)));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ButtonLabelShowsOnDownOrEnterAndHidesOnUpOrExitWhileInteractable()
        {
            // Only Engine is reset here, because this test needs no lab or UI manager.
            Engine.Reset();
            var go = new GameObject("Button");
            var button = go.AddComponent<Button>();
            var label = new GameObject("Label");
            label.transform.SetParent(go.transform);
            // The label starts inactive, so the first pointer down has to be the thing that
            // activates it.
            label.SetActive(false);
            var state = go.AddComponent<ButtonClickState>();
            // ItemLable is non-public, so reflection sets it; GetField returns null if the field
            // is renamed, and SetValue then throws NullReferenceException.
            typeof(ButtonClickState).GetField("ItemLable", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(state, label);

            Engine.PointerDown(go);
            Assert.True(label.activeSelf);
            Engine.PointerUp(go);
            Assert.False(label.activeSelf);
            Engine.PointerEnter(go);
            Assert.True(label.activeSelf);
            Engine.PointerExit(go);
            Assert.False(label.activeSelf);

            button.interactable = false;
            Engine.PointerDown(go);
            Engine.PointerEnter(go);
            // With the button no longer interactable, neither pointer down nor enter should reveal
            // the hidden label.
            Assert.False(label.activeSelf);
            Assert.Empty(Engine.Errors);
        }
    }
}
