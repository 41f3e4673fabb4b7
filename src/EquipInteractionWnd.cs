/*
 * Builds the popup interaction menu for a clicked lab object. On each refresh, UpdateMenu fetches
 * the object's parameters from the parameter manager and sorts them into progress, grade, trigger
 * and operate lists, after first clearing the previous menu. It then clones template rows under
 * Content for each list. Input on those rows goes back to the parameter manager as equipment
 * interactions or parameter settings. Slider positions persist between openings in a static
 * dictionary keyed by equipment GUID, shared by every instance of the window.
 */
using Autofac;
using DG.Tweening;
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Player;
using RalvoRo.UI2;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VLabUIFrame.DataBinding.Binding;

namespace RalvoRo.VLabPlayerViewPad
{
    [VLabWnd(WndGroupType.Normal, WndModelType.NonModal)]
    public class EquipInteractionWnd : CommonUIView, ILabObjClickView
    {
        /// <summary>
        /// Container for the menu rows; its children are the three templates plus active clones,
        /// which ClearMenuUI destroys.
        /// </summary>
        private GameObject Content;
        private GameObject ProgressItem;
        private GameObject GradeItem;
        private GameObject TriggerItem;
        private Text ProgressTitle;
        private Text ProgressValue;
        /// <summary>
        /// Per-refresh buckets filled by SetInteractionInform and emptied by ClearMenuUI; the Init
        /// methods read them.
        /// </summary>
        private List<TriggerInteractPara> triggerInfoList = new List<TriggerInteractPara>();
        private List<ProgressInteractPara> progressInfoList = new List<ProgressInteractPara>();
        private List<GradePlaceInteractPara> gradeInfoList = new List<GradePlaceInteractPara>();
        private List<OperatePara> operateInfoList = new List<OperatePara>();

        /// <summary>
        /// Added after the screen point is converted and doubled, so the menu sits 100 units below
        /// that point.
        /// </summary>
        private Vector2 posOffset = new Vector2(0, -100);

        /// <summary>
        /// Last slider value per equipment GUID. It is static, so it outlives this window and is
        /// shared by all instances. Entries are added in InitProgress and updated in
        /// OnProgressValueChanged.
        /// </summary>
        public static Dictionary<string, float> ProgressValues = new Dictionary<string, float>();
        /// <summary>
        /// The running CloseProgressText coroutine, kept so a new slider change can restart the
        /// one-second hide timer.
        /// </summary>
        Coroutine corutine;

        private LabObjClickUI clickUI;

        private IVLabParameterMgr paramMgr;
        /// <summary>
        /// Resolves the parameter manager from the container on first use and caches it for later
        /// calls.
        /// </summary>
        private IVLabParameterMgr VLabParamMgr
        {
            get
            {
                if(paramMgr == null)
                {
                    paramMgr = DependencyInjection.Container.Resolve<IVLabParameterMgr>();
                }
                return paramMgr;
            }
        }        

        /// <summary>
        /// Null if viewModel is not a LabObjClickViewModel; BindViewModel sets it before the other
        /// methods use it.
        /// </summary>
        private LabObjClickViewModel labObjClickViewModel
        {
            get
            {
                return this.viewModel as LabObjClickViewModel;
            }
        }

        /// <summary>
        /// Creates the view model with this window as its view and installs it as the binding data
        /// context. It also stores it in viewModel so the labObjClickViewModel cast succeeds.
        /// </summary>
        protected override void BindViewModel()
        {
            var viewModel = new LabObjClickViewModel(this);
            this.BindingContext().DataContext = viewModel;
            this.viewModel = viewModel;
            this.CreateBindingSet(viewModel)
                .Build();
        }

        public void UpdateSpecialItems()
        {
            Debug.LogWarning("UpdateSpecialItems");
        }

        /// <summary>
        /// Rebuilds the menu for the view model's current object, hands the same view model to the
        /// title bar, and moves the menu to the view model's screen position.
        /// </summary>
        public void UpdateMenu()
        {
            SetInteractionInform(labObjClickViewModel.id);
            clickUI.SetVMData(labObjClickViewModel);
            // The guard keeps the click handler from being added on every refresh, which would
            // stack extra OnPointerClick calls.
            if (Content.GetComponent<ClickEventHand>() == null)
            {
                var clickEvent = Content.AddComponent<ClickEventHand>();
                clickEvent.clickAction += OnPointerClick;
            }
            SetClickWndPos(labObjClickViewModel.pos);
        }

        public void SetEditWndPos(GameObject go)
        {

        }

        public void SetCircuitLeap(string leapId, string[] lineIds, Vector3 mousePos)
        {
            Debug.LogError("SetCircuitLeap 接线柱");
        }
        /// <summary>
        /// HTML hex colours for row text in the normal, pressed and disabled states; ColorUtility
        /// parses them each time one is applied.
        /// </summary>
        private const string textColorString_Normal = "#EBE2C7";
        private const string textColorString_press = "#FFF47E";
        private const string textColorString_Disable = "#888b92";
        
		/// <summary>
		/// Caches the template rows and labels by hierarchy path, so renaming any of these children
		/// breaks the lookups. The message registration made here is undone in OnDestoryed.
		/// </summary>
		protected override void InitWnd()
        {
            base.InitWnd();

            var Layout = transform.Find("Content");
            Content = Layout.gameObject;
            ProgressItem = Layout.Find("ProgressItem").gameObject;
            ProgressTitle = Layout.Find("ProgressItem/Text").GetComponent<Text>();
            ProgressValue = Layout.Find("ProgressItem/Slider/Handle Slide Area/Handle/Progress/Text").GetComponent<Text>();
            GradeItem = Layout.Find("GradePlaceItem").gameObject;
            TriggerItem = Layout.Find("ButtonItem").gameObject;
            clickUI = transform.Find("LabObjClickUI").GetComponent<LabObjClickUI>();
            labObjClickViewModel.RegisterMsg();
        }

        protected override void OnDestoryed()
        {
            base.OnDestoryed();
            labObjClickViewModel.UnRegisterMsg();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            // Hides the lab object UI while this window is open; OnClose shows it again.
            VLabUIAssit.Instance.ShowLabObjectUI(false);
            VLabUIAssit.Instance.SetCurrentWnd(typeof(EquipInteractionWnd));
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Clearing on close destroys the cloned rows and closes any line-break windows this
            // menu opened.
            ClearMenuUI();
            VLabUIAssit.Instance.ShowLabObjectUI(true);
        }

        private void SetClickWndPos(Vector3 pos)
        {
            Vector2 tarPos;
            // Converts the screen point into local coordinates of the window root rect, using the
            // UI camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(VLabUIComponent.Instance.wndRoot.transform as RectTransform, pos, VLabUIComponent.Instance.UICamera, out tarPos);
            //解决 显示窗口在鼠标偏左下角的问题
            tarPos.x *= 2;
            tarPos.y *= 2;
            // Example: a local point of (150, 80) doubles to (300, 160), and the offset makes it
            // (300, 60), which becomes Content's anchored position.
            tarPos += posOffset;
            Content.GetComponent<RectTransform>().anchoredPosition = tarPos;
        }

        /// <summary>
        /// Line-break windows opened by AddLineBreak, tracked so ClearSpeciaButtons can close them.
        /// </summary>
        private List<VLabWndBase> _speciaList = new List<VLabWndBase>();

        private void ClearMenuUI()
        {
            ClearSpeciaButtons();

            triggerInfoList.Clear();
            progressInfoList.Clear();
            gradeInfoList.Clear();
            operateInfoList.Clear();
            
            // Templates are deactivated first, so the loop below, which destroys only active
            // children, spares them and removes every clone. Destroy is deferred to the end of the
            // frame, so the clones are still children while the loop runs.
            ProgressItem.SetActive(false);
            GradeItem.SetActive(false);
            TriggerItem.SetActive(false);
            for (int i = Content.transform.childCount - 1; i >= 0; i--)
            {
                if (Content.transform.GetChild(i).gameObject.activeSelf)
                {
                    Destroy(Content.transform.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// Order matters: the menu is cleared first and then the lists are filled. The special
        /// items are added before the progress, grade, operate and trigger rows, so clones appear
        /// in that order under Content.
        /// </summary>
        public void SetInteractionInform(string equidId)
        {
            ClearMenuUI();

            var labobject = VLabParamMgr.GetParams(equidId);

            // Each interaction entry is routed by its ParaType. The as casts rely on the type tag
            // matching the concrete class, and other types are ignored.
            if (labobject.InteractParas != null && labobject.InteractParas.Length > 0)
            {
                foreach (var item in labobject.InteractParas)
                {
                    Debug.Log(string.Format("item-->DisplayName:{0}, ParaType:{1}, {2}", item.DisplayName, item.ParaType, item.EquipGuid));
                    switch (item.ParaType)
                    {
                        case InteractParaType.Progress:
                            progressInfoList.Add(item as ProgressInteractPara);
                            break;
                        case InteractParaType.Grade:
                            gradeInfoList.Add(item as GradePlaceInteractPara);
                            break;
                        case InteractParaType.Trigger:
                            triggerInfoList.Add(item as TriggerInteractPara);
                            break;
                        default:
                            break;
                    }

                }
            }
            if (labobject.OperateParas != null)
            {
                // Indexes OperateParas with the view model's count and keeps only the entries the
                // view model marks as shown.
                for (int i = 0; i < labObjClickViewModel.OperateParasLength; i++)
                {
                    if (labObjClickViewModel.OperateParasIsShow(i))
                    {
                        operateInfoList.Add(labobject.OperateParas[i]);
                    }
                }
            }

            // Electric lines get disconnect items; other objects get the repair item when it
            // applies.
            if (labObjClickViewModel.IsEleLine)
            {
                InitEleLineMenu();
            }
            else
            {
                AddFixMenu();
            }
            InitProgress();
            InitGrade();
            InitButton();
            InitTrigger();
        }

        /// <summary>
        /// Shows the value label for one second, then hides it; the null check covers the label
        /// being destroyed during the wait.
        /// </summary>
        IEnumerator CloseProgressText(GameObject progressObj)
        {
            progressObj.SetActive(true);
            yield return new WaitForSeconds(1);
            if (progressObj != null)
            {
                progressObj.SetActive(false);
            }
        }

        /// <summary>
        /// Only the first progress entry is shown, on the single slider template.
        /// </summary>
        private void InitProgress()
        {
            if (progressInfoList.Count > 0)
            {
                var item = progressInfoList[0];
                ProgressItem.SetActive(true);

                ProgressTitle.text = CommonUIUtil.GetStringByID(item.DisplayName);
                ProgressValue.transform.parent.gameObject.SetActive(false);
                // Listeners are removed before the value is set. Setting Slider.value raises
                // onValueChanged, which would otherwise report the restored value back as a new
                // interaction.
                ProgressItem.transform.Find("Slider").GetComponent<Slider>().onValueChanged.RemoveAllListeners();
                if (ProgressValues.ContainsKey(item.EquipGuid))
                {
                    ProgressItem.transform.Find("Slider").GetComponent<Slider>().value = ProgressValues[item.EquipGuid];
                    // The slider value is shown as a whole percent: 0.456 becomes 45.6, rounds to
                    // 46 and shows as 46%.
                    ProgressValue.text = Math.Round((ProgressValues[item.EquipGuid]) * 100).ToString() + "%";
                }
                else
                {
                    ProgressItem.transform.Find("Slider").GetComponent<Slider>().value = 0;
                    ProgressValue.text = "0%";
                    // On the first visit for this equipment the slider starts at 0 and that value
                    // is recorded, so later changes have an entry to update.
                    ProgressValues.Add(item.EquipGuid, 0);
                }

                // The closure captures this entry, so each change is reported for the equipment
                // being shown.
                ProgressItem.transform.Find("Slider").GetComponent<Slider>().onValueChanged.AddListener((float value) =>
                {
                    OnProgressValueChanged(item, value);
                });

            }
        }

        /// <summary>
        /// Sends the new value as a string to the parameter manager, then updates the label and the
        /// stored value. It also restarts the hide timer, so the label stays visible until one
        /// second after the last change.
        /// </summary>
        private void OnProgressValueChanged(ProgressInteractPara item, float value)
        {
            VLabParamMgr.OnEquipInteractted(item.EquipGuid, item.ParaKey, value.ToString());
            ProgressValue.text = Math.Round(value * 100).ToString() + "%";
            if (ProgressValues.ContainsKey(item.EquipGuid))
            {
                ProgressValues[item.EquipGuid] = value;
            }

            if (corutine != null)
                StopCoroutine(corutine);
            corutine = StartCoroutine(CloseProgressText(ProgressValue.transform.parent.gameObject));
        }

        /// <summary>
        /// Uses only the first grade entry and wires exactly five toggles, so GradeNames and
        /// GradeValues need at least five elements or the indexing throws.
        /// </summary>
        private void InitGrade()
        {
            if (gradeInfoList.Count > 0)
            {
                var item = gradeInfoList[0];
                GradeItem.SetActive(true);

                GradeItem.transform.Find("GradePlace1/Text").GetComponent<Text>().text = CommonUIUtil.Translate(item.GradeNames[0]);
                // Old listeners are dropped because the toggles are reused across refreshes. Each
                // handler reports only when its toggle turns on, and sends that position's grade
                // value.
                GradeItem.transform.Find("GradePlace1").GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                GradeItem.transform.Find("GradePlace1").GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
                {
                    if (value)
                    {
                        VLabParamMgr.OnEquipInteractted(item.EquipGuid, item.ParaKey, item.GradeValues[0].ToString());
                    }
                });

                GradeItem.transform.Find("GradePlace2/Text").GetComponent<Text>().text = CommonUIUtil.Translate(item.GradeNames[1]);
                GradeItem.transform.Find("GradePlace2").GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                GradeItem.transform.Find("GradePlace2").GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
                {
                    if (value)
                    {
                        VLabParamMgr.OnEquipInteractted(item.EquipGuid, item.ParaKey, item.GradeValues[1].ToString());
                    }
                });

                GradeItem.transform.Find("GradePlace3/Text").GetComponent<Text>().text = CommonUIUtil.Translate(item.GradeNames[2]);
                GradeItem.transform.Find("GradePlace3").GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                GradeItem.transform.Find("GradePlace3").GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
                {
                    if (value)
                    {
                        VLabParamMgr.OnEquipInteractted(item.EquipGuid, item.ParaKey, item.GradeValues[2].ToString());
                    }
                });

                GradeItem.transform.Find("GradePlace4/Text").GetComponent<Text>().text = CommonUIUtil.Translate(item.GradeNames[3]);
                GradeItem.transform.Find("GradePlace4").GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                GradeItem.transform.Find("GradePlace4").GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
                {
                    if (value)
                    {
                        VLabParamMgr.OnEquipInteractted(item.EquipGuid, item.ParaKey, item.GradeValues[3].ToString());
                    }
                });

                GradeItem.transform.Find("GradePlace5/Text").GetComponent<Text>().text = CommonUIUtil.Translate(item.GradeNames[4]);
                GradeItem.transform.Find("GradePlace5").GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                GradeItem.transform.Find("GradePlace5").GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
                {
                    if (value)
                    {
                        VLabParamMgr.OnEquipInteractted(item.EquipGuid, item.ParaKey, item.GradeValues[4].ToString());
                    }
                });
            }
        }

        /// <summary>
        /// Clones one button row per shown operate entry; entries that cannot be operated get the
        /// grey colour and a non-interactable Button.
        /// </summary>
        private void InitButton()
        {
            if (operateInfoList.Count > 0)
            {
                var paramMgr = DependencyInjection.Container.Resolve<IVLabParameterMgr>();
                foreach (var item in operateInfoList)
                {
                    var itemObj = GameObject.Instantiate(TriggerItem);
                    itemObj.transform.SetParent(Content.transform,false);
                    itemObj.SetActive(true);
                    // The entity ID is looked up once here and captured for the click handler.
                    var entityID = LabObjectIdManager.Instance.GetEntityId(item.ID);
                    string actName = string.Empty;
                    if(item.ParaType == OperateParaType.Button)
                    {
                        actName = CommonUIUtil.GetStringByID((item as ButtonOperatePara).DisplayName);
                    }
                    else
                    {
                        // Any entry that is not a button is treated as a toggle, and its label
                        // follows its current ParaState.
                        ToggleOperatePara toggle = item as ToggleOperatePara;
                        actName = toggle.ParaState ? CommonUIUtil.GetStringByID(toggle.TrueName) : CommonUIUtil.GetStringByID(toggle.FalseName);
                    }

                    Text normalText = itemObj.transform.Find("Text").GetComponent<Text>();
                    normalText.text = actName;
                    if(item.CanOperate)
                    {
                        Color normalTextColor;
                        ColorUtility.TryParseHtmlString(textColorString_Normal, out normalTextColor);
                        normalText.color = normalTextColor;
                    }
                    else
                    {
                        Color DisableTextColor;
                        ColorUtility.TryParseHtmlString(textColorString_Disable, out DisableTextColor);
                        normalText.color = DisableTextColor;
                    }
                    itemObj.GetComponent<Button>().interactable = item.CanOperate;
                    var eventExtend = UIEventExtend.Get(itemObj);
                    eventExtend.operable = item.CanOperate;
                    // A click stores the entity ID and parameter key, then tells the manager that
                    // UI was clicked.
                    eventExtend.onClick = (GameObject go) =>
                    {
                        Debug.Log("entityID:" + entityID + "    ParaKey: " + item.ParaKey);
                        paramMgr.SetParam(new string[] { entityID, item.ParaKey });
                        paramMgr.OnClickUI();
                    };

                    // Pressing tints the text with the pressed colour, and releasing restores the
                    // normal colour.
                    eventExtend.onDown = (GameObject go) =>
                    {
                        Color pressedTextColor;
                        ColorUtility.TryParseHtmlString(textColorString_press, out pressedTextColor);
                        normalText.color = pressedTextColor;
                    };

                    eventExtend.onUp = (GameObject go) =>
                    {
                        Color normalTextColor;
                        ColorUtility.TryParseHtmlString(textColorString_Normal, out normalTextColor);
                        normalText.color = normalTextColor;
                    };
                }
            }
        }

        /// <summary>
        /// Clones one row per trigger entry; unlike operate rows, these keep the template's text
        /// colour.
        /// </summary>
        private void InitTrigger()
        {
            var paramMgr = DependencyInjection.Container.Resolve<IVLabParameterMgr>();
            if (triggerInfoList.Count > 0)
            {
                foreach (var item in triggerInfoList)
                {
                    var itemObj = GameObject.Instantiate(TriggerItem);

                    itemObj.transform.SetParent(Content.transform, false);
                    itemObj.SetActive(true);

                    itemObj.transform.Find("Text").GetComponent<Text>().text = CommonUIUtil.GetStringByID(item.DisplayName);
                    var eventExtend = UIEventExtend.Get(itemObj);
                    eventExtend.operable = item.CanOperate;

                    // One click sends the press value and then the release value, so the equipment
                    // receives a full press-and-release.
                    eventExtend.onClick = (GameObject obj) =>
                    {
                        paramMgr.OnEquipInteractted(item.EquipGuid, item.ParaKey, item.ClickDownName);
                        paramMgr.OnEquipInteractted(item.EquipGuid, item.ParaKey, item.ClickUpName);
                    };
                }
            }
        }

        /// <summary>
        /// Moves Content to the last sibling so it draws over the title bar after a click; the
        /// title bar does the same for itself.
        /// </summary>
        public void OnPointerClick()
        {
            Content.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Adds the disconnect item and the per-node break items only when the line has node data.
        /// </summary>
        private void InitEleLineMenu()
        {
            if (labObjClickViewModel.LineNodeDataLength > 0)
            {
                AddSpecialItem(GetStringByID("Multi_CU_Equip_BreakConnection"), true, labObjClickViewModel.BreakLineLinksCallback);

                AddLineBreak();
            }
        }

        /// <summary>
        /// Clones a row with a fixed label and a colour chosen by interactable; the action is
        /// null-checked at click time.
        /// </summary>
        private void AddSpecialItem(string name, bool interactable, UnityEngine.Events.UnityAction unityAction)
        {
            var itemObj = GameObject.Instantiate(TriggerItem);
            itemObj.transform.SetParent(Content.transform,false);
            itemObj.SetActive(true);

            Text normalText = itemObj.transform.Find("Text").GetComponent<Text>();
            normalText.text = name;

            var eventExtend = UIEventExtend.Get(itemObj);
            eventExtend.operable = interactable;

            if (interactable)
            {
                Color normalTextColor;
                ColorUtility.TryParseHtmlString(textColorString_Normal, out normalTextColor);
                normalText.color = normalTextColor;
            }
            else
            {
                Color DisableTextColor;
                ColorUtility.TryParseHtmlString(textColorString_Disable, out DisableTextColor);
                normalText.color = DisableTextColor;
            }
            eventExtend.onClick = (GameObject obj) =>
            {
                if (unityAction != null)
                {
                    unityAction();
                }
            };
            eventExtend.onDown = (GameObject go) =>
            {
                Color pressedTextColor;
                ColorUtility.TryParseHtmlString(textColorString_press, out pressedTextColor);
                normalText.color = pressedTextColor;
            };
            eventExtend.onUp = (GameObject go) =>
            {
                Color normalTextColor;
                ColorUtility.TryParseHtmlString(textColorString_Normal, out normalTextColor);
                normalText.color = normalTextColor;
            };
        }

        /// <summary>
        /// Walks node data from the last index down and skips repeated node IDs. For IDs [A, B, A],
        /// index 2 creates A's item, index 1 creates B's, and index 0 is skipped.
        /// </summary>
        private void AddLineBreak()
        {
            List<string> IDList = new List<string>();
            for (int i = labObjClickViewModel.LineNodeDataLength - 1; i >= 0; i--)
            {
                var nodeId = labObjClickViewModel.LineNodeDataID(i);
                if (!IDList.Contains(nodeId))
                {
                    IDList.Add(nodeId);

                    // Break items are created on this window's transform rather than on Content,
                    // so ClearMenuUI's child loop leaves them alone and ClearSpeciaButtons closes
                    // their windows instead.
                    var item = labObjClickViewModel.InitBreakItem(i, transform);
                    if (item != null)
                    {
                        _speciaList.Add(item.LineBreak);
                    }
                }
            }
        }

        /// <summary>
        /// Null entries are skipped, which covers windows that were already destroyed.
        /// </summary>
        private void ClearSpeciaButtons()
        {
            for (int i = 0; i < _speciaList.Count; i++)
            {
                if (_speciaList[i] != null)
                {
                    _speciaList[i].CloseWnd();
                }
            }
            _speciaList.Clear();
        }

        private void AddFixMenu()
        {
            // No repair item is added when the object's state flag is set.
            if (labObjClickViewModel.LabObjectState)
            {
                return;
            }
            AddSpecialItem(GetStringByID("Multi_CU_XiuFu"), true, labObjClickViewModel.ClickFixButton);
        }        
    }
}
