/*
 * Pop-up that lists equipment items. BindEvents creates the view model with this window as its
 * view, and Start runs that view model's coroutine to fill the panel. AddUIItem turns each item
 * view model into a visible card cloned from a hidden template. Choosing an item or pressing close
 * first notifies the view model, then closes the window.
 */
using RalvoRo.CommonUI;
using RalvoRo.UI2;
using UnityEngine;
using UnityEngine.EventSystems;
using VLabUIFrame.DataBinding.Binding;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    /// <summary>
    /// 装置介绍弹窗
    /// </summary>
    public class EntityObserve_AllWnd : CommonUIView, IEquipmentIntroduceAllWnd
    {
        private GameObject _uiItemPre;
        private Button _uiBtnClose;
        private Text _uiBtnCloseText;

        void Awake()
        {
            // The template stays hidden inside the scroll content; only its clones are shown,
            // placed under the same parent.
            _uiItemPre = transform.Find("Style1/Scroll View/Content/ContentNode/EquipmentUIItemPre").gameObject;
            _uiItemPre.SetActive(false);
            _uiBtnClose = transform.Find("Style1/BtnClose").GetComponent<Button>();
            _uiBtnCloseText = _uiBtnClose.transform.Find("Label").GetComponent<Text>();
            _uiBtnClose.onClick.AddListener(() =>
            {
                (viewModel as EquipmentIntroduceAllWndViewModel).OnClickCloseBtn();
                CloseWnd();
            });
        }

        protected void Start()
        {
            StartCoroutine((viewModel as EquipmentIntroduceAllWndViewModel).AddEquipmentToCurrentPanel());
        }
        
        protected override void BindEvents()
        {
            EquipmentIntroduceAllWndViewModel viewModel = new EquipmentIntroduceAllWndViewModel(this);
            this.viewModel = viewModel;
            this.BindingContext().DataContext = viewModel;
            this.CreateBindingSet<EntityObserve_AllWnd, EquipmentIntroduceAllWndViewModel>(viewModel)
                .Build();
        }

        public void AddUIItem(EquipIntroElementItemVM itemVM)
        {
            var item = Instantiate(_uiItemPre, _uiItemPre.transform.parent);
            item.SetActive(true);
            // ElementItem is added at runtime, so the template needs no such component.
            // Initalization has to precede the refresh and the listener.
            var elementItem = item.AddComponent<ElementItem>();
            elementItem.Initalization();
            elementItem.RefreshUIData(itemVM);
            elementItem.AddListener(guid =>
            {
                (viewModel as EquipmentIntroduceAllWndViewModel).OnClickElmentItem(guid);
                CloseWnd();
            });
        }
    }
}
