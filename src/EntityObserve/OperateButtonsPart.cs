/*
 * Drives the bar of operation buttons for the observed equipment: local observation, show or hide
 * labels, best view and check. Clicks turn into the delegate actions set by the owner or, for
 * check, into a view model call. The owner reports state back through
 * ChangeLocalObservationBtnState and the interactable setters. UpdateUI caches the view model,
 * resets the label toggle and sets which buttons are visible, while RefreshPart reapplies that
 * visibility from the cached model without resetting anything.
 */
using System;
using RalvoRo.CommonUI;
using RalvoRo.UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    class OperateButtonsPart : EntityObserve_BaseView
    {
        protected RectTransform _uiRectTransform;
        protected ButtonAdvanced _uiBtnLocal;
        protected Text _btnLocalTxt;

        protected ButtonAdvanced _uiBtnSign;
        protected UnityEngine.UI.Text _uiBtnSignText;

        protected ButtonAdvanced _uiBtnView;
        Text _btnViewTxt;


        protected ButtonAdvanced _uiBtnCheck;
        protected Text _checkBtnText;


        private bool _hasShowSign = false;
        /// <summary>
        /// Changed only by ChangeLocalObservationBtnState, so the local button's click chooses
        /// enter or exit from the state the owner last reported.
        /// </summary>
        private bool _inLocalObservation = false;

        EquipIntroBaseBtnsPartVM _baseBtnsMode;


        /// <summary>
        /// Setting this also rewrites the sign button's caption: the show-tag text while false and
        /// the hide-tag text while true.
        /// </summary>
        public bool HasShowSign
        {
            get
            {
                return _hasShowSign;
            }
            set
            {
                _hasShowSign = value;
                UpdateSignTextDisplay();
            }
        }

        private void UpdateSignTextDisplay()
        {
            if (!_hasShowSign)
            {
                _uiBtnSignText.text = CommonUIUtil.GetStringByID("Multi_CU_ShowTag");
            }
            else
            {
                _uiBtnSignText.text = CommonUIUtil.GetStringByID("Multi_CU_HideTag");
            }
        }

        public Action ExitShowSignMode { private get; set; }
        public Action EnterShowSignMode { private get; set; }
        public Action BestViewAction { private get; set; }
        public Action<string> EnterLocalObservation { private get; set; }
        public Action ExitLocalObservation { private get; set; }

        public Func<bool> HideLabelOnEnterInterior { get; set; }


        public override void InitUI()
        {
            _uiRectTransform = transform as RectTransform;

            _uiBtnLocal = transform.Find("localObservation").GetComponent<ButtonAdvanced>();
            _btnLocalTxt = _uiBtnLocal.transform.Find("Label").GetComponent<Text>();

            _uiBtnSign = transform.Find("Sign").GetComponent<ButtonAdvanced>();
            _uiBtnSignText = _uiBtnSign.transform.Find("Label").GetComponent<UnityEngine.UI.Text>();

            _uiBtnView = transform.Find("View").GetComponent<ButtonAdvanced>();
            _btnViewTxt = _uiBtnView.transform.Find("Label").GetComponent<Text>();

            _uiBtnCheck = transform.Find("Check").GetComponent<ButtonAdvanced>();
            _checkBtnText = _uiBtnCheck.transform.Find("Label").GetComponent<Text>();

            BindingEvents();
            ChangeViewBtnState(false);
        }

        void BindingEvents()
        {
            _uiBtnLocal.onClick.AddListener(() =>
            {
                if (!_inLocalObservation)
                {
                    EnterLocalObservation?.Invoke(null);
                }
                else
                {
                    ExitLocalObservation?.Invoke();
                }
            });

            _uiBtnSign.onClick.AddListener(() =>
            {
                // The enter or exit action runs against the old state. The flag is flipped
                // afterwards, which also updates the caption.
                if (HasShowSign)
                {
                    ExitShowSignMode?.Invoke();
                }
                else
                {
                    EnterShowSignMode?.Invoke();
                }
                HasShowSign = !HasShowSign;
            });

            _uiBtnCheck.onClick.AddListener(() =>
            {
                (_viewModel as EquipIntroBaseBtnsPartVM).OnClickCheckBtn();
            });

            _uiBtnView.onClick.AddListener(() =>
            {
                BestViewAction?.Invoke();
            });
        }



        public void ChangeViewBtnState(bool isActive)
        {

            if (isActive)
            {
                _uiBtnView.interactable = true;
                // Both colour literals parse, so the discarded result does not matter. The view
                // button's text turns white when usable and grey when not.
                _ = ColorUtility.TryParseHtmlString("#FFFFFF", out Color c);
                _btnViewTxt.color = c;
            }
            else
            {
                _uiBtnView.interactable = false;
                _ = ColorUtility.TryParseHtmlString("#858585", out Color c);
                _btnViewTxt.color = c;
            }
        }



        public override void UpdateUI()
        {
            _baseBtnsMode = _viewModel as EquipIntroBaseBtnsPartVM;
            // The label toggle starts in its hidden state for each new view model, and an active
            // local observation is closed through ExitLocalObservation.
            HasShowSign = false;
            UpdateBtnSign(_baseBtnsMode.HasLabel);
            // Because this runs after UpdateBtnSign, HasLocalObserve decides the local button's
            // final visibility even when UpdateBtnSign(false) has just hidden it.
            UpdateLocalBtn(_baseBtnsMode.HasLocalObserve);


            if (_inLocalObservation)
            {
                ExitLocalObservation?.Invoke();
            }
        }

        public void UpdateBtnSign(bool value)
        {
            if (value)
            {
                _uiBtnSign.gameObject.SetActive(true);
                UpdateSignTextDisplay();
            }
            else
            {
                _uiBtnSign.gameObject.SetActive(false);
                UpdateLocalBtn(false);
            }
        }

        public void UpdateLocalBtn(bool value)
        {
            _uiBtnLocal.gameObject.SetActive(value);
        }

        public void ChangeLocalObservationBtnState(bool isOpen)
        {
            _inLocalObservation = isOpen;
            if (_inLocalObservation)
            {
                _uiBtnSign.gameObject.SetActive(false);
            }
            else
            {
                // On leaving observation, the sign button reappears only if the model has labels
                // and HideLabelOnEnterInterior returns false. This needs _baseBtnsMode from
                // UpdateUI, and the delegate is called only when HasLabel is true.
                _uiBtnSign.gameObject.SetActive(_baseBtnsMode.HasLabel && !HideLabelOnEnterInterior());
            }

            _btnLocalTxt.text = _inLocalObservation ? CommonUIUtil.GetStringByID("Multi_CU_OMW_ExitObserve"):
                CommonUIUtil.GetStringByID("Multi_CU_EIW_LocalObserveView");
        }

        public void ChangeLocalBtnInteractableState(bool isActive)
        {
            _uiBtnLocal.interactable = isActive;
            if (isActive)
            {
                ColorUtility.TryParseHtmlString("#FFFFFF", out var c);
                _btnLocalTxt.color = c;
            }
            else
            {
                ColorUtility.TryParseHtmlString("#858585", out var c);
                _btnLocalTxt.color = c;
            }
        }


        public void RefreshPart()
        {
            // Before the first UpdateUI there is no cached view model, so nothing is refreshed.
            if (_baseBtnsMode == null)
            {
                return;
            }
            UpdateBtnSign(_baseBtnsMode.HasLabel);
            UpdateLocalBtn(_baseBtnsMode.HasLocalObserve);
        }

    }

}
