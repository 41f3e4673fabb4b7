/*
 * Tests the equipment introduction window and its equipment list from end to end. Each test
 * restarts the host on intro.json, with its $DIR placeholder pointing at a temp folder of
 * generated image files, and opens a window for an object guid. It then drives the window with
 * Engine clicks and frame steps and reads the resulting UI by child path. The static wnd field
 * holds the window under test, and every path helper reads through it, so wnd must be set before
 * those helpers run. Five of the seven tests end by asserting that Engine.Errors is empty.
 */
using System;
using System.IO;
using System.Linq;
using RalvoRo.CommonUI;
using RalvoRo.VLabPlayerViewPad;
using RalvoRo.VLabPlayerViewPad.EntityObserve;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabPlayerViewPad.Tests
{
    /// <summary>The equipment introduction window's 2D parts (EntityObserve_MainWnd) and the equipment list
    /// (EntityObserve_AllWnd) on the objects of Data/intro.json, its image files written to a temp folder.</summary>
    public class IntroTests
    {
        /// <summary>
        /// Static and shared by all tests; it is safe only because the assembly disables test
        /// parallelization, so each test overwrites it in turn.
        /// </summary>
        private static EntityObserve_MainWnd wnd;

        // a real 40 x 30 PNG; a JPEG's start and frame header (16 x 8), all the player reads of it
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAACgAAAAeCAAAAAB7tgMBAAAAEklEQVR42mNgGAWjYBSMguEAAATOAAHtUfYIAAAAAElFTkSuQmCC");
        private static readonly byte[] Jpg = { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, 0, 8, 0, 16, 1, 1, 0x11, 0, 0xFF, 0xD9 };

        /// <summary>
        /// Rewrites the image files on every call, so each test sees the same folder contents even
        /// if an earlier test changed them.
        /// </summary>
        private static void Start()
        {
            string dir = Path.Combine(Path.GetTempPath(), "intro-tests");
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "flask.png"), Png);
            File.WriteAllBytes(Path.Combine(dir, "a.png"), Png);
            File.WriteAllBytes(Path.Combine(dir, "water.jpg"), Jpg);
            File.WriteAllBytes(Path.Combine(dir, "c.JPG"), Jpg);
            // Holds only a header string, not a real image.
            File.WriteAllText(Path.Combine(dir, "b.gif"), "GIF89a");
            string lab = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "intro.json"));
            // Backslashes become forward slashes because a raw Windows path pasted into JSON text
            // would start escape sequences.
            TestHost.Start(lab.Replace("$DIR", dir.Replace('\\', '/')));
        }

        /// <summary>
        /// Restarts the host each time, so every test gets a freshly loaded lab and a new UI
        /// manager.
        /// </summary>
        private static void Open(string guid)
        {
            Start();
            wnd = TestHost.Open<EntityObserve_MainWnd>(typeof(EquipmentIntroduceMainWndViewModel), guid);
        }

        private static GameObject Find(string path) => TestHost.Find(wnd, path);
        /// <summary>
        /// Each helper throws NullReferenceException when the path names no child, which surfaces a
        /// renamed prefab part as a test failure.
        /// </summary>
        private static string Text(string path) => Find(path).GetComponent<Text>().text;
        private static bool Active(string path) => Find(path).activeSelf;
        private static RectTransform Rect(string path) => (RectTransform)Find(path).transform;
        private static Transform[] Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();
        /// <summary>
        /// Keeps only children whose names end in "(Clone)", the names Unity gives instantiated
        /// copies, so the template child inside the same parent is never counted.
        /// </summary>
        private static Transform[] Clones(string path) => Children(Find(path).transform).Where(t => t.name.EndsWith("(Clone)")).ToArray();
        /// <summary>
        /// Re-queried on every read; the as cast yields null once the list window is closed.
        /// </summary>
        private static EntityObserve_AllWnd List => TestHost.UIManager.GetWnd(typeof(EquipmentIntroduceAllWndViewModel)) as EntityObserve_AllWnd;

        [Fact]
        public void IntroduceButton_OfTheClickMenu_OpensTheObjectsIntroduction()
        {
            Start();
            var menu = TestHost.Open<EquipInteractionWnd>(typeof(LabObjClickViewModel), new object[] { 2, new Vector2(960, 540) });
            Engine.Click(menu.transform.Find("LabObjClickUI/ButtonGroup/LabObjClickItemIntroduce").gameObject);
            // One frame lets the click's effect run before the UI manager is queried.
            Engine.Step();

            // The window here comes from the menu rather than Open, so wnd is taken from the UI
            // manager to make the path helpers work.
            wnd = TestHost.UIManager.GetWnd(typeof(EquipmentIntroduceMainWndViewModel)) as EntityObserve_MainWnd;
            Assert.NotNull(wnd);
            Assert.Equal("Water", Text("TitlePart/topLabel"));
            Assert.Equal(new[] { "Use", "Safety" }, Clones("IntroducePart/bg/ScrollView/Viewport/Content").Select(t => t.Find("Title").GetComponent<Text>().text));
            Assert.True(Active("IntroducePart/bg") && Active("3DModelPart") && !Active("PicturePart"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EquipmentList_ShowsEveryIntroducedEquipment_AndChoosingOneSwitchesTheIntroduction()
        {
            Open("guid-flask");
            Engine.Click(Find("BaseBtnsPart/Check"));
            Engine.Step(3);
            // Only active children count, because ContentNode can also hold inactive entries.
            Transform[] items = Children(List.transform.Find("Style1/Scroll View/Content/ContentNode")).Where(t => t.gameObject.activeSelf).ToArray();
            Assert.Equal(new[] { "Flask", "Water" }, items.Select(t => t.Find("Name").GetComponent<Text>().text));
            Texture icon = items[1].Find("BgImg/equipmentPic").GetComponent<Image>().sprite.texture;
            // The 16 x 8 size matches the JPEG header bytes, which shows the icon was read from
            // water.jpg rather than from a PNG.
            Assert.Equal((16, 8), (icon.width, icon.height));

            Engine.Click(items[1].Find("BgImg").gameObject);
            Engine.Step();
            Assert.Null(List);
            // Choosing an item reuses the open introduction window instead of opening another one.
            Assert.Same(wnd, TestHost.UIManager.GetWnd(typeof(EquipmentIntroduceMainWndViewModel)));
            Assert.Equal("Water", Text("TitlePart/topLabel"));

            // the close button closes the list alone
            Engine.Click(Find("BaseBtnsPart/Check"));
            Engine.Step();
            Engine.Click(List.transform.Find("Style1/BtnClose").gameObject);
            Engine.Step();
            Assert.Null(List);
            // Unity's overloaded == reports a destroyed object as null, and Assert.NotNull would
            // not use it.
            Assert.True(wnd != null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Title_ShowsTheNameAloneOrOverTheFormula_AndClickingItCloses()
        {
            Open("guid-flask");
            Assert.True(Active("TitlePart/middleLabel") && !Active("TitlePart/topLabel") && !Active("TitlePart/bottomLabel"));
            Assert.Equal("Flask", Text("TitlePart/middleLabel"));

            // Opening with a different guid while the window is open updates the same window, so
            // wnd stays valid.
            TestHost.Open<EntityObserve_MainWnd>(typeof(EquipmentIntroduceMainWndViewModel), "guid-water");
            Assert.True(!Active("TitlePart/middleLabel") && Active("TitlePart/topLabel") && Active("TitlePart/bottomLabel"));
            Assert.Equal("Chemical formula:H2O", Text("TitlePart/bottomLabel"));

            Engine.Click(Find("TitlePart"));
            Engine.Step();
            // Uses Unity's == because Assert.Null cannot see that the window has been destroyed.
            Assert.True(wnd == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void IntroduceText_HidesEmptyParts_DropsEmptyItems_FollowsTheirHeightUpTo800_AndFolds()
        {
            Open("guid-flask");
            Transform[] items = Clones("IntroducePart/bg/ScrollView/Viewport/Content").Where(t => t.gameObject.activeSelf).ToArray();
            Assert.Equal(new[] { true, false, true }, items.Select(t => t.Find("Title").gameObject.activeSelf)); // the 4th dropped
            Assert.Equal(new[] { true, true, false }, items.Select(t => t.Find("Content").gameObject.activeSelf));
            Assert.Equal(136, Rect("IntroducePart/bg/ScrollView/Viewport/Content").sizeDelta.y); // 60 + 36 + 40
            // The background is 65 taller than its text content: 65 + 136 = 201.
            Assert.Equal(65 + 136, Rect("IntroducePart/bg").sizeDelta.y);

            // No Step is needed here, because folding and unfolding take effect within the click
            // itself.
            Engine.Click(Find("IntroducePart/ShrinkBtn"));
            Assert.True(!Active("IntroducePart/bg") && Active("IntroducePart/UnfoldBtn") && !Active("IntroducePart/ShrinkBtn"));
            Engine.Click(Find("IntroducePart/UnfoldBtn"));
            Assert.True(Active("IntroducePart/bg") && !Active("IntroducePart/UnfoldBtn") && Active("IntroducePart/ShrinkBtn"));

            TestHost.Open<EntityObserve_MainWnd>(typeof(EquipmentIntroduceMainWndViewModel), "guid-water");
            // Water's text is 920 high, but the background stops at the 800 cap, so the rest
            // scrolls.
            Assert.Equal(920, Rect("IntroducePart/bg/ScrollView/Viewport/Content").sizeDelta.y);
            Assert.Equal(800, Rect("IntroducePart/bg").sizeDelta.y);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SignTabsAndButtons_ShowPerTheIntroduction_AndTheChosenTabIsMarked()
        {
            string[] tabs = { "ModelSign", "PicSign", "StructureSign", "MicrocosmiclSign", "VideoSign" };
            Open("guid-flask");
            // activeSelf ignores the parent, so ModelSign reads as active even though its hidden
            // back container keeps it off screen.
            Assert.False(Active("ModeSignPart/back"));
            Assert.True(Active("ModeSignPart/back/ModelSign") && !Active("ModeSignPart/back/PicSign"));
            Assert.True(!Active("BaseBtnsPart/Sign") && !Active("BaseBtnsPart/localObservation") && Active("BaseBtnsPart/Check"));

            TestHost.Open<EntityObserve_MainWnd>(typeof(EquipmentIntroduceMainWndViewModel), "guid-water");
            Assert.True(Active("ModeSignPart/back") && tabs.All(t => Active("ModeSignPart/back/" + t)));
            Assert.True(Active("BaseBtnsPart/Sign") && Active("BaseBtnsPart/localObservation"));
            Assert.True(Active("ModeSignPart/back/ModelSign/selectnode") && !Active("ModeSignPart/back/PicSign/selectnode"));

            Engine.Click(Find("ModeSignPart/back/PicSign"));
            Assert.True(Active("ModeSignPart/back/PicSign/selectnode") && !Active("ModeSignPart/back/ModelSign/selectnode"));
            Assert.True(Active("PicturePart") && !Active("3DModelPart"));
            Assert.True(!Active("BaseBtnsPart/Sign") && !Active("BaseBtnsPart/localObservation"));
        }

        [Fact]
        public void Pictures_OnePageAPngOrJpg_WrapRound_SlideToPlace_AndJumpToTheirContent()
        {
            Open("guid-water");
            Engine.Click(Find("ModeSignPart/back/PicSign"));
            // The GIF message must be the only error here, which is why this test does not end
            // with an empty-errors check.
            Assert.Equal(new[] { "not support gif in android ?? " }, Engine.Errors);
            Transform[] pages = Clones("PicturePart/ImageNode/Content");
            Transform[] dots = Clones("PicturePart/SwichPage");
            Assert.Equal(2, pages.Length);
            // Worked example: 700 / 40 = 17.5, and 30 × 17.5 = 525.
            Assert.Equal(new Vector2(700, 525), ((RectTransform)pages[0].Find("Image")).sizeDelta); // 40 x 30 to the page's width
            Assert.True(Active("PicturePart/pageUpBtn") && Active("PicturePart/pageDownBtn"));
            RectTransform content = Rect("PicturePart/ImageNode/Content");
            RectTransform text = Rect("IntroducePart/bg/ScrollView/Viewport/Content");
            // Re-reads the select markers on each call, so it reflects the current page.
            Func<bool[]> marks = () => dots.Select(d => d.Find("select").gameObject.activeSelf).ToArray();
            Assert.Equal(new[] { true, false }, marks());

            Engine.Click(Find("PicturePart/pageDownBtn"));
            // Ten frames give the slide animation time to settle, and the position checks compare
            // to one decimal place.
            Engine.Step(10);
            Assert.Equal(new[] { false, true }, marks());
            // The second page sits one 700-wide page further left than the first page's -350: -350
            // - 700 = -1050.
            Assert.Equal(-1050, content.anchoredPosition.x, 1);
            Assert.Equal(78, text.anchoredPosition.y); // c2's top (below c1, 80 high), less JumpTo's 2

            Engine.Click(Find("PicturePart/pageDownBtn"));
            Engine.Step(10);
            // Paging down from the last page wraps round to the first.
            Assert.Equal(new[] { true, false }, marks());
            Assert.Equal(-350, content.anchoredPosition.x, 1);
            Assert.Equal(-2, text.anchoredPosition.y); // c1's top

            Engine.Click(Find("PicturePart/pageUpBtn"));
            // Paging up from the first page wraps to the last, and the marks change on the click
            // itself, before any step.
            Assert.Equal(new[] { false, true }, marks());
        }

        [Fact]
        public void OtherWindows_AreHiddenWhileOpen_AndShownAgain_FogRestored()
        {
            // Starts without opening the window, because the other windows must exist under their
            // group roots before it opens.
            Start();
            Func<WndGroupType, string, GameObject> wndIn = (group, name) =>
            {
                var go = new GameObject(name);
                go.transform.SetParent(VLabUIComponent.Instance.GetWndGroupRoot(group), false);
                return go;
            };
            GameObject[] hidden = { wndIn(WndGroupType.Container, "A"), wndIn(WndGroupType.DefinitionWnd, "B"), wndIn(WndGroupType.Other, "C") };
            // TitleBarWnd and the Overlay window are expected to stay visible, and the already
            // inactive D must not be shown again on close.
            GameObject titleBar = wndIn(WndGroupType.Other, "TitleBarWnd"), closed = wndIn(WndGroupType.Container, "D"), overlay = wndIn(WndGroupType.Overlay, "E");
            closed.SetActive(false);
            // Fog is switched on first, so that turning it off and restoring it can both be
            // observed.
            RenderSettings.fog = true;

            wnd = TestHost.Open<EntityObserve_MainWnd>(typeof(EquipmentIntroduceMainWndViewModel), "guid-flask");
            Assert.True(hidden.All(w => !w.activeSelf) && titleBar.activeSelf && overlay.activeSelf);
            Assert.False(RenderSettings.fog);

            Engine.Click(Find("TitlePart"));
            Engine.Step();
            Assert.True(hidden.All(w => w.activeSelf) && !closed.activeSelf);
            Assert.True(RenderSettings.fog);
            Assert.Empty(Engine.Errors);
        }
    }
}
