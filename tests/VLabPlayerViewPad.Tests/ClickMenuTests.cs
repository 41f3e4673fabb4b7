/*
 * Drives the lab object click menu through TestHost and Engine and checks both what it shows and
 * the calls it makes on the test player, kept as strings in ReceivedCalls. Open starts the host on
 * click.json and clears the static progress store. Reopen opens the menu again without restarting,
 * so a test can see state kept across menu instances. Items and BreakItems read the built menu:
 * buttons under Content by their text, and break items placed directly under the menu. Each test
 * ends by asserting that Engine.Errors is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Player;
using RalvoRo.VLabPlayerViewPad;
using RalvoRo.VLabPlayerViewPad.EntityObserve;
using RalvoRo.VLabPlayerViewPad.LineBreak;
using RalvoRo.VLabPlayerViewPad.TimeControlWnd.CyclicalTime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabPlayerViewPad.Tests
{
    /// <summary>The lab object click menu (EquipInteractionWnd) on the objects of Data/click.json.</summary>
    public class ClickMenuTests
    {
        /// <summary>
        /// The test player's record of calls, one string per call such as "SetParam(1, Switch)";
        /// tests compare it whole or by its last entry.
        /// </summary>
        private static List<string> Calls => TestHost.Player.ReceivedCalls;

        private static EquipInteractionWnd Open(int entityId, float x = 960, float y = 540)
        {
            TestHost.Start("click.json");
            // ProgressValues is static and outlives a menu, so clearing it here keeps a slider
            // value set in one test from showing in the next.
            EquipInteractionWnd.ProgressValues.Clear();
            return Reopen(entityId, x, y);
        }

        /// <summary>
        /// Opens the menu for an entity at a screen position without restarting the host, so
        /// recorded calls and stored progress values are kept.
        /// </summary>
        private static EquipInteractionWnd Reopen(int entityId, float x = 960, float y = 540)
        {
            return TestHost.Open<EquipInteractionWnd>(typeof(LabObjClickViewModel), new object[] { entityId, new Vector2(x, y) });
        }

        private static Text Text(Component menu, string path)
        {
            return TestHost.Find(menu, path).GetComponent<Text>();
        }

        /// <summary>The menu's items (operations, triggers, special items) by their text, in their order.</summary>
        private static Dictionary<string, GameObject> Items(EquipInteractionWnd menu)
        {
            // Inactive children and children without a Button are skipped; Add throws on two items
            // with the same text, which would fail the test.
            var items = new Dictionary<string, GameObject>();
            Transform content = menu.transform.Find("Content");
            for (int i = 0; i < content.childCount; i++)
            {
                GameObject item = content.GetChild(i).gameObject;
                if (item.activeSelf && item.GetComponent<Button>() != null)
                {
                    items.Add(Text(item.transform, "Text").text, item);
                }
            }
            return items;
        }

        private static GameObject[] BreakItems(EquipInteractionWnd menu)
        {
            // Break items sit directly under the menu rather than under Content, so they are
            // looked for among the menu's own children.
            return Enumerable.Range(0, menu.transform.childCount).Select(i => menu.transform.GetChild(i))
                .Where(t => t.GetComponent<LineBreak_Item>() != null).Select(t => t.gameObject).ToArray();
        }

        private static Color Html(string html)
        {
            ColorUtility.TryParseHtmlString(html, out Color color);
            return color;
        }

        [Fact]
        public void PadRegister_RegistersTheSevenWindows_AndTheClickMenuOpens()
        {
            TestHost.Start("click.json");
            // Each view model type must map to exactly this view type in the UI manager.
            var views = new Dictionary<Type, Type>
            {
                { typeof(LabObjClickViewModel), typeof(EquipInteractionWnd) },
                { typeof(LabObjEditViewModel), typeof(LabObjEditWnd) },
                { typeof(HintWndViewModel), typeof(WarningTipWnd) },
                { typeof(EquipmentIntroduceMainWndViewModel), typeof(EntityObserve_MainWnd) },
                { typeof(EquipmentIntroduceAllWndViewModel), typeof(EntityObserve_AllWnd) },
                { typeof(CyclicalTimeControlViewModel), typeof(CyclicalTime_ControlWnd) },
                { typeof(LineBreakVM), typeof(LineBreak_Item) },
            };
            foreach (var pair in views)
            {
                Assert.Equal(pair.Value, TestHost.UIManager.GetViewType(pair.Key));
            }
            // The click menu takes two arguments, the entity id and the screen point of the click.
            Assert.IsType<EquipInteractionWnd>(TestHost.UIManager.OpenWnd(typeof(LabObjClickViewModel), new object[] { 1, new Vector2(960, 540) }));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ClickMenu_ShowsTheObject_SendsAnOperation_AndDeletesTheObject()
        {
            EquipInteractionWnd menu = Open(1);
            Assert.Equal("Lamp", Text(menu, "LabObjClickUI/Title/ObjName").text);
            Transform content = menu.transform.Find("Content");
            Assert.Equal(-100, ((RectTransform)content).anchoredPosition.y);
            Assert.Equal(new[] { "Turn on", "Shake", "Press" }, Items(menu).Keys);

            // Clicking the title part or the operation list brings that part to the front, since
            // the last sibling is drawn on top.
            Engine.Click(TestHost.Find(menu, "LabObjClickUI/Title"));
            Assert.Equal(menu.transform.childCount - 1, menu.transform.Find("LabObjClickUI").GetSiblingIndex());
            Engine.Click(content.gameObject);
            Assert.Equal(menu.transform.childCount - 1, content.GetSiblingIndex());

            // One click sends the parameter change and then OnClickUI, in that order, and the
            // switch item relabels itself from Turn on to Turn off.
            Engine.Click(Items(menu)["Turn on"]);
            Assert.Equal(new[] { "SetParam(1, Switch)", "OnClickUI()" }, Calls);
            Assert.Equal(new[] { "Turn off", "Shake", "Press" }, Items(menu).Keys);

            // The lamp's scene object is held before the delete so its destruction can be checked;
            // Unity's overloaded == makes destroyed objects compare equal to null.
            GameObject lamp = PlayerEntry.CourseScene.EquipObjectList.GetEquipObject("g-lamp").GameObject;
            Engine.Click(TestHost.Find(menu, "LabObjClickUI/Title/LabObjClickItemDelete"));
            Assert.Equal("DeleteLabObject(1)", Calls.Last());
            Assert.True(menu == null && lamp == null);
            // Deleting also drops the entity's parameters from the player, so GetParams for id 1
            // gives null.
            Assert.Null(TestHost.Player.GetParams("1"));
            Assert.Empty(Engine.Errors);
        }

        [Theory]
        [InlineData(1, "Lamp", true)]            // equipment: its code's name, translated; it has an introduction
        [InlineData(10, "My flask", false)]      // renamed
        [InlineData(11, "Iron stand", false)]    // in a combination (untranslated code): 10 characters stay whole
        [InlineData(12, "Erlenmeye...", false)]  // equipment name (untranslated code), cut after 9 characters
        [InlineData(13, "Salt", false)]          // drug renamed: its DrugBack taken off
        [InlineData(14, "Salt 5%", false)]       // drug renamed, empty DrugBack
        [InlineData(15, "Brine", false)]         // drug in a combination: its DrugBack taken off
        [InlineData(16, "Sodium ch...", false)]  // drug: its code's name, translated and cut
        [InlineData(17, "Stopper", false)]       // a slave
        [InlineData(18, "250mL", false)]         // a radio parameter naming the type
        public void Title_ResolvesTheName_AndTheIntroduceButtonNeedsAnIntroduction(int entityId, string title, bool introduce)
        {
            // Only entity 1 has an introduction, so only its Introduce button is active; a name of
            // 10 characters stays whole, while a longer one is cut to 9 plus "...".
            EquipInteractionWnd menu = Open(entityId);
            Assert.Equal(title, Text(menu, "LabObjClickUI/Title/ObjName").text);
            Assert.Equal(introduce, TestHost.Find(menu, "LabObjClickUI/ButtonGroup/LabObjClickItemIntroduce").activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Progress_SendsTheValue_ShowsThePercentForASecond_AndKeepsItOnReopening()
        {
            EquipInteractionWnd menu = Open(1);
            Assert.Equal("Open", Text(menu, "Content/ProgressItem/Text").text);
            // The percent label rides on the slider handle and stays hidden until the value
            // changes.
            const string percent = "Content/ProgressItem/Slider/Handle Slide Area/Handle/Progress";
            Assert.False(TestHost.Find(menu, percent).activeSelf);

            // Setting the value is enough to send the interaction: 0.5 goes out as "Open, 0.5" and
            // shows as 50%.
            TestHost.Find(menu, "Content/ProgressItem/Slider").GetComponent<Slider>().value = 0.5f;
            Assert.Equal(new[] { "OnEquipInteractted(g-lamp, Open, 0.5)" }, Calls);
            Assert.True(TestHost.Find(menu, percent).activeSelf);
            Assert.Equal("50%", Text(menu, percent + "/Text").text);
            // Thirty frames make a second in this host, so 31 frames outlast the second the
            // percent is shown.
            Engine.Step(31);
            Assert.False(TestHost.Find(menu, percent).activeSelf);

            menu.CloseWnd();
            // The reopened menu reads the lamp's 0.5 back from ProgressValues; restoring it sends
            // no call.
            menu = Reopen(1);
            Assert.Equal(0.5f, TestHost.Find(menu, "Content/ProgressItem/Slider").GetComponent<Slider>().value);
            Assert.Equal("50%", Text(menu, percent + "/Text").text);

            // another object's progress, clicked while the menu is open, starts at 0
            Reopen(10);
            // Reopening for entity 10 while the menu is open rebuilds the same window, so menu
            // still points at it. Setting its slider back to 0 sends nothing, which is why Calls
            // keeps its one entry.
            Assert.Equal(0, TestHost.Find(menu, "Content/ProgressItem/Slider").GetComponent<Slider>().value);
            Assert.Equal("0%", Text(menu, percent + "/Text").text);
            Assert.Single(Calls);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GradeAndTrigger_SendTheChosenPlace_AndTheDownThenTheUpName()
        {
            EquipInteractionWnd menu = Open(1);
            Assert.Equal(new[] { "Off", "Low", "Mid", "High", "Max" },
                Enumerable.Range(1, 5).Select(i => Text(menu, "Content/GradePlaceItem/GradePlace" + i + "/Text").text));
            // A grade place sends its zero-based index: GradePlace3 sends 2 and GradePlace5 sends
            // 4.
            Engine.Click(TestHost.Find(menu, "Content/GradePlaceItem/GradePlace3"));
            Engine.Click(TestHost.Find(menu, "Content/GradePlaceItem/GradePlace5"));
            // A trigger item sends its down name and then its up name within one click.
            Engine.Click(Items(menu)["Press"]);
            Assert.Equal(new[] { "OnEquipInteractted(g-lamp, Fire, 2)", "OnEquipInteractted(g-lamp, Fire, 4)",
                "OnEquipInteractted(g-lamp, Btn, down)", "OnEquipInteractted(g-lamp, Btn, up)" }, Calls);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Operations_ADisabledOneIsGreyAndDead_PressingRecoloursTheText()
        {
            EquipInteractionWnd menu = Open(1);
            GameObject shake = Items(menu)["Shake"];
            Assert.False(shake.GetComponent<Button>().interactable);
            // A pointer down and a click on a disabled item neither recolour its grey text nor
            // send any call.
            Engine.PointerDown(shake);
            Engine.Click(shake);
            Assert.Equal(Html("#888b92"), Text(shake.transform, "Text").color);
            Assert.Empty(Calls);

            GameObject turnOn = Items(menu)["Turn on"];
            Engine.PointerDown(turnOn);
            Assert.Equal(Html("#FFF47E"), Text(turnOn.transform, "Text").color);
            Engine.PointerUp(turnOn);
            Assert.Equal(Html("#EBE2C7"), Text(turnOn.transform, "Text").color);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void BrokenObject_OffersRepair_AndTheMenuComesBackWithoutIt()
        {
            EquipInteractionWnd menu = Open(2);
            // Repair sends FixLabObject and the menu rebuilds itself; the repaired object offers
            // no items at all.
            Engine.Click(Items(menu)["Repair"]);
            Assert.Equal(new[] { "FixLabObject(2)" }, Calls);
            Assert.Empty(Items(menu));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ElectricLine_BreaksOneNodeByItsItem_OrEveryLinkByBreakConnection()
        {
            EquipInteractionWnd menu = Open(3);
            Assert.Equal(new[] { "Break connection" }, Items(menu).Keys);
            Assert.Equal(2, BreakItems(menu).Length);

            // Each break item breaks one link: the first sends BreakLineLinks with 5 as its second
            // argument and leaves one break item.
            Engine.Click(BreakItems(menu)[0]);
            Assert.Equal(new[] { "BreakLineLinks(3, 5)" }, Calls);
            Assert.Single(BreakItems(menu));

            // Break connection sends BreakLineLinks with the entity id alone, after which neither
            // an operation item nor a break item is left.
            Engine.Click(Items(menu)["Break connection"]);
            Assert.Equal("BreakLineLinks(3)", Calls.Last());
            Assert.Empty(Items(menu));
            Assert.Empty(BreakItems(menu));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TitleButtons_BigFocuses_EditAndIntroduceOpenTheirWindowAndCloseTheMenu()
        {
            EquipInteractionWnd menu = Open(1);
            // Big sends FocusLabObject and leaves the menu open; Edit and Introduce each destroy
            // the menu and open their own window.
            Engine.Click(TestHost.Find(menu, "LabObjClickUI/ButtonGroup/LabObjClickItemBig"));
            Assert.Equal(new[] { "FocusLabObject(1)" }, Calls);
            Assert.True(menu != null);

            Engine.Click(TestHost.Find(menu, "LabObjClickUI/ButtonGroup/LabObjClickItemEdit"));
            Assert.True(menu == null);
            Assert.NotNull(TestHost.UIManager.GetWnd(typeof(LabObjEditViewModel)));

            // Edit closed the menu, so it is opened again for the Introduce check.
            menu = Reopen(1);
            Engine.Click(TestHost.Find(menu, "LabObjClickUI/ButtonGroup/LabObjClickItemIntroduce"));
            Assert.True(menu == null);
            Assert.NotNull(TestHost.UIManager.GetWnd(typeof(EquipmentIntroduceMainWndViewModel)));
            Assert.Empty(Engine.Errors);
        }
    }
}
