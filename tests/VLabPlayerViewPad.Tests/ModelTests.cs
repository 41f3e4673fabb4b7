using System.Collections.Generic;
using System.Linq;
using RalvoRo.CommonUI;
using RalvoRo.UIWidgets;
using RalvoRo.VLabPlayerViewPad.EntityObserve;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabPlayerViewPad.Tests
{
    /// <summary>The 3D model of the equipment introduction (EntityObserve_MainWnd) on the objects of Data/model.json.</summary>
    public class ModelTests
    {
        /// <summary>
        /// Shared by the helpers. Open replaces it in every test.
        /// </summary>
        private static EntityObserve_MainWnd wnd;

        private static void Open(string guid)
        {
            TestHost.Start("model.json");
            wnd = TestHost.Open<EntityObserve_MainWnd>(typeof(EquipmentIntroduceMainWndViewModel), guid);
            Engine.Step(20); // the clone shows after half a second
        }

        private static GameObject Find(string path) => TestHost.Find(wnd, path);
        private static Transform Middle => wnd.transform.Find("3DModelPart/Middle");
        /// <summary>
        /// The equipment's clone is the holder's first child.
        /// </summary>
        private static Transform Model => Middle.Find("3DModel").GetChild(0);
        private static Vector2 Pos(Transform t) => ((RectTransform)t).anchoredPosition;
        private static string[] Texts(string path) => Find(path).GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

        /// <summary>The clones of a template under parent (labels, dots), in their order.</summary>
        private static List<Transform> Clones(Transform parent, string template, bool activeOnly = true)
        {
            return Enumerable.Range(0, parent.childCount).Select(parent.GetChild)
                .Where(t => t.name == template + "(Clone)" && (t.gameObject.activeSelf || !activeOnly)).ToList();
        }

        private static void Near(Vector2 expected, Vector2 actual)
        {
            // Layout goes through float sums, so positions are compared within 0.01.
            Assert.True(Vector2.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void ModelTab_ShowsTheClone_DragsIt_LabelsIt_ObservesAPart_AndShowsAStructure()
        {
            Open("guid-scope");
            Assert.Equal("Local view", Find("BaseBtnsPart/localObservation/Label").GetComponent<Text>().text);
            Transform holder = Middle.Find("3DModel");
            Assert.Equal(new[] { "Microscope(Clone)", "Lamp(Clone)" }, Enumerable.Range(0, holder.childCount).Select(i => holder.GetChild(i).name));
            Assert.True(Model.gameObject.activeSelf);
            Assert.Equal(LayerMask.NameToLayer("Model3D"), Model.gameObject.layer);
            Assert.False(Model.GetComponent<Collider>().enabled);
            Camera modelCam = GameObject.Find("ModelCamera").GetComponent<Camera>();
            Vector3 home = modelCam.transform.position;
            Assert.True(modelCam.enabled && modelCam.transform.Find("BG").gameObject.activeSelf);
            // While the introduction is open, the model camera replaces the scene's main camera.
            // Closing gives that camera back.
            Assert.Null(Camera.main);

            // a mouse drag turns the model; the best view puts it back
            var view = Find("BaseBtnsPart/View").GetComponent<ButtonAdvanced>();
            // The view button is off while the model is at its best view.
            Assert.False(view.interactable);
            Engine.PointerEnter(Middle.gameObject);
            Input.SetMouseButton(0, true);
            Input.SetAxis("Mouse X", 1);
            Engine.Step();
            Input.SetMouseButton(0, false);
            // One frame with Mouse X at 1 turns the model by -6 degrees, which reads as 354.
            Assert.Equal(354, Model.localEulerAngles.y, 1);
            Assert.True(view.interactable);
            Engine.Click(view.gameObject);
            Engine.Step();
            // An absolute dot product of 1 means the rotation is back to identity, whichever sign
            // the quaternion has.
            Assert.Equal(1, Mathf.Abs(Quaternion.Dot(Quaternion.identity, Model.localRotation)), 4);
            Assert.False(view.interactable);

            // the sign button shows a label a labelled part, hides them, shows them again; they follow a drag
            GameObject sign = Find("BaseBtnsPart/Sign");
            Engine.Click(sign);
            // The labels appear two frames after the click.
            Engine.Step(2);
            List<Transform> labels = Clones(Middle, "3DModelLabel");
            Assert.Equal(new[] { "Eyepiece", "Stage" }, labels.Select(l => l.Find("Text").GetComponent<Text>().text));
            Assert.Equal("Multi_CU_HideTag", sign.transform.Find("Label").GetComponent<Text>().text);
            Engine.Click(sign);
            Assert.Empty(Clones(Middle, "3DModelLabel"));
            Engine.Click(sign);
            Engine.Step(2);
            Vector2 before = Pos(labels[0]);
            // Mouse X is still 1 from the first drag, so this frame turns the model again.
            Input.SetMouseButton(0, true);
            Engine.Step();
            Input.SetMouseButton(0, false);
            Input.SetAxis("Mouse X", 0);
            Engine.Step(2);
            // After the turn the labels are placed again to follow their parts.
            Assert.NotEqual(before, Pos(labels[0]));

            // a label opens local observation on its part: the camera turns to it, then exit puts it back
            Engine.Click(labels[0].gameObject);
            GameObject local = Find("LocalObservationPart");
            Toggle[] items = local.GetComponentsInChildren<Toggle>(); // an item is named after its point
            // The clicked label's point is the item that is on.
            Assert.Equal(new[] { true, false }, items.Select(i => i.isOn));
            Assert.Contains("Eyepiece close up", Texts("IntroducePart"));
            var localBtn = Find("BaseBtnsPart/localObservation").GetComponent<ButtonAdvanced>();
            Assert.Equal("Multi_CU_OMW_ExitObserve", localBtn.transform.Find("Label").GetComponent<Text>().text);
            // While the camera moves, the exit button is off and the sign button hidden. Both come
            // back after 31 frames.
            Assert.False(localBtn.interactable || sign.activeSelf);
            Engine.Step(31);
            Assert.True(localBtn.interactable);
            Vector3 eyepiece = Model.Find("Eyepiece").position;
            // The camera ends at its old distance from the model, now measured to the eyepiece,
            // and faces the eyepiece directly.
            Assert.Equal(Vector3.Distance(home, Model.position), Vector3.Distance(modelCam.transform.position, eyepiece), 3);
            Assert.Equal(1, Vector3.Dot(modelCam.transform.forward, (eyepiece - modelCam.transform.position).normalized), 4);
            Engine.Click(localBtn.gameObject);
            Assert.False(local.activeSelf);
            // Exit puts the camera back at once.
            Assert.Equal(home, modelCam.transform.position);

            // a structure shows its part alone and its text; its labels come back when its animation ends
            Engine.Click(Find("ModeSignPart/back/StructureSign"));
            // The structure shows its part alone. Choosing the model tab shows the whole model
            // again.
            Assert.True(Model.Find("Eyepiece").gameObject.activeSelf);
            Assert.False(Model.Find("Base").gameObject.activeSelf);
            Assert.Contains("The optics", Texts("IntroducePart"));
            Assert.False(sign.activeSelf);
            Engine.Step(31);
            // The sign button returns when the structure's animation ends.
            Assert.True(sign.activeSelf);
            Engine.Click(Find("ModeSignPart/back/ModelSign"));
            Assert.True(Model.Find("Base").gameObject.activeSelf);

            // closing (the title) gives the scene its camera back
            Engine.Click(Find("TitlePart"));
            Assert.NotNull(Camera.main);
            Assert.False(modelCam.enabled || modelCam.transform.Find("BG").gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Labels_SortIntoQuadrants_SpaceEvenly_StayInTheArea_AndPushOverlapsApart()
        {
            Open("guid-board");
            Engine.Click(Find("BaseBtnsPart/Sign"));
            Engine.Step(2);
            List<Transform> labels = Clones(Middle, "3DModelLabel"), dots = Clones(Middle, "LineDot", false);
            Assert.Equal(6, labels.Count); // P1 P2 P3 (quadrant one), Q (two), R (three), F (four, far out)
            // alone in its quadrant: 120 out from its part, away from the model's centre
            Near(new Vector2(-120, 120), Pos(labels[3]) - Pos(dots[3]));
            Near(new Vector2(-120, -120), Pos(labels[4]) - Pos(dots[4]));
            // kept 90 and 30 inside the 1000 x 700 area
            Near(new Vector2(410, -320), Pos(labels[5]));
            // three in a quadrant: 60 apart around the middle one, still 120 right of their parts
            Near(Pos(dots[1]) + new Vector2(120, 120), Pos(labels[1]));
            for (int i = 0; i < 3; i++)
            {
                // The three labels sit 60 apart in height, at -60, 0 and +60 from the middle one.
                // Each keeps its dot's horizontal offset.
                Near(Pos(labels[1]) + new Vector2(Pos(dots[i]).x - Pos(dots[1]).x, (i - 1) * 60), Pos(labels[i]));
            }
            // without local observation a label shows its own text
            Engine.Click(labels[0].gameObject);
            // Outside local observation, a label shows its own part's text.
            Assert.Contains("First", Texts("IntroducePart"));

            // two labels side by side across the middle are pushed apart until they just touch
            Open("guid-pair");
            Engine.Click(Find("BaseBtnsPart/Sign"));
            Engine.Step(2);
            labels = Clones(Middle, "3DModelLabel");
            dots = Clones(Middle, "LineDot", false);
            float width = ((RectTransform)labels[0]).rect.width + ((RectTransform)labels[1]).rect.width;
            // Before the push, their gap is less than half their widths added together.
            Assert.True(Pos(dots[0]).x + 120 - (Pos(dots[1]).x - 120) < width / 2);
            // After the push, their centres are exactly that far apart, at the same height.
            Assert.Equal(width / 2, Pos(labels[0]).x - Pos(labels[1]).x, 3);
            Assert.Equal(Pos(labels[0]).y, Pos(labels[1]).y);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Drag_OneFingerTurns_WheelAndTwoFingersOverTheModelZoomWithinHalfAndOneAndAHalf()
        {
            Open("guid-scope");
            float size = Model.localScale.x;
            Engine.PointerEnter(Middle.gameObject);
            // A one-finger move of 10 px turns the model as far as Mouse X at 1 does.
            Input.SetTouches(new Touch { deltaPosition = new Vector2(10, 0), phase = TouchPhase.Moved });
            Engine.Step();
            Assert.Equal(354, Model.localEulerAngles.y, 1);
            Input.SetTouches();

            Input.SetAxis("Mouse ScrollWheel", 0.5f);
            Engine.Step(3);
            // The wheel stops at 1.5 times the start size, and at 0.5 going the other way.
            Assert.Equal(size * 1.5f, Model.localScale.x, 2);
            Input.SetAxis("Mouse ScrollWheel", -0.5f);
            Engine.Step(3);
            Assert.Equal(size * 0.5f, Model.localScale.x, 2);
            Input.SetAxis("Mouse ScrollWheel", 0);

            // Spreading two fingers from 100 to 300 apart does nothing outside the model area.
            // Over the model it zooms to the 1.5 limit.
            foreach (var at in new[] { new Vector2(10, 10), new Vector2(960, 540) }) // outside, then over the model
            {
                foreach (float apart in new[] { 100f, 300f })
                {
                    Input.SetTouches(new Touch { position = at, phase = TouchPhase.Moved },
                        new Touch { fingerId = 1, position = at + new Vector2(apart, 0), phase = TouchPhase.Moved });
                    Engine.Step();
                }
                Assert.Equal(size * (at.x < 100 ? 0.5f : 1.5f), Model.localScale.x, 2);
            }
            Input.SetTouches();

            // a wheel turn, then the button held: the model zooms once
            Input.SetAxis("Mouse ScrollWheel", -0.2f);
            Engine.Step();
            Input.SetAxis("Mouse ScrollWheel", 0);
            Input.SetMouseButton(0, true);
            Engine.Step(3);
            Input.SetMouseButton(0, false);
            // The wheel's single frame sets 1.2 times the start size. Holding the button adds
            // nothing.
            Assert.Equal(size * 1.2f, Model.localScale.x, 2);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LocalObservation_ItemsWrapIntoASecondRowPastThePanelWidth()
        {
            Open("guid-rack");
            Engine.Click(Find("BaseBtnsPart/localObservation"));
            var bg = (RectTransform)Find("LocalObservationPart/bg").transform;
            Toggle[] items = bg.GetComponentsInChildren<Toggle>();
            Assert.Equal(12, items.Length);
            // 108 wide each after a padding of 30: eight fit in 964, the other four make a second row
            for (int i = 0; i < items.Length; i++)
            {
                // Item i sits in column i mod 8 and row i / 8, with rows 60 apart. The ninth item
                // starts the second row at x 69.
                Near(new Vector2(108 * (i % 8) + 69, i < 8 ? -36 : -96), Pos(items[i].transform));
            }
            // The panel is 8 × 108 + 30 = 894 wide and 132 high.
            Near(new Vector2(8 * 108 + 30, 132), bg.rect.size);

            // another equipment opened while the camera moves to the first point: the move ends, the button works again
            var localBtn = Find("BaseBtnsPart/localObservation").GetComponent<ButtonAdvanced>();
            // The button is off while the camera moves to the first point.
            Assert.False(localBtn.interactable);
            TestHost.Open<EntityObserve_MainWnd>(typeof(EquipmentIntroduceMainWndViewModel), "guid-scope");
            Assert.True(localBtn.interactable);
            // The camera move's helper object is gone, so nothing keeps moving the camera.
            Assert.Null(GameObject.Find("CamToolObj"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Structures_PrevAndNextScrollInStepsWithinTheLimits_ABadPartPathIsPassedOver()
        {
            Open("guid-rack"); // Part 0, chosen first, names no part of the model
            Engine.Click(Find("ModeSignPart/back/StructureSign"));
            Engine.Step(3);
            var content = (RectTransform)Find("InteriorPart/Scroll View/Viewport/Content").transform;
            var pre = Find("InteriorPart/Scroll View/preBtn").GetComponent<Button>();
            var next = Find("InteriorPart/Scroll View/nextBtn").GetComponent<Button>();
            // ten items of 108, nine of them with a line of 20: 1262 wide, past the 768 of the view
            Assert.Equal(1262, content.rect.width);
            // At the start only next can scroll.
            Assert.True(next.interactable && !pre.interactable);
            var xs = new List<float>();
            for (int i = 0; i < 5; i++)
            {
                Engine.Click(next.gameObject);
                xs.Add(content.anchoredPosition.x);
            }
            // Each click scrolls 150 until it reaches the lower limit of -562.
            Assert.Equal(new[] { -150f, -300f, -450f, -562f, -562f }, xs); // down to 768 - 1262 - 68
            Assert.True(pre.interactable && !next.interactable);
            xs.Clear();
            for (int i = 0; i < 5; i++)
            {
                Engine.Click(pre.gameObject);
                xs.Add(content.anchoredPosition.x);
            }
            // Going back also moves in steps of 150 from -562 and stops at 0.
            Assert.Equal(new[] { -412f, -262f, -112f, 0f, 0f }, xs);
            Assert.True(next.interactable && !pre.interactable);

            Engine.Click(content.GetComponentsInChildren<Toggle>().First(t => t.GetComponentInChildren<Text>().text == "Part 1").gameObject);
            Engine.Step(31);
            // Choosing Part 1 shows S1 alone out of S1 to S9.
            Assert.Equal(new[] { "S1" }, Enumerable.Range(1, 9).Select(i => Model.Find("S" + i)).Where(p => p.gameObject.activeSelf).Select(p => p.name));
            Assert.Contains("The first part", Texts("IntroducePart"));
            // Part 0's bad path is reported once and passed over, and the other parts still work.
            Assert.Equal(new[] { "*** structure part == null **** Nowhere" }, Engine.Errors);
        }
    }
}
