/*
 * Builds a row of checkboxes from vm.TypeValue and reports the checked set back through SetValue.
 * InitValue clones a hidden template toggle for each shown value, records the starting selection
 * and widens the container to fit the labels. OnValueChanged rebuilds the selection from every
 * toggle on each click, and InitOthers sets interactivity from vm.Editable.
 */
using System.Collections.Generic;
using System.Linq;
using RalvoRo.CommonUI;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
    class LabElementSetCheckboxItem : LabElementSetBaseItem
    {
        /// <summary>
        /// Keyed by the raw type value, so a duplicate entry in vm.TypeValue would make Add throw.
        /// </summary>
        private Dictionary<string, Toggle> _togglesDic = new Dictionary<string, Toggle>();
        [SerializeField] private GameObject _checkBox;

        [SerializeField] private GameObject _toggleItem;

        [SerializeField]
        private Text _postName;

        /// <summary>
        /// Scratch list shared by InitValue and OnValueChanged. It is cleared at the start of each
        /// change.
        /// </summary>
        private List<string> _selectList = new List<string>();
        /// <summary>
        /// Running sum of the toggle widths, used at the end of InitValue to size _checkBox.
        /// </summary>
        private float _width = 0.0f;
        
        protected override void InitValue()
        {
            //显示值
            string[] showValues = vm.CheckDisplayValue;

            for (int i = 0, len = vm.TypeValue.Length; i < len; i++)
            {
                // In editor mode every type value gets a toggle. Otherwise only values already in
                // CheckDisplayValue appear.
                if (vm.IsEditor || showValues.Contains(vm.TypeValue[i]))
                {
                    GameObject go = Object.Instantiate(_toggleItem);
                    go.transform.SetParent(_toggleItem.transform.parent);
                    go.transform.localScale = Vector3.one;
                    go.SetActive(true);
                    Toggle toggle = go.GetComponent<Toggle>();
                    if (showValues.Contains(vm.TypeValue[i]))
                    {
                        toggle.isOn = true;
                        _selectList.Add(vm.TypeValue[i]);
                        // Outside the editor a pre-checked toggle is locked on.
                        if (vm.IsEditor == false)
                        {
                            toggle.interactable = false;
                        }
                        else
                        {
                            toggle.interactable = true;
                        }
                    }
                    else
                    {
                        toggle.isOn = false;
                    }

                    toggle.onValueChanged.AddListener(OnValueChanged);
                    _togglesDic.Add(vm.TypeValue[i], toggle);
                    Text label = go.transform.Find("Label").GetComponent<Text>();
                    label.text = vm.TypeValue[i].Translate();
                    // Each toggle is its label width plus 30 (10 + 20), so a 50-wide label gives
                    // 80, and _width grows by the same amount.
                    go.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                        label.preferredWidth + 10 + 20);
                    _width += label.preferredWidth + 10 + 20;
                }
            }
            _checkBox.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _width);
        }

        /// <summary>
        /// The status argument is ignored. The selection is rebuilt from all toggles in the
        /// dictionary's enumeration order.
        /// </summary>
        private void OnValueChanged(bool status)
        {
            _selectList.Clear();
            foreach (var pair in _togglesDic)
            {
                if (pair.Value.isOn)
                {
                    _selectList.Add(pair.Key);
                }
            }

            // Stored before the prefix is inserted, so CheckDisplayValue holds only the values.
            // With A and C checked it is {A, C}, while SetValue receives {"", ParaKey, A, C}.
            vm.CheckDisplayValue = _selectList.ToArray();

            _selectList.Insert(0, vm.ParaKey);
            _selectList.Insert(0, string.Empty);
            SetValue(_selectList.ToArray());
        }

        protected override void InitOthers()
        {
            foreach (var pair in _togglesDic)
            {
                // Replaces the per-toggle interactable flags that InitValue set, so whichever of
                // the two runs last wins.
                pair.Value.interactable = vm.Editable;
            }
        }

        /// <summary>
        /// Listeners are attached per toggle in InitValue, so nothing is bound here.
        /// </summary>
        protected override void BindEvent()
        {
        }
        
        protected void OnDestroy()
        {
        }
    }
}
