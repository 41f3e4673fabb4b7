/*
 * Drives one tab in the interior strip. It sizes its toggle to the translated name, shows a
 * separator after every item except the latest, and turns toggle changes into a selection callback
 * to its owner. Init must run before ToggleIsOn or SetSelected, because Init is what assigns the
 * toggle. The item also relays the view-model's animation-finished event to its owner.
 */
using System;
using RalvoRo.CommonUI;
using RalvoRo.UI2;
using UnityEngine;
using UnityEngine.UI;
using VLabUIFrame.DataBinding.Binding;
using Action = System.Action;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    internal class InteriorItem : MonoBehaviour
    {
        private RectTransform bgRect;
        private Text btnTxt;
        private GameObject line;
        private Toggle tog;

        /// <summary>
        /// Width is the text width plus padding, but never less than minWidth. For example, a text
        /// width of 60 gives 80, raised to 108; a text width of 150 gives 170.
        /// </summary>
        private const int padding = 20;
        private const int minWidth = 108;
        private Action<EquipIntroInteriorItemVM> togSelectedCallBack;
        private Action<string> OnAnimFinished;
        public float Width { get; internal set; }

        public bool ToggleIsOn
        {
            get { return tog.isOn; }
        }

        public Vector2 AnchorPos
        {
            get { return ( transform as RectTransform).anchoredPosition; }
        }
        
        private EquipIntroInteriorItemVM viewModel;

        private int itemIndex = -1;

        private void Awake()
        {
            var tran = transform.Find("Toggle");
            bgRect = tran.GetComponent<RectTransform>();
            btnTxt = tran.Find("Label").GetComponent<Text>();
            line = transform.Find("line").gameObject;
        }

        public void Init(EquipIntroInteriorItemVM vm,Action<EquipIntroInteriorItemVM> callBack,Action<string> onAnimFinished)
        {
            viewModel = vm;
            viewModel.isAnimFinished = false;
            btnTxt.text = viewModel.DisplayeName.Translate();
            float preferredWidth = btnTxt.preferredWidth;
            Width = preferredWidth + padding;
            Width = Mathf.Max(Width, minWidth);
            bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Width);
            
            btnTxt.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, preferredWidth);
            // Items other than the latest also count the separator's width, so the strip's total
            // width includes the separators.
            if (!viewModel.IsLatest)
            {
                Width += line.GetComponent<RectTransform>().sizeDelta.x;
                line.SetActive(true);
            }
            else
            {
                line.SetActive(false);
            }
            
            togSelectedCallBack = callBack;
            tog = bgRect.GetComponent<Toggle>();
            tog.isOn = false;
            // Listeners are cleared so a repeated Init does not stack callbacks. The owner is told
            // only when the toggle turns on.
            tog.onValueChanged.RemoveAllListeners();
            tog.onValueChanged.AddListener((b) =>
            {
                OnTogValueChange(b);
                if (b)
                {
                    togSelectedCallBack.Invoke(viewModel);
                }
            });
            OnAnimFinished = onAnimFinished;
            viewModel.AddListenerOnStructureAnimationFinished(OnAnimFinishedCallBack);
            tog.gameObject.AddComponent<ToggleSelectHandler>();
        }

        private void OnAnimFinishedCallBack(string structureId)
        {
            viewModel.isAnimFinished = true;
            OnAnimFinished?.Invoke(structureId);
        }

        public void SetSelected()
        {
            // A Unity Toggle raises no change event when isOn is set to the value it already has,
            // so an already-on item runs the highlight and the callback itself.
            if (tog.isOn)
            {
                OnTogValueChange(true);
                togSelectedCallBack.Invoke(viewModel);
            }
            tog.isOn = true;
        }

        private void OnTogValueChange(bool isOn)
        {
            if (isOn)
            {
                Color color;
                if (ColorUtility.TryParseHtmlString("#3c3c3c", out color))
                {
                    btnTxt.color = color;
                }
            }
            else
            {
                btnTxt.color = Color.white;
                // Turning off also clears the finished flag, as Init does.
                viewModel.isAnimFinished = false;
            }
        }

        private void OnDestroy()
        {
            // Drops the view-model subscription added in Init.
            viewModel.RemoveListenerOnStructureAnimationFinished(OnAnimFinishedCallBack);
        }
    }
}
