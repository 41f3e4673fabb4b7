/*
 * Exercises the parameter edit window for entities of edit.json: how each row shows its parameter,
 * and which SetParam call, if any, a spinner, slider, toggle or composite row sends. Open starts
 * the host afresh, sets whether it acts as the editor and opens the window for an entity id; Row
 * picks a row under Content by index. Value reads the player's current display value back, so a
 * test checks both the call sent and that the player took it. Tests that switch the static Arabic
 * flag reset it in finally so it does not carry into later tests.
 */
using System;
using System.Linq;
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Player;
using RalvoRo.VLabPlayerViewPad;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabPlayerViewPad.Tests
{
    /// <summary>Job 3: the parameter edit window and its rows. Data/edit.json: the heater (3) has one parameter of
    /// each kind, the pump (4) non-editable ones and a float composite.</summary>
    public class EditTests
    {
        // the heater's rows, in its parameters' order
        private const int Temp = 0, Volume = 1, Power = 2, Speed = 3, Mode = 4, Tools = 5, Pos = 6, Note = 7;

        /// <summary>
        /// The editor flag changes what the window offers: only with it set does the check row list
        /// every option and the slider take input.
        /// </summary>
        private static Transform Open(string id, bool editor = false)
        {
            TestHost.Start("edit.json").IsEditor = editor;
            return TestHost.Open<LabObjEditWnd>(typeof(LabObjEditViewModel), id).transform;
        }

        private static Transform Row(Transform wnd, int i) => wnd.Find("Content").GetChild(i);
        private static string Text(Transform node, string path) => node.Find(path).GetComponent<Text>().text;
        private static void Click(Transform node, string path) => Engine.Click(node.Find(path).gameObject);
        private static Toggle[] Toggles(Transform node, string path) => node.Find(path).GetComponentsInChildren<Toggle>();
        /// <summary>
        /// Last throws if the player has received no call.
        /// </summary>
        private static string LastCall => TestHost.Player.ReceivedCalls.Last();

        private static string Value(string id, string key, string subKey = null)
        {
            // First throws when the entity has no parameter with that key; a sub-key reads one
            // part of a composite parameter.
            ValuePara para = TestHost.Player.GetParams(id).ValueParas.First(p => p.ParaKey == key);
            return subKey == null ? para.DisplayValue : para.SubParas.First(p => p.ParaKey == subKey).DisplayValue;
        }

        [Fact]
        public void EditFromClickMenu_ChangeIsSentAndTakenByThePlayer()
        {
            TestHost.Start("edit.json");
            var menu = TestHost.Open<EquipInteractionWnd>(typeof(LabObjClickViewModel), new object[] { 3, new Vector2(960, 540) });
            Engine.Click(TestHost.Find(menu, "LabObjClickUI/ButtonGroup/LabObjClickItemEdit"));
            // A frame passes before the edit window is looked up and the click menu is checked
            // closed.
            Engine.Step();

            Transform wnd = TestHost.UIManager.GetWnd(typeof(LabObjEditViewModel)).transform;
            Assert.Null(TestHost.UIManager.GetWnd(typeof(LabObjClickViewModel)));
            Assert.Equal("Electric heater", Text(wnd, "Title"));
            Assert.Equal(8, wnd.Find("Content").childCount);
            // One Plus brings Temp to 100, which the player then shows as its value.
            Click(Row(wnd, Temp), "Spinner/Plus");
            Assert.Equal("SetParam(3, Temp, 100)", LastCall);
            Assert.Equal("100", Value("3", "Temp"));
            Click(wnd, "BtnClose");
            Assert.Null(TestHost.UIManager.GetWnd(typeof(LabObjEditViewModel)));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Names_EndInOneFullWidthColon_UnitShownWhereGiven_ReadOnlyValueReversedForArabic()
        {
            try
            {
                Transform wnd = Open("3");
                // Every name here gets one full-width colon, but Note does not, and its read-only
                // value A:B is shown reversed when the Arabic flag is on.
                Assert.Equal("Temp：", Text(Row(wnd, Temp), "Name"));
                Assert.Equal("Volume：", Text(Row(wnd, Volume), "Name"));
                Assert.Equal("Power：", Text(Row(wnd, Power), "Name"));
                Assert.Equal("C", Text(Row(wnd, Temp), "PostName"));
                // Volume has no unit, so its PostName label is hidden.
                Assert.False(Row(wnd, Volume).Find("PostName").gameObject.activeSelf);
                Assert.Equal("Note", Text(Row(wnd, Note), "Name"));
                Assert.Equal("A:B", Text(Row(wnd, Note), "Value"));

                VLabUIAssit.Instance.IsArabic = true;
                Assert.Equal("B:A", Text(Row(Open("3"), Note), "Value"));
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                VLabUIAssit.Instance.IsArabic = false;
            }
        }

        [Fact]
        public void Spinners_StayWithinLimits_EndButtonsTurnOff_FloatKeepsItsFormat()
        {
            Transform wnd = Open("3");
            Transform temp = Row(wnd, Temp), volume = Row(wnd, Volume);
            // Volume steps by 0.5 and keeps one decimal: it opens at 0.5, two Minus clicks reach
            // 0.0 and the lower end, and two Plus clicks reach 1.0.
            Assert.Equal("0.5", Text(volume, "Spinner/Value")); // its format "0.0" at open
            Button plus = temp.Find("Spinner/Plus").GetComponent<Button>();
            Assert.True(plus.interactable);
            // The first Plus already reaches the top of 100 and turns Plus off, so the second
            // click sends nothing, as the single Temp call shows.
            Click(temp, "Spinner/Plus");
            Click(temp, "Spinner/Plus");
            Assert.Equal("100", Text(temp, "Spinner/Value"));
            Assert.False(plus.interactable);
            Assert.True(temp.Find("Spinner/Minus").GetComponent<Button>().interactable);

            Click(volume, "Spinner/Minus");
            Click(volume, "Spinner/Minus");
            Assert.Equal("0.0", Text(volume, "Spinner/Value"));
            Assert.False(volume.Find("Spinner/Minus").GetComponent<Button>().interactable);
            Click(volume, "Spinner/Plus");
            Click(volume, "Spinner/Plus");
            Assert.False(volume.Find("Spinner/Plus").GetComponent<Button>().interactable);

            // Clicks on a disabled end button leave no call, and a float value is sent in its
            // display format, 0.0 rather than 0.
            Assert.Equal(new[] { "SetParam(3, Temp, 100)", "SetParam(3, Volume, 0.0)", "SetParam(3, Volume, 0.5)", "SetParam(3, Volume, 1.0)" },
                TestHost.Player.ReceivedCalls);
            Assert.Equal("1.0", Value("3", "Volume"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Slider_ShowsItsScale_MovingItMovesTheLabel_MirroredForArabic()
        {
            try
            {
                foreach (bool arabic in new[] { false, true })
                {
                    VLabUIAssit.Instance.IsArabic = arabic;
                    // Each pass opens a fresh window in editor mode, where the slider can be
                    // moved.
                    Transform power = Row(Open("3", editor: true), Power);
                    // The scale labels the value fractions 0, 0.5 and 1 with 0, 100 and 200.
                    Assert.Equal(new[] { "0", "100", "200" }, new[] { "Text0", "Text0.5", "Text1" }.Select(t => Text(power, "Scale/" + t)));
                    Assert.Equal("50W", Text(power, "Slider/Label/Text"));

                    // Setting the value sends SetParam and moves the label with the handle; with
                    // the Arabic flag on, its x position is mirrored.
                    power.Find("Slider").GetComponent<Slider>().value = 150;
                    Assert.Equal("150W", Text(power, "Slider/Label/Text"));
                    Assert.Equal("Power：150W", Text(power, "Content"));
                    Assert.Equal(arabic ? -54f : 62.5f, power.Find("Slider/Label").localPosition.x, 3);
                    Assert.Equal("SetParam(3, Power, 150)", LastCall);
                    Assert.Equal("150", Value("3", "Power"));
                }
                // in play the slider is locked
                Assert.False(Row(Open("3"), Power).Find("Slider").GetComponent<Slider>().enabled);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                VLabUIAssit.Instance.IsArabic = false;
            }
        }

        [Fact]
        public void RadioAndDropDown_KeepOneOptionChosen_DropDownHeightFollowsItsRows()
        {
            Transform wnd = Open("3");
            Toggle[] mode = Toggles(Row(wnd, Mode), "Group");
            // Radio toggles keep exactly one option on: choosing High turns the first off.
            Assert.Equal(new[] { true, false }, mode.Select(t => t.isOn));
            Engine.Click(mode[1].gameObject);
            Assert.Equal(new[] { false, true }, mode.Select(t => t.isOn));
            Assert.Equal("SetParam(3, Mode, High)", LastCall);
            Assert.Equal("High", Value("3", "Mode"));

            Transform speed = Row(wnd, Speed);
            Toggle[] options = Toggles(speed, "TogGrid");
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, options.Select(t => Text(t.transform, "Label")));
            // The drop-down's second option, 2, is chosen at open; clicking the fourth sends its
            // label, 4.
            Assert.True(options[1].isOn);
            Engine.Click(options[3].gameObject);
            Assert.Equal(new[] { false, false, false, true, false }, options.Select(t => t.isOn));
            Assert.Equal("SetParam(3, Speed, 4)", LastCall);
            // five numbers: two rows of 30
            Assert.Equal(60, ((RectTransform)speed.Find("TogGrid")).sizeDelta.y);
            // The row grows with its grid, to 120 here, 60 more than the grid.
            Assert.Equal(120, ((RectTransform)speed).sizeDelta.y);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Check_EditorShowsEveryOption_PlayOnlyTheChosen_ChosenListIsSent()
        {
            Func<Toggle[], string[]> labels = toggles => toggles.Select(t => Text(t.transform, "Label")).ToArray();
            // In play the check row shows only the chosen options, a and b.
            Assert.Equal(new[] { "a", "b" }, labels(Toggles(Row(Open("3"), Tools), "Options")));

            Toggle[] tools = Toggles(Row(Open("3", editor: true), Tools), "Options");
            Assert.Equal(new[] { "a", "b", "c" }, labels(tools));
            Assert.Equal(new[] { true, true, false }, tools.Select(t => t.isOn));
            // Each click sends the whole chosen list, comma-separated, while the player keeps it
            // as b,c with no space.
            Engine.Click(tools[2].gameObject);
            Assert.Equal("SetParam(3, Tools, a, b, c)", LastCall);
            Engine.Click(tools[0].gameObject);
            Assert.Equal("SetParam(3, Tools, b, c)", LastCall);
            Assert.Equal("b,c", Value("3", "Tools"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Composite_NumberBoxBesideDropDown_FourNumbersOrThreeWordsARow()
        {
            Transform pos = Row(Open("3"), Pos);
            // An integer composite shows only the integer spinner; one Plus takes X to 2.
            Assert.True(pos.Find("SpinnerGroup/SpinnerInteger").gameObject.activeSelf);
            Assert.False(pos.Find("SpinnerGroup/SpinnerFloat").gameObject.activeSelf);
            Click(pos, "SpinnerGroup/SpinnerInteger/Plus");
            Assert.Equal("SetParam(3, Pos, X, 2)", LastCall);
            Toggle[] units = Toggles(pos, "TogGrid");
            Assert.True(units[1].isOn);
            // The unit drop-down sends its own sub-key, Unit, while the spinner sends X, each as a
            // separate call.
            Engine.Click(units[2].gameObject);
            Assert.Equal("SetParam(3, Pos, Unit, m)", LastCall);
            Assert.Equal(new[] { "2", "m" }, new[] { Value("3", "Pos", "X"), Value("3", "Pos", "Unit") });
            // four words: rows of 3, so two rows
            Assert.Equal(102, ((RectTransform)pos).sizeDelta.y);

            // The pump's fifth row is a float composite: it hides the integer spinner, and its
            // Plus sends V at 1.25.
            Transform flow = Row(Open("4"), 4);
            Assert.False(flow.Find("SpinnerGroup/SpinnerInteger").gameObject.activeSelf);
            Click(flow, "SpinnerGroup/SpinnerFloat/Plus");
            Assert.Equal("SetParam(4, Flow, V, 1.25)", LastCall);
            // four numbers: one row
            Assert.Equal(67, ((RectTransform)flow).sizeDelta.y);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void NotEditable_RowsRefuseChanges()
        {
            // Even in editor mode, the pump's non-editable rows ignore every kind of input tried
            // here.
            Transform wnd = Open("4", editor: true);
            Transform rate = Row(wnd, 0);
            Assert.False(rate.Find("Spinner/Plus").GetComponent<Button>().interactable);
            Click(rate, "Spinner/Plus");
            Engine.Click(Toggles(Row(wnd, 1), "TogGrid")[1].gameObject);
            Engine.Click(Toggles(Row(wnd, 2), "Group")[1].gameObject);
            Engine.Click(Toggles(Row(wnd, 3), "Options")[1].gameObject);

            // No call reaches the player, and each value stays as loaded.
            Assert.Empty(TestHost.Player.ReceivedCalls);
            Assert.Equal(new[] { "2", "Slow", "L", "p" }, new[] { "Rate", "Gear", "Side", "Parts" }.Select(k => Value("4", k)));
            Assert.Empty(Engine.Errors);
        }
    }
}
