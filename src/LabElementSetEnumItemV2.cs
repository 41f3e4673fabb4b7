/*
 * Shows a single-choice parameter as a grid of toggles built from vm.TypeValue, with the current
 * choice taken from vm.RadioDisplayValue. InitTogs picks numeric or string toggles by the first
 * value and fills a pooled list. It then sizes each toggle to its label and the row to the grid's
 * resulting height, forcing canvas updates around that step so measured sizes are current. A click
 * records the raw value in RadioDisplayValue and passes it on through SetValue, while InitOthers
 * dims and locks the whole grid when the parameter is not editable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RalvoRo.CommonUI;
using RalvoRo.UI2;
using RalvoRo.UIWidgets.EasyLayout;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
    class LabElementSetEnumItemV2 : LabElementSetBaseItem
    {
        [SerializeField] private Dropdown _DropDownValue;
        [SerializeField]
        private Text _postName;

        [SerializeField]
        private GameObject numTogPrefab;

        [SerializeField]
        private GameObject strTogPrefab;

        [SerializeField]
        private Transform togGrid;//Toggle Group

        [SerializeField]
        private ToggleGroup toggleGroup;

        [SerializeField]
        private EasyLayout gridLayoutGroup;

        private int currenttogid;

        Vector2 numCellSize = new Vector2(60, 30);
        Vector2 strCellSize = new Vector2(120, 30);
        int numCellCount = 4;
        int strCellCount = 3;

        List<TogEvent> numtogs = new List<TogEvent>();
        List<TogEvent> strtogs = new List<TogEvent>();

        /// <summary>
        /// Added to the toggle group object on first use and cached, so repeated InitOthers calls
        /// reuse one component.
        /// </summary>
        private CanvasGroup _canvasGroup;

        private float _width = 0;

        /// <summary>
        /// Unselected labels are white and the selected one is dark grey.
        /// </summary>
        private Color norcolor = Color.white;

        private Color clickcolor = new Color(0.2f, 0.2f, 0.2f, 1);
        protected override void InitValue()
        {
            InitTogs();
        }

        protected override void InitOthers()
        {
            #region canvasgroup
            if (_canvasGroup == null)
            {
                _canvasGroup = toggleGroup.gameObject.AddComponent<CanvasGroup>();
            }
            _canvasGroup.interactable = vm.Editable;
            // A non-editable grid is dimmed to 60% opacity as well as blocked from input.
            _canvasGroup.alpha = vm.Editable ? 1f : 0.6f;
            #endregion
        }

        private void InitTogs()
        {
            // Non-radio parameters and empty value lists leave the grid unbuilt.
            if (vm.IsRadioValuePara == false)
            { return; }
            string[] values = vm.TypeValue;
            int count = values.Length;
            if (values.Length == 0) return;
            int result = 0;
            // Decided from the first value only: plain digits select numeric toggles, and anything
            // else (for example "-1" or "1.5") selects string toggles.
            isNum = isNumberic(values[0], out result);
            toggleGroup.GetComponent<EasyLayout>();

            if (isNum)
                numTogFunc(count, values);
            else
                strTogFunc(count, values);

            // 刷新更新计算宽高
            Canvas.ForceUpdateCanvases();

            // 设置Tog宽度
            if (numtogs != null)
            {
                // The canvas update just before this makes each label's preferredWidth reflect the
                // text just assigned. Hidden pooled items are resized too.
                foreach (var tog in numtogs)
                {
                    SetTogWight(tog);
                }
            }
            if (strtogs != null)
            {
                foreach (var tog in strtogs)
                {
                    SetTogWight(tog);
                }
            }

            // Lays out the grid with the new widths. The following canvas update makes the grid's
            // sizeDelta current for SetHeight.
            gridLayoutGroup.UpdateLayout();
            // 更新完成刷新记录高宽
            Canvas.ForceUpdateCanvases();

            SetHeight(count);
        }

        /// <summary>
        /// Hides every string toggle and any numeric toggle past count. It reuses pooled items and
        /// creates new ones only when short, subscribing each to OnTogClick once at creation.
        /// </summary>
        public void numTogFunc(int count, string[] values)
        {
            for (int i = 0; i < strtogs.Count; i++)
            {
                strtogs[i].gameObject.SetActive(false);
            }
            if (numtogs.Count > count)
            {
                for (int i = count; i < numtogs.Count; i++)
                {
                    numtogs[i].gameObject.SetActive(false);
                }
            }
            int initIndex = 0;
            for (int i = 0; i < count; i++)
            {
                string val = values[i];
                // The last matching value wins. With no match, the first toggle is selected.
                if (vm.RadioDisplayValue.Equals(values[i]))
                {
                    initIndex = i;
                }

                TogEvent togevent = null;
                if (i >= numtogs.Count)
                {
                    GameObject go = GameObject.Instantiate(numTogPrefab);
                    go.SetActive(true);
                    go.transform.SetParent(togGrid.transform, false);

                    togevent = go.GetComponent<TogEvent>();
                    numtogs.Add(togevent);
                    togevent.onPointEvent += OnTogClick;
                }
                else
                {
                    togevent = numtogs[i];
                    togevent.gameObject.SetActive(true);
                }
                togevent.tog.group = toggleGroup;
                togevent.tog.isOn = false;
                // des keeps the bare value, and the label appends _PostName without translation on
                // this numeric path.
                togevent.text.text = val + _PostName;
                togevent.des = val;
                togevent.text.color = norcolor;
                togevent.callback = new object[] { i };
            }
            numtogs[initIndex].tog.isOn = true;
            numtogs[initIndex].text.color = clickcolor;
        }

        /// <summary>
        /// Clamps the label width to [togMinWith-36, togMaxWith-36] = [64, 186], then adds 36
        /// padding, so toggles span 100 to 222. A 30-wide label yields 100, a 120-wide label 156
        /// and a 250-wide label 222.
        /// </summary>
        public void SetTogWight(TogEvent tog)
        {
            if (tog == null)
            {
                Debug.Log("tog null");
                return;
            }
            float width = tog.text.preferredWidth;
            if (width < (togMinWith - 36))
            {
                width = (togMinWith - 36);
            }
            else if (width > (togMaxWith - 36))
            {
                width = (togMaxWith - 36);
            }
            tog.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 36);
        }

        public void strTogFunc(int count, string[] values)
        {
            for (int i = 0; i < numtogs.Count; i++)
            {
                numtogs[i].gameObject.SetActive(false);
            }
            if (strtogs.Count > count)
            {
                for (int i = count; i < strtogs.Count; i++)
                {
                    strtogs[i].gameObject.SetActive(false);
                }
            }
            int initIndex = 0;
            for (int i = 0; i < count; i++)
            {
                string val = values[i];
                if (vm.RadioDisplayValue.Equals(values[i]))
                {
                    initIndex = i;
                }
                TogEvent togevent = null;
                if (i >= strtogs.Count)
                {
                    GameObject go = GameObject.Instantiate(strTogPrefab);
                    go.SetActive(true);
                    go.transform.SetParent(togGrid.transform, false);

                    togevent = go.GetComponent<TogEvent>();
                    strtogs.Add(togevent);
                    togevent.onPointEvent += OnTogClick;
                }
                else
                {
                    togevent = strtogs[i];
                    togevent.gameObject.SetActive(true);
                }
                togevent.tog.group = toggleGroup;
                togevent.tog.isOn = false;
                // The string label and the suffix are translated for display, while des keeps the
                // untranslated value that is sent back.
                togevent.text.text = val.Translate() + _PostName.Translate();
                togevent.des = val;
                togevent.text.color = norcolor;
                togevent.callback = new object[] { i };
            }
            strtogs[initIndex].tog.isOn = true;
            strtogs[initIndex].text.color = clickcolor;
        }

        /// <summary>
        /// objs[0] is the index stored in callback, and isNum picks the pool. Only switching a
        /// toggle on reports a value; switching off just restores the normal colour.
        /// </summary>
        public void OnTogClick(object[] objs, bool value)
        {
            int currentId = (int)objs[0];
            if (value)
            {
                if (isNum)
                    numtogs[currentId].text.color = clickcolor;
                else
                    strtogs[currentId].text.color = clickcolor;
                OnValueChange(currentId);
            }
            else 
            {
                if (isNum)
                    numtogs[currentId].text.color = norcolor;
                else
                    strtogs[currentId].text.color = norcolor;
            }
        }

        /// <summary>
        /// result stays -1 unless message is all digits. A digit string beyond the int range makes
        /// int.Parse throw OverflowException.
        /// </summary>
        protected bool isNumberic(string message, out int result)
        {
            Regex rex = new Regex(@"^\d+$");
            result = -1;
            if (rex.IsMatch(message))
            {
                result = int.Parse(message);
                return true;
            }
            return false;
        }

        bool isNum = true;
        /// <summary>
        /// For a non-radio parameter an empty string is sent. SetValue receives {"", ParaKey,
        /// value}, with no sub-key in between.
        /// </summary>
        private void OnValueChange(int index)
        {
            string selectedValue = "";
            if (vm.IsRadioValuePara)
            {
                if (isNum)
                {
                    selectedValue = numtogs[index].des;
                }
                else
                {
                    selectedValue = strtogs[index].des;
                }
                vm.RadioDisplayValue = selectedValue;
            }

            SetValue(new string[] { string.Empty, vm.ParaKey, selectedValue });
        }

        private Dictionary<string, System.Reflection.FieldInfo> _Display2EnumNames = new Dictionary<string, System.Reflection.FieldInfo>();

        public float Width
        {
            get
            {
                return _width;
            }
        }

        int togMinWith = 100;
        int togMaxWith = 222;
        /// <summary>
        /// Counts the children of the toggle group, including hidden pooled ones, capped at 4 or 3
        /// columns. For example, 6 numeric children with spacing 5 give 4*60 + 3*5 = 255. The wider
        /// of that and the "Text" child's width is kept and exposed through Width.
        /// </summary>
        public float InitWidth()
        {
            float w = 0;
            int count = toggleGroup.transform.childCount;
            // 最大支持数值
            if (isNum)
            {
                count = Mathf.Min(count, numCellCount);
                w = numCellSize.x * count + toggleGroup.GetComponent<EasyLayout>().Spacing.x * (count - 1);
            }
            else
            {
                count = Mathf.Min(count, strCellCount);
                w = strCellSize.x * count + toggleGroup.GetComponent<EasyLayout>().Spacing.x * (count - 1);
            }
            float width = transform.Find("Text").GetComponent<RectTransform>().sizeDelta.x;
            _width = width > w ? width : w;
            return _width;
        }

        public void SetHeight(int count)
        {
            // Height is the grid's measured height plus 60. The count argument does not enter the
            // result.
            float height = 60+gridLayoutGroup.GetComponent<RectTransform>().sizeDelta.y;
            RectTransform rect = transform.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
        }
    }
}
