/*
 * Builds one toggle per option in vm.TypeValue under _toggleGroup and sizes the group to the
 * widest toggle and the summed text heights. Each toggle's change handler finds the first toggle
 * that is on, sends its option key through SetValue and stores it in vm.RadioDisplayValue.
 * InitOthers sets interactability and dims the group when it is not editable. Listeners are
 * attached per toggle in InitValue, so BindEvent has nothing to add.
 */
using UnityEngine;
using UnityEngine.UI;
using RalvoRo.UIWidgets.EasyLayout;
using System.Collections.Generic;
using RalvoRo.CommonUI;

namespace RalvoRo.VLabPlayerViewPad
{
    class LabElementSetRadioItem : LabElementSetBaseItem
    {
        [SerializeField]
        private GameObject _toggleGroup;
        [SerializeField]
        private GameObject _toggleItem;
        [SerializeField]
        private Text     _postName;

        private Dictionary<string, Toggle> _togglesDic = new Dictionary<string, Toggle>();

        private EasyLayout gridLayoutGroup;

        private string _selectItem;
        private int togMaxWith=222;
        private float _width = 0;

        CanvasGroup _canvasGroup;

        protected override void InitValue()
        {
            _postName.gameObject.SetActive(false);

            gridLayoutGroup = GetComponent<EasyLayout>();

            string[] itemsArray = vm.TypeValue;

            int itemCount = itemsArray.Length;

            _selectItem = vm.RadioDisplayValue;

            // Toggles from an earlier InitValue call are destroyed and the map is cleared, so
            // repeated initialisation does not stack duplicates.
            foreach (var item in _togglesDic)
            {
                GameObject.Destroy(item.Value.gameObject);
            }

            _togglesDic.Clear();
            // The height starts at the name text's preferred height and grows by each option's
            // text height.
            var height = _TxtName.preferredHeight;

            _width = 0;

            for (int i = 0; i < itemCount; i++)
            {
                GameObject togObj = GameObject.Instantiate(_toggleItem);
                togObj.transform.SetParent(_toggleGroup.transform);
                togObj.transform.localScale = Vector3.one;

                togObj.SetActive(true);

                Toggle tog = togObj.GetComponent<Toggle>();
                // Only an option equal to RadioDisplayValue starts switched on.
                tog.isOn = _selectItem == itemsArray[i];
                tog.onValueChanged.AddListener(OnValueChanged);
                // Option strings act as keys, so a duplicate option makes Dictionary.Add throw.
                _togglesDic.Add(itemsArray[i], tog);

                // The toggle prefab must have a child named "Label" with a Text component.
                Text itemText = togObj.transform.Find("Label").GetComponent<Text>();
                itemText.text = CommonUIUtil.Translate(itemsArray[i]);


                // The width is the text width capped at 222, plus 54 units of fixed padding. For
                // example, a preferred width of 300 gives 276, and 100 gives 154.
                float togWith =( itemText.preferredWidth>togMaxWith ? togMaxWith :itemText.preferredWidth) + 14 + 40;
                togObj.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, togWith);
                _width = togWith > _width ? togWith : _width;
                height += itemText.preferredHeight;
            }


            RectTransform rectTransform = _toggleGroup.GetComponent<RectTransform>();
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _width);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            gridLayoutGroup.UpdateLayout();

            // Forces the canvas to rebuild now so the new sizes take effect right away.
            Canvas.ForceUpdateCanvases();
        }

        private void OnValueChanged(bool status)
        {
            // The scan goes in dictionary order and keeps the first toggle that is on. If none is
            // on, _selectItem keeps its previous value.
            foreach (var item in _togglesDic)
            {
                if (item.Value.isOn)
                {
                    _selectItem = item.Key;
                    break;
                }
            }
            SetValue(new[] { string.Empty, vm.ParaKey, _selectItem });
            vm.RadioDisplayValue = _selectItem;
        }

        protected override void InitOthers()
        {
            foreach (var item in _togglesDic)
            {
                item.Value.interactable = vm.Editable;
            }

            // The CanvasGroup is added once and reused on later calls. Its alpha is 0.6 when the
            // item is not editable.
            if (_canvasGroup == null)
            {
                _canvasGroup = _toggleGroup.AddComponent<CanvasGroup>();
            }
            _canvasGroup.alpha = vm.Editable ? 1 : 0.6f;
        }

        protected override void BindEvent()
        {

        }
        protected void OnDestroy()
        {
            
        }
    }
}
