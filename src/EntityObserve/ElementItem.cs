/*
 * Shows one equipment component as a clickable card. Initalization finds the background button,
 * icon and name text under fixed child paths. RefreshUIData fills them from a view model, and
 * AddListener wires hover scaling and a click that reports that view model's guid. Initalization
 * must run before the other two, because both use the references it finds.
 */
using RalvoRo.CommonUI;
using RalvoRo.UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    /// <summary>
    /// 组件item UI
    /// </summary>
    class ElementItem : MonoBehaviour
    {
        private ButtonAdvanced _uiButton;
        private Image _uiIcon;
        private Text _uiNameText;
        private EquipIntroElementItemVM viewModel;

        public void Initalization()
        {
            _uiButton = transform.Find("BgImg").GetComponent<ButtonAdvanced>();
            _uiIcon = transform.Find("BgImg/equipmentPic").GetComponent<Image>();
            _uiNameText = transform.Find("Name").GetComponent<Text>();
        }

        /// <summary>
        /// 刷新UI
        /// </summary>
        /// <param name="vm"></param>
        public void RefreshUIData(EquipIntroElementItemVM vm)
        {
            viewModel = vm;
            // The icon is optional, but the name text below is used without a check.
            if (_uiIcon != null)
            {
                _uiIcon.gameObject.SetActive(true);
                _uiIcon.enabled = true;
                UIViewHelper.LoadImageFromFile(_uiIcon, viewModel.IconFilePath);
            }
            _uiNameText.text = viewModel.ElementName;
        }

        /// <summary>
        /// A null callback disables the button instead of wiring events. Each call adds another set
        /// of listeners on top of any added before.
        /// </summary>
        public void AddListener(System.Action<string> callBack)
        {
            if (callBack != null)
            {
                _uiButton.interactable = true;

                // 鼠标进入组件事件
                _uiButton.onPointerEnter.AddListener(eventData =>
                {
                    // Hovering enlarges the card by 1% as feedback; leaving or clicking restores
                    // scale 1.
                    _uiButton.transform.localScale = Vector3.one * 1.01f;
                });

                // 鼠标离开组件事件
                _uiButton.onPointerExit.AddListener(eventData =>
                {
                    _uiButton.transform.localScale = Vector3.one;
                });

                // 鼠标点击事件
                _uiButton.onClick.AddListener(() =>
                {
                    _uiButton.transform.localScale = Vector3.one;
                    if (callBack != null)
                    {
                        // Reads the viewModel field at click time, so the reported guid belongs to
                        // the item last passed to RefreshUIData.
                        callBack(viewModel.guid);
                    }
                });
            }
            else
            {
                _uiButton.interactable = false;
            }
        }
    }
}
