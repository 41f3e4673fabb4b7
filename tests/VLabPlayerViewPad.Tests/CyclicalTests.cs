/*
 * Runs the cyclical time control window against a test player loaded from cyclical.json and checks
 * its button states, progress bar, watch points and the speed calls it sends. Open steps 30
 * frames, a second into the lab, before opening the 10 s process "Heating" of entity 1. It also
 * clears the static DataTracking list, so only this window's tracking keys are seen. The player
 * field holds the player of the latest Open for the assertions on ReceivedCalls. UIState_Change,
 * which switches a button between named states, is also tested on its own.
 */
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Player;
using RalvoRo.VLabPlayerViewPad.Common.StateChange;
using RalvoRo.VLabPlayerViewPad.TimeControlWnd.CyclicalTime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabPlayerViewPad.Tests
{
    public class CyclicalTests
    {
        private const string Button = "MainBG/Progress/Button";
        private VLabParameterMgr player;

        /// <summary>The player, a second into the lab, opens the 10 s process "Heating" of entity 1.</summary>
        private CyclicalTime_ControlWnd Open(float speed, int triggerType, params WatchPoint[] watchPoints)
        {
            player = TestHost.Start("cyclical.json");
            Engine.Step(30);
            CommonUIView.DataTracking.Clear();
            return TestHost.Open<CyclicalTime_ControlWnd>(typeof(CyclicalTimeControlViewModel), Data(speed, triggerType, watchPoints));
        }

        private static CyclicalTimeData Data(float speed, int triggerType, params WatchPoint[] watchPoints)
        {
            return new CyclicalTimeData { EntityId = "1", Name = "Heating", RealTime = 10, Speed = speed, TriggerType = triggerType, WatchPoints = new(watchPoints) };
        }

        private static T Get<T>(Component wnd, string path) where T : Component => TestHost.Find(wnd, path).GetComponent<T>();

        [Fact]
        public void SpeedUpStopsAtTheWatchPointThenRunsToTheEnd()
        {
            var wnd = Open(2, 0, new WatchPoint(4, "Boil"));
            Assert.Equal("Heating", Get<Text>(wnd, "MainBG/Title").text);
            Assert.Equal("Stop", Get<Text>(wnd, Button + "/Text").text);

            // At speed 2, 60 frames (2 s) bring the process to the 4 s watch point, which stops
            // the speed-up: rate 1 is sent, then the key, and the button blinks "Speed up". A
            // click resumes rate 2, and 90 more frames (6 s of process) reach 10 s. The end sends
            // rate 1 and PeriodTimeEnd, and a click on End closes the window and exits the point.
            Engine.Step(60);
            Assert.Equal("Speed up", Get<Text>(wnd, Button + "/Text").text);
            Assert.True(Get<Animator>(wnd, Button).enabled);

            Engine.Click(TestHost.Find(wnd, Button));
            Engine.Step(90);
            Assert.Equal("End", Get<Text>(wnd, Button + "/Text").text);

            Engine.Click(TestHost.Find(wnd, Button));
            Assert.True(wnd == null);
            Assert.Equal(new[] { "SetSpeedRate(2)", "SetSpeedRate(1)", "SetPeriodTimeKey(1, Boil, true)", "SetSpeedRate(2)",
                "SetSpeedRate(1)", "PeriodTimeEnd(1)", "ExitWatchPoint(1, Boil, true)" }, player.ReceivedCalls);
            // Only the speed-up and finish steps are tracked, each once.
            Assert.Equal(new[] { "TOOL_TIME_PERIOD_SPEEDUP", "TOOL_TIME_PERIOD_FINISH" }, CommonUIView.DataTracking);
            Assert.Empty(Engine.Errors);
        }

        [Theory]
        [InlineData(2f, 0, "StopUp", "SpeedUp")]
        [InlineData(0.5f, 0, "StopDown", "SpeedDown")]
        [InlineData(2f, 1, "SpeedUp", "StopUp")]
        public void TriggerTypeZeroStartsAtOnceOthersWaitAndTheButtonSwitches(float speed, int triggerType, string firstState, string clickedState)
        {
            var wnd = Open(speed, triggerType);
            var state = Get<UIState_Change>(wnd, "MainBG/Progress/ButtonState");
            // Trigger type 0 starts running at once, while type 1 waits in the speed-up state with
            // the title arrow off.
            bool running = triggerType == 0;
            Assert.Equal(firstState, state.StateKey);
            Assert.Equal(running, Get<Image>(wnd, "MainBG/Title/Arrow").enabled);

            Engine.Step(30);
            float rate = running ? speed : 1;
            // The bar fills by elapsed process time. Running at speed 2 the expectation is 2 * 31
            // / 30 / 10 * 650 / 700, about 0.192, while waiting counts at rate 1, about 0.096; the
            // two are compared to three places.
            Assert.Equal(rate * 31 / 30 / 10 * 650 / 700, Get<Image>(wnd, "MainBG/Progress/Bar/Bar_BG/Bar_FG").fillAmount, 3);

            Engine.Click(TestHost.Find(wnd, Button));
            Assert.Equal(clickedState, state.StateKey);
            Assert.Equal(!running, Get<Image>(wnd, "MainBG/Title/Arrow").enabled);
            // Speeds are formatted with the invariant culture so 0.5 is written with a point
            // whatever the machine's culture.
            string first = running ? speed.ToString(System.Globalization.CultureInfo.InvariantCulture) : "1";
            string second = running ? "1" : speed.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // A running window sends the chosen speed on opening and rate 1 when stopped; a
            // waiting one sends rate 1 on opening and the speed when started.
            Assert.Equal(new[] { "SetSpeedRate(" + first + ")", "SetSpeedRate(" + second + ")" }, player.ReceivedCalls);
            Assert.Empty(Engine.Errors);
        }

        [Theory]
        [InlineData(2f, "SpeedUp", true, "SetSpeedRate(1)")]
        [InlineData(0.5f, "StopDown", false, "SetSpeedRate(0.5)")]
        public void AWatchPointSendsItsKeyAndStopsASpeedUp(float speed, string state, bool blinks, string rateCall)
        {
            // The watch point lies 1 s in. It is reached after 15 frames at speed 2 or 60 at speed
            // 0.5, both within the 70 stepped.
            var wnd = Open(speed, 0, new WatchPoint(1, "Boil"));
            Engine.Step(70);
            Assert.Equal(state, Get<UIState_Change>(wnd, "MainBG/Progress/ButtonState").StateKey);
            Assert.Equal(blinks, Get<Animator>(wnd, Button).enabled);
            // A speed-up is cut to rate 1 before the key is sent, and the button blinks; a slow
            // run keeps its 0.5 rate and does not blink.
            Assert.Equal(new[] { rateCall, "SetPeriodTimeKey(1, Boil, true)" }, player.ReceivedCalls.GetRange(player.ReceivedCalls.Count - 2, 2));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ThePlayersExitOfThatEntityOrANewLabEndsAndClosesIt()
        {
            var wnd = Open(2, 0);
            // An exit for another entity is ignored; an exit for the window's own entity ends the
            // process and closes the window.
            player.ExitPeriodTime("2");
            Assert.False(wnd == null);
            player.ExitPeriodTime("1");
            Assert.True(wnd == null);
            Assert.Equal(new[] { "SetSpeedRate(2)", "SetSpeedRate(1)", "PeriodTimeEnd(1)" }, player.ReceivedCalls);

            wnd = TestHost.Open<CyclicalTime_ControlWnd>(typeof(CyclicalTimeControlViewModel), Data(2, 1));
            // Loading a new lab closes a waiting window too; the frames stepped afterwards must
            // raise no errors.
            UIMessageCenter.Send("Editor_OpenLoadLabFile", null);
            Assert.True(wnd == null);
            Engine.Step(10);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PointsArePlacedByTheirTimesAndLightWhenReached()
        {
            var wnd = Open(2, 0, new WatchPoint(4, "A"), new WatchPoint(6, "B"));
            Transform bar = wnd.transform.Find("MainBG/Progress/Bar");
            Transform[] points = { bar.Find("Point"), bar.Find("Point(Clone)"), bar.Find("EndPoint") };
            // Points sit 65 units apart per second: 4 s at 252, 6 s at 382 and the 10 s end at
            // 642; the second point is a clone of the first.
            Assert.Equal(new[] { 252f, 382f, 642f }, System.Array.ConvertAll(points, p => ((RectTransform)p).anchoredPosition.x));
            Assert.Equal(new[] { "4s", "6s", "10s" }, System.Array.ConvertAll(points, p => p.Find("Time").GetComponent<Text>().text));

            Engine.Step(60);
            // 60 frames at speed 2 reach 4 s of process, so only the first point shows as reached.
            Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(points, p => p.Find("Reached").gameObject.activeSelf));

            // Opening the view model again reuses this window: without watch points the old points
            // are hidden and only the end point stays, with its time label off.
            TestHost.UIManager.OpenWnd(typeof(CyclicalTimeControlViewModel), Data(2, 0));
            Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(points, p => p.gameObject.activeSelf));
            Assert.False(points[2].Find("Time").gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AStateReplacesTheOneForTheSameTargetAndAppliesOnChangeState()
        {
            TestHost.Start("cyclical.json");
            var change = new GameObject("Button").AddComponent<UIState_Change>();
            var icon = new GameObject("Icon");
            var label = new GameObject("Label").AddComponent<Text>();
            // The second GameObject state for the same icon replaces the first, so End holds two
            // states: the icon's last one and the label's.
            change.AddState("End", new ChangeState(ChangeType.GameObject, new DataGameObject { gameObj = icon, active = true }));
            change.AddState("End", new ChangeState(ChangeType.GameObject, new DataGameObject { gameObj = icon, active = false }));
            change.AddState("End", new ChangeState(ChangeType.Text, new DataText { text = label, content = "Multi_CU_TimeControl_End", fontSize = 20 }));
            Assert.Equal(2, change.GetStates("End").Count);

            // ChangeState applies every state of the key: the icon goes inactive, and the label
            // gets the translated text of its key and size 20.
            change.ChangeState("End");
            Assert.Equal("End", change.StateKey);
            Assert.False(icon.activeSelf);
            Assert.Equal("End", label.text);
            Assert.Equal(20, label.fontSize);

            // a rect transform state also applies the object's active flag, through the copy the state keeps
            var panel = new GameObject("Panel").AddComponent<Image>().rectTransform;
            change.AddState("Hidden", new ChangeState(ChangeType.RectTransform, new DataRectTransform { gameObj = panel.gameObject, active = false, rectTran = panel, sizeDelta = new Vector2(50, 20) }));
            change.ChangeState("Hidden");
            Assert.False(panel.gameObject.activeSelf);
            Assert.Equal(new Vector2(50, 20), panel.sizeDelta);
        }

        [Fact]
        public void AResetEndsTheProcessOnce_AndCountsAPauseUnscaled()
        {
            var wnd = Open(2, 0);
            Engine.Step(30);
            // A reset while running sends rate 1 and PeriodTimeEnd and shows End; 300 more frames
            // send nothing more, so the process does not end a second time.
            wnd.ResetTimeControl();
            Assert.Equal("End", Get<UIState_Change>(wnd, "MainBG/Progress/ButtonState").StateKey);
            Engine.Step(300);
            Assert.Equal(new[] { "SetSpeedRate(2)", "SetSpeedRate(1)", "PeriodTimeEnd(1)" }, player.ReceivedCalls);

            wnd = Open(2, 1); // waits paused: the pause counts at its own rate
            Engine.Step(30);
            wnd.ResetTimeControl();
            Engine.Step();
            // While waiting paused, the bar counts frames at rate 1, including one after the
            // reset: 32 / 30 / 10 * 650 / 700, about 0.099. The reset sends only rate 1 and the
            // end.
            Assert.Equal(32f / 30 / 10 * 650 / 700, Get<Image>(wnd, "MainBG/Progress/Bar/Bar_BG/Bar_FG").fillAmount, 3);
            Assert.Equal(new[] { "SetSpeedRate(1)", "PeriodTimeEnd(1)" }, player.ReceivedCalls);
            Assert.Empty(Engine.Errors);
        }
    }
}
