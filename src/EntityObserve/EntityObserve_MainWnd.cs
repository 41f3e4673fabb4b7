/*
 * Runs the full-screen equipment observation window. It attaches the part components to named
 * children, pairs each part with a sub view-model, and wires their delegates so the parts reach
 * one another only through this window. Calls must come in order: InitWnd builds and wires the
 * parts, SetViewModel is then called, and after that RefreshPart resets every part and lands on
 * the model page. The window records the shown page in _curSignType and replays it when the local
 * observation view is left. While it is enabled it hides other open windows, and while it is open
 * it turns off scene fog; both are restored afterwards.
 */
using System.Collections.Generic;
using DG.Tweening;
using RalvoRo.CommonUI;
using RalvoRo.VLabPlayerUI;
using UnityEngine;
using RalvoRo.UI2;
using VLabUIFrame.DataBinding.Binding;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    public class EntityObserve_MainWnd : CommonUIView, IEquipmentIntroduceMainWndView
    {
        /// <summary>
        /// Fog state read at open and written back at close, so the scene's own fog setting is
        /// kept.
        /// </summary>
        private bool _lastFogSetting;

        /// <summary>
        /// Page last passed to OnSwitchPage. ExitLocalObservation replays it to rebuild that page.
        /// </summary>
        private EModeSignType _curSignType;
        
        //各个子部件
        private RectTransform _rectTransform;
        private TitlePart _titlePart;
        private OperateButtonsPart _operateButtonsPart;
        private IntroducePart _introducePart;
        private ThreeDModelPart _modelView;
        /// <summary>
        /// Shares the 3D model GameObject with _modelView, because both components are added to the
        /// same child.
        /// </summary>
        private LabObj3DModelLabel _modelLablPart;
        private ModelSignPart _modelSignPart;
        private PicturePart _picturePart;
        private LocalObservationPart _observationPart;
        private InteriorPart _interiorPart;

        //子部件的控制部分
        public EquipmentIntroduceMainWndViewModel mainWndViewModel => viewModel as EquipmentIntroduceMainWndViewModel;

        protected override void InitWnd()
        {
            base.InitWnd();
            // Finds and wires every part. All later methods assume these fields are set.
            BindUIParts();
        }

        protected override void BindViewModel()
        {
            // The view-model is given this window so it can call back into it, then set as the
            // binding context; the binding set is built with no bindings added.
            var viewModel = new EquipmentIntroduceMainWndViewModel(this);
            this.viewModel = viewModel;
            this.BindingContext().DataContext = viewModel;
            this.CreateBindingSet<EntityObserve_MainWnd, EquipmentIntroduceMainWndViewModel>(viewModel).Build();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            // Saved before being switched off, so OnClose can write back the original value.
            _lastFogSetting = RenderSettings.fog;
            RenderSettings.fog = false;
        }

        public void SetViewModel()
        {
            // Hands each part its sub view-model. For the interior, observation and label parts,
            // the view-model also gets the part back, so both sides can call each other.
            _modelView.SetViewModel(mainWndViewModel.ModelVM);
            _titlePart.SetViewModel(mainWndViewModel.TitleVM);
            _operateButtonsPart.SetViewModel(mainWndViewModel.BaseBtnsVM);
            _introducePart.SetViewModel(mainWndViewModel.IntroduceVM);
            _picturePart.SetViewModel(mainWndViewModel.PictureVM);
            _modelSignPart.SetViewModel(mainWndViewModel.ModelSignVM);
            _interiorPart.SetViewModel(mainWndViewModel.InteriorVM);
            mainWndViewModel.InteriorVM.SetView(_interiorPart);
            _observationPart.SetViewModel(mainWndViewModel.ObservationVM);
            mainWndViewModel.ObservationVM.SetObservationView(_observationPart);
            _modelLablPart.SetViewModel(mainWndViewModel.ModelLabelVM);
            mainWndViewModel.ModelLabelVM.SetView(_modelLablPart);
        }

        /// <summary>
        /// 刷新部件,进入装置介绍界面时调用
        /// </summary>
        public void RefreshPart()
        {
            // An observation view left open from a previous visit is closed before the parts
            // refresh.
            if (_observationPart.gameObject.activeSelf)
            {
                _observationPart.gameObject.SetActive(false);
            }
            _modelView.UpdateUI();
            _titlePart.UpdateUI();
            _operateButtonsPart.UpdateUI();
            _modelLablPart.UpdateUI();
            _modelSignPart.UpdateUI();
            _introducePart.UpdateUI();
            // Always ends on the model page, which also resets the camera and the label state.
            OnSwitchPage(EModeSignType.EMST_MODEL);
        }

        protected override void OnClose()
        {
            base.OnClose();
            RenderSettings.fog = _lastFogSetting;
        }

        private void OnEnable()
        {
            // Enabling hides the other windows; disabling or destroying shows them again.
            ShowOrHideOtherWnd(true);
        }

        private void OnDisable()
        {
            ShowOrHideOtherWnd(false);
        }

        protected override void OnDestoryed()
        {
            base.OnDestoryed();
            // Restores the hidden windows here too. A second restore finds them active and changes
            // nothing.
            ShowOrHideOtherWnd(false);
        }

        /// <summary>
        /// isHide true collects the windows visible right now and deactivates them. false
        /// reactivates only the recorded windows that still exist and are inactive, so windows that
        /// were already hidden before stay hidden.
        /// </summary>
        private void ShowOrHideOtherWnd(bool isHide)
        {
            if (isHide)
            {
                // The list is rebuilt on every hide, so it reflects exactly what was visible at
                // that moment.
                RefreshHideWndList();
                for(int i=0;i< hideWndObjList.Count; i++)
                {
                    hideWndObjList[i].SetActive(false);
                }
            }
            else
            {
                for(int i = 0; i < hideWndObjList.Count; i++)
                {
                    if (hideWndObjList[i] != null && !hideWndObjList[i].gameObject.activeSelf)
                    {
                        hideWndObjList[i].SetActive(true);
                    }
                }
            }
        }
        
        /// <summary>
        /// Windows this window deactivated, kept so that exactly those can be turned back on.
        /// </summary>
        protected List<GameObject> hideWndObjList = new List<GameObject>();
        
        private void RefreshHideWndList()
        {
            hideWndObjList.Clear();
            //隐藏左下的容器
            Transform container = VLabUIComponent.Instance.GetWndGroupRoot(WndGroupType.Container);
            // Only children that are active now are recorded; inactive ones are neither hidden nor
            // later reactivated.
            for (int i = 0; i < container.childCount; i++)
            {
                if (container.GetChild(i).gameObject.activeSelf)
                {
                    hideWndObjList.Add(container.GetChild(i).gameObject);
                }
            }
            Transform definit = VLabUIComponent.Instance.GetWndGroupRoot(WndGroupType.DefinitionWnd);
            for (int i = 0; i < definit.childCount; i++)
            {
                if (definit.GetChild(i).gameObject.activeSelf)
                {
                    hideWndObjList.Add(definit.GetChild(i).gameObject);
                }
            }
            //隐藏左上导航条以外的界面
            string titleName = nameof(TitleBarWnd);
            Transform other = VLabUIComponent.Instance.GetWndGroupRoot(WndGroupType.Other);
            for (int i = 0; i < other.childCount; i++)
            {
                // In the Other group, the child named like TitleBarWnd is skipped, so the top-left
                // navigation bar stays visible.
                if (other.GetChild(i).name != titleName)
                {
                    if (other.GetChild(i).gameObject.activeSelf)
                    {
                        hideWndObjList.Add(other.GetChild(i).gameObject);
                    }
                }
            }
        }

        #region UI事件响应

        private void ExitEntityObserve()
        {
            // Resets the model to its default view and clears the view button before the window
            // closes.
            ResetCameraView();
            CloseWnd();
        }

        private void ResetCameraView()
        {
            _modelView.SetModelDefaultView();
            // The model returns to its default view, and the view-change button is set off to
            // match.
            _operateButtonsPart.ChangeViewBtnState(false);
        }

        /// <summary>
        /// 隐藏lable
        /// </summary>
        private void HideLabels()
        {
            _modelLablPart.HideLabels();
        }

        /// <summary>
        /// 显示lable
        /// </summary>
        private void ShowLabels()
        {
            _modelLablPart.ShowLabel();
        }

        /// <summary>
        /// 点击了模型上标记详情，依据是否显示结构介绍更新介绍
        /// </summary>
        /// <param name="vm"></param>
        private void OnLabelItemClick(ThreeDModelLabelItemVM vm)
        {
            //如果有结构介绍（展示模式），进入结构介绍部分
            if (mainWndViewModel.HasLocalObservation)
            {
                // When local observation data exists, clicking a label opens that label's detail
                // view.
                OpenLocalObservationPart(vm.LabelId);
            }
            else
            {
                // Otherwise the introduce text is replaced by a single entry holding only the
                // label's introduce text, with the first two fields empty.
                var content = new EquipIntroContentData("", "", vm.Introduce);
                _introducePart.UpdateContent(new List<EquipIntroContentData>() { content });
            }
        }

        /// <summary>
        /// Whether sign (label) mode is on, as held by the buttons part.
        /// </summary>
        public bool hasShowSign => _operateButtonsPart.HasShowSign;

        /// <summary>
        /// 切换介绍页面
        /// </summary>
        /// <param name="type"></param>
        private void OnSwitchPage(EModeSignType type)
        {
            mainWndViewModel.OnSwitchModelSign(type);
            _curSignType = type;
            // Labels are always hidden first and shown again only on the model page with sign mode
            // on.
            HideLabels();
            // EMST_MODEL shows the model. EMST_LOOK shows the model and the interior strip.
            // EMST_MISSION shows only the picture part.
            _modelView.gameObject.SetActive(type == EModeSignType.EMST_MODEL || type == EModeSignType.EMST_LOOK);
            _picturePart.gameObject.SetActive(type == EModeSignType.EMST_MISSION);
            _interiorPart.gameObject.SetActive(type == EModeSignType.EMST_LOOK);
            switch (type)
            {
                case EModeSignType.EMST_MODEL:
                    {
                        ResetCameraView();
                        _modelView.UpdateUI();
                        _operateButtonsPart.RefreshPart();
                        _introducePart.UpdateUI();
                        if (hasShowSign)
                        {
                            ShowLabels();
                        }

                        break;
                    }
                case EModeSignType.EMST_MISSION:
                    _picturePart.UpdateUI();
                    // Sign and local observation buttons are disabled on the mission page.
                    _operateButtonsPart.UpdateBtnSign(false);
                    _operateButtonsPart.UpdateLocalBtn(false);
                    _introducePart.UpdateUI();
                    break;
                case EModeSignType.EMST_LOOK:
                    // On the interior page only the interior strip refreshes; its item selection
                    // then drives the text and the labels.
                    _interiorPart.UpdateUI();
                    break;
                default:
                    break;
            }
        }

        internal void OpenLocalObservationPart(string labelId)
        {
            // Does nothing when the current equipment has no local observation data.
            if (!mainWndViewModel.HasLocalObservation)
            {
                return;
            }
            _modelView.OnEnterLocalObservationPart();
            _observationPart.gameObject.SetActive(true);
            _observationPart.ShowObservationItems(labelId);
            // Interior and sign parts are hidden and labels removed while observing;
            // ExitLocalObservation brings them back.
            _interiorPart.gameObject.SetActive(false);
            _modelSignPart.gameObject.SetActive(false);
            _operateButtonsPart.ChangeViewBtnState(false);
            HideLabels();
            _operateButtonsPart.ChangeLocalObservationBtnState(true);
        }

        internal void ExitLocalObservation()
        {
            _observationPart.gameObject.SetActive(false);
            _modelSignPart.gameObject.SetActive(true);
            // Replaying the last page restores what that page shows, including the interior strip
            // and labels hidden on entry.
            OnSwitchPage(_curSignType);
            _operateButtonsPart.ChangeLocalObservationBtnState(false);
            _modelView.OnExitLocalObservationPart();
        }

        private bool hideLabelOnEnterInterior()
        {
            // True only on the interior page when the selected item asks for labels to be hidden.
            // It is passed to the buttons part as a query.
            return _curSignType == EModeSignType.EMST_LOOK &&
                    _interiorPart.curItemVM != null &&
                    _interiorPart.curItemVM.HideLabelOnEnter;
        }
        /// <summary>
        /// 刷新按钮状态，只在进入界面和关闭部分情况下刷新
        /// </summary>
        public void UpdateSignBtn()
        {
            // Buttons are enabled from the view-model's data, so equipment without labels or local
            // observation gets them disabled.
            _operateButtonsPart.UpdateBtnSign(mainWndViewModel.HasLabelData);
            _operateButtonsPart.UpdateLocalBtn(mainWndViewModel.HasLocalObservation);
        }
        #endregion

        /// <summary>
        /// 绑定部件
        /// </summary>
        private void BindUIParts()
        {
            // Must be set first, because every Bind method finds its child through it.
            _rectTransform = GetComponent<RectTransform>();
            BindTitlePart();
            BindOperateButtonsPart();
            BindIntroducePart();
            BindThreeDModePart();
            BindModeSignPart();
            BindPicturePart();
            BindLocalObservationPart();
            BindInteriorPart();
            // Wiring runs last because it reads every part field set above.
            BindPartEvents();
        }

        private void BindTitlePart()
        {
            // Each part is a component added at runtime to a child found by name. If that child is
            // missing, Find returns null and this line throws.
            _titlePart = _rectTransform.Find(nameof(TitlePart)).gameObject.AddComponent<TitlePart>();
            _titlePart.InitUI();
        }

        private void BindOperateButtonsPart()
        {
            _operateButtonsPart = _rectTransform.Find("BaseBtnsPart").gameObject
                .AddComponent<OperateButtonsPart>();
            _operateButtonsPart.InitUI();
        }

        private void BindIntroducePart()
        {
            _introducePart = _rectTransform.Find(nameof(IntroducePart)).gameObject.AddComponent<IntroducePart>();
            _introducePart.InitUI();
        }

        private void BindThreeDModePart()
        {
            GameObject modelObj = _rectTransform.Find("3DModelPart").gameObject;
            _modelView = modelObj.AddComponent<ThreeDModelPart>();
            _modelView.InitUI();
            _modelLablPart = modelObj.AddComponent<LabObj3DModelLabel>();
            _modelLablPart.InitUI();
        }

        private void BindModeSignPart()
        {
            _modelSignPart = _rectTransform.Find("ModeSignPart").gameObject.AddComponent<ModelSignPart>();
            _modelSignPart.InitUI();
        }

        private void BindPicturePart()
        {
            _picturePart = _rectTransform.Find(nameof(PicturePart)).gameObject.AddComponent<PicturePart>();
            _picturePart.InitUI();
        }

        private void BindLocalObservationPart()
        {
            _observationPart = _rectTransform.Find(nameof(LocalObservationPart)).gameObject
                .AddComponent<LocalObservationPart>();
            _observationPart.InitUI();
        }

        private void BindInteriorPart()
        {
            _interiorPart = _rectTransform.Find(nameof(InteriorPart)).gameObject.AddComponent<InteriorPart>();
            _interiorPart.InitUI();
        }

        //部件直接相互操作
        private void BindPartEvents()
        {
            // Parts hold no references to each other. Each exposes delegates, which are pointed
            // here at methods of this window or of another part.
            _titlePart.OnExitAction = ExitEntityObserve;
            _operateButtonsPart.ExitShowSignMode = HideLabels;
            _operateButtonsPart.EnterShowSignMode = ShowLabels;
            _operateButtonsPart.BestViewAction = ResetCameraView;
            _operateButtonsPart.EnterLocalObservation = OpenLocalObservationPart;
            _operateButtonsPart.ExitLocalObservation = ExitLocalObservation;
            _operateButtonsPart.HideLabelOnEnterInterior = hideLabelOnEnterInterior;

            // Camera changes on the model update the view button and move the label lines with the
            // model.
            _modelView.OnChangeCameraView = _operateButtonsPart.ChangeViewBtnState;
            _modelView.UpdateLinePos = _modelLablPart.UpdateLinePos;
            _modelView.UpdateLinePosEnd = _modelLablPart.UpdateLinePosEnd;

            _modelLablPart.OnLabelItemClick = OnLabelItemClick;

            // Page tabs in the sign part drive OnSwitchPage.
            _modelSignPart.OnSwitchPageAction = OnSwitchPage;

            _observationPart.DefaulViewImmediatly = _modelView.SetDefaulViewImmediatly;
            _observationPart.UpdateIntroduceText = _introducePart.UpdateContent;
            _observationPart.UpdateExitObserveBtnState = _operateButtonsPart.ChangeLocalBtnInteractableState;

            _interiorPart.UpdateIntroduceText = _introducePart.UpdateContent;
            _interiorPart.ResetLableSignState = ResetLableSignState;
            _interiorPart.ToggleModelDrag = _modelView.ToggleModelDrag;
            
            // Interior items report whether labels should be hidden. true locks the model and
            // hides labels; false restores drag and labels.
            _interiorPart.HideLabelOnEnter = (hideLabelOnEnter) =>
            {
                if (hideLabelOnEnter)
                {
                    HideSignLabelOnEnter();
                }
                else
                {
                    ResetLableSignState();
                }
            };
        }

        private void HideSignLabelOnEnter()
        {
           // Order: the sign button goes off and labels are hidden, then the camera snaps to and
           // resets to the default view, then dragging is locked so the view stays put.
           _operateButtonsPart.UpdateBtnSign(false);
           HideLabels();
           _modelView.SetDefaulViewImmediatly();
           ResetCameraView();
           _modelView.ToggleModelDrag(false);
        }

        private void ResetLableSignState()
        {
            // Undoes HideSignLabelOnEnter: drag is turned back on, buttons are recomputed from
            // data, and labels reappear only if sign mode is still on.
            _modelView.ToggleModelDrag(true);
            UpdateSignBtn();
            if (hasShowSign)
            {
                ShowLabels();
            }
        }
    }
}
