/*
 * Drives a two-part composite parameter row: part 0 is a numeric spinner (integer or float/double)
 * and part 1 is a single-choice toggle grid. InitValue activates the matching spinner and builds
 * the toggles. BindEvent then hooks change events only onto a spinner left active, and every edit
 * is sent through SetValue as {"", ParaKey, sub-key, value} and mirrored into the composite
 * display values on vm. The isNum flag chosen while building toggles is shared by the click
 * handlers, SetHeight and InitWidth. Toggle objects are pooled in two lists, so a rebuild reuses
 * earlier instances, and layouts with any other part count only log an error.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RalvoRo.UI2;
using RalvoRo.UIWidgets;
using RalvoRo.UIWidgets.EasyLayout;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
    class LabElementSetCompositItemV2 : LabElementSetBaseItem
    {
        /// <summary>
        /// Hover targets for the integer spinner. Entering any of them highlights spinnerls[0].
        /// </summary>
        [SerializeField]
        private List<ChildPointEvent> intchildPointEvents = new List<ChildPointEvent>();

        /// <summary>
        /// Hover targets for the float spinner. They highlight spinnerls[1].
        /// </summary>
        [SerializeField]
        private List<ChildPointEvent> floatchildPointEvents = new List<ChildPointEvent>();

        /// <summary>
        /// Index 0 is the integer spinner's text and index 1 the float spinner's. The hover
        /// handlers index both directly.
        /// </summary>
        [SerializeField]
        private List<Text> spinnerls = new List<Text>();

        [SerializeField] private SpinnerFloat _SpnnrFloatValue;
        [SerializeField] private Spinner _SpnnrIntValue;

        [SerializeField]
        private GameObject numTogPrefab;

        [SerializeField]
        private GameObject strTogPrefab;

        [SerializeField]
        private Transform togGrid; //Toggle Group

        [SerializeField]
        private ToggleGroup toggleGroup;

        [SerializeField]
        private EasyLayout gridLayoutGroup;

        private int currenttogid;

        /// <summary>
        /// Label colour of the selected toggle. Unselected toggles use norcolor.
        /// </summary>
        private Color clickcolor = Color.yellow;

        private Color norcolor = new Color(0.2f, 0.2f, 0.2f, 1);


        Vector2 numCellSize = new Vector2(60, 30);
        Vector2 strCellSize = new Vector2(120, 30);
        /// <summary>
        /// Columns per grid row: four for numeric labels and three for string labels. SetHeight
        /// uses the same counts to work out rows.
        /// </summary>
        int numCellCount = 4;
        int strCellCount = 3;

        /// <summary>
        /// Pools of toggle items, one per label kind. Entries beyond the current value count stay
        /// hidden and are reused on the next build.
        /// </summary>
        List<TogEvent> numtogs = new List<TogEvent>();
        List<TogEvent> strtogs = new List<TogEvent>();
        private float _width;

        /// <summary>
        /// Subscribes the hover handlers at startup. They only recolour the spinner labels and
        /// never touch values.
        /// </summary>
        private void Start()
        {
            for (int i = 0; i < intchildPointEvents.Count; i++)
            {
                intchildPointEvents[i].onPointerEnter.AddListener(intOnPointerEnter);
                intchildPointEvents[i].onPointerExit.AddListener(intOnPointerExit);
            }

            for (int i = 0; i < floatchildPointEvents.Count; i++)
            {
                floatchildPointEvents[i].onPointerEnter.AddListener(floatOnPointerEnter);
                floatchildPointEvents[i].onPointerExit.AddListener(floatOnPointerExit);
            }
        }

        private void intOnPointerEnter(PointerEventData eventData)
        {
            spinnerls[0].color = Color.yellow;
        }

        private void intOnPointerExit(PointerEventData eventData)
        {
            spinnerls[0].color = Color.white;
        }

        private void floatOnPointerEnter(PointerEventData eventData)
        {
            spinnerls[1].color = Color.yellow;
        }

        private void floatOnPointerExit(PointerEventData eventData)
        {
            spinnerls[1].color = Color.white;
        }

		protected override void BindEvent()
        {
            BindIntEvent();
            BindFloatEvent();
        }

        protected override void InitOthers() {

            InitEnumOthers();
        }

        protected override void InitValue()
        {
            // Only the two-part layout (number first, choice second) is handled.
            if (vm.CompositeDisplayValueLength == 2)
            {
                //第一个输入框
                if (vm.CompositeIsIntNumBox(0))
                {
                    // Exactly one spinner is shown, so BindEvent, which checks activeInHierarchy,
                    // attaches to that one alone.
                    transform.Find("SpinnerGroup/SpinnerFloat").gameObject.SetActive(false);
                    transform.Find("SpinnerGroup/SpinnerInteger").gameObject.SetActive(true);
                    InitIntValue(0);
                }
                if (vm.CompositeIsFloatNumBox(0) || vm.CompositeIsDoubleNumBox(0))
                {
                    transform.Find("SpinnerGroup/SpinnerFloat").gameObject.SetActive(true);
                    transform.Find("SpinnerGroup/SpinnerInteger").gameObject.SetActive(false);
                    InitFloatValue(0);
                }
                if (vm.CompositeIsDropDownBox(1))
                {
                    InitTogs(1);
                }
            }
            else
            {
                Debug.LogError("Not Support");
            }
        }
        protected void InitIntValue(int index)
        {
            // The same editable flag switches off both the component and its interaction.
            var composeIsEditable = vm.CompositeEditable(index);
            _SpnnrIntValue.enabled = composeIsEditable;
            _SpnnrIntValue.interactable = composeIsEditable;
            _SpnnrIntValue.Step = vm.CompositeIntStepValue(index);
            _SpnnrIntValue.Value= vm.CompositeIntDisplayValue(index);
            // Bounds are applied only when max exceeds min. Equal or inverted limits from the
            // model leave the spinner's existing range.
            if (vm.CompositeIntMaxValue(index) > vm.CompositeIntMinValue(index))
            {
                _SpnnrIntValue.Max = vm.CompositeIntMaxValue(index);
                _SpnnrIntValue.Min = vm.CompositeIntMinValue(index);
            }
        }

        protected void InitFloatValue(int index)
        {
            var composeIsEditable = vm.CompositeEditable(index);
            _SpnnrFloatValue.enabled = composeIsEditable;
            _SpnnrFloatValue.interactable = composeIsEditable;
            _SpnnrFloatValue.Step = vm.CompositeFloatStepValue(index);
            _SpnnrFloatValue.Format = vm.CompositeFloatFormatValue(index);
            if (vm.CompositeFloatMaxValue(index) > vm.CompositeFloatMinValue(index))
            {
                _SpnnrFloatValue.Max = vm.CompositeFloatMaxValue(index);
                _SpnnrFloatValue.Min = vm.CompositeFloatMinValue(index);
            }

            // Assigned after Step, Format and the bounds.
            _SpnnrFloatValue.Value = vm.CompositeFloatDisplayValue(index);
        }

        protected void BindIntEvent()
        {
            // Relies on InitValue having activated the matching spinner. The inactive spinner gets
            // no listener, so only the visible one reports changes.
            if (_SpnnrIntValue != null && _SpnnrIntValue.gameObject.activeInHierarchy)
            {
                _SpnnrIntValue.onValueChangeInt.AddListener(OnIntValueChange);
            }
        }

        /// <summary>
        /// Sends the new integer, so 5 becomes {"", ParaKey, CompositeParaKey(0), "5"}. It is then
        /// stored in the model when part 0 is an integer box.
        /// </summary>
        private void OnIntValueChange(int value)
        {
            SetValue(
            new string[] {
                            string.Empty,
                            vm.ParaKey,
                            vm.CompositeParaKey(0),
                            value.ToString()
            });
            if (vm.CompositeDisplayValueLength == 2 && vm.CompositeIsIntNumBox(0))
            {
                vm.SetCompositeIntDisplayValue(0, value);
            }
        }

        protected void BindFloatEvent()
        {
            if (_SpnnrFloatValue !=null && _SpnnrFloatValue.gameObject.activeInHierarchy)
            {
                _SpnnrFloatValue.onValueChangeFloat.AddListener(OnFloatValueChange);
            }
        }

        private void OnFloatValueChange(float value)
        {
            // Formatted with the spinner's own Format string, so with "F2" the value 1.5 is sent
            // as "1.50".
            SetValue(new string[]{
                            string.Empty,
                            vm.ParaKey, vm.CompositeParaKey(0),
                            value.ToString(_SpnnrFloatValue.Format)});
            if (vm.CompositeDisplayValueLength == 2)
            {
                if (vm.CompositeIsFloatNumBox(0) || vm.CompositeIsDoubleNumBox(0))
                {
                    vm.SetCompositeFloatDisplayValue(0, value);
                }
            }
        }

        protected void InitEnumOthers()
        {
            // The choice grid is shown only when the parameter is editable.
            togGrid.gameObject.SetActive(vm.Editable);
        }

        private void InitTogs(int index)
        {
            // A non-radio or empty second part leaves the grid as it was.
            if (vm.CompositeIsRadioValuePara(index) == false) return;
            string[] values = vm.CompositeRadioTypeValue(index);
            int count = values.Length;

            if (values.Length == 0) return;
            int result = 0;
            // The kind is decided from the first value alone. The pattern accepts only plain
            // digits, so "-1" or "1.5" switch the whole list to string toggles.
            isNum = isNumberic(values[0], out result);

            if (isNum)
                numTogFunc(count, values, index);
            else
                strTogFunc(count, values, index);
            SetHeight(count);
        }

        public void SetHeight(int count)
        {
            // Rows are count divided by columns, rounded up. For example, 5 numeric values over 4
            // columns give 2 rows and a height of 2*35+32 = 102, while 3 string values give 1 row
            // and 67.
            int rowCount = 1;
            if (isNum)
            {
                rowCount = count / numCellCount;
                if (count % numCellCount != 0)
                {
                    rowCount++;
                }
            }
            else
            {
                rowCount = count / strCellCount;
                if (count % strCellCount != 0)
                {
                    rowCount++;
                }
            }
            float height = rowCount * 35 + 32;
            RectTransform rect = transform.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
        }

        public void numTogFunc(int count, string[] values, int index)
        {
            // Hides every string toggle and any numeric toggle past count, leaving only the first
            // count numeric items visible.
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
            // Sets the grid to four columns, matching numCellCount used by SetHeight.
            gridLayoutGroup.CompactConstraintCount = numCellCount;
            int initIndex = 0;
            for (int i = 0; i < count; i++)
            {
                string val = values[i];
                // The last value equal to the model's display value wins. With no match, the first
                // toggle stays the initial selection.
                if (vm.CompositeRadioDisplayValue(index).Equals(values[i]))
                {
                    initIndex = i;
                }

                TogEvent togevent = null;
                // New items are created only when the pool is short. OnTogClick is subscribed once
                // at creation, so reused items are not subscribed twice.
                if (i >= numtogs.Count)
                {
                    GameObject go = Instantiate(numTogPrefab);
                    go.SetActive(true);
                    // Passing false keeps the prefab's local layout values under the grid.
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
                // Every toggle is reset off and recoloured. des keeps the bare value while the
                // label appends _PostName, and callback carries the index that OnTogClick reads
                // back.
                togevent.tog.isOn = false;
                togevent.text.text = val + _PostName;
                togevent.des = val;
                togevent.text.color = norcolor;
                togevent.callback = new object[] { i };
            }
            // After the loop, only the initial item is switched on and highlighted.
            numtogs[initIndex].tog.isOn = true;
            numtogs[initIndex].text.color = clickcolor;
        }

        /// <summary>
        /// Handles non-numeric values like numTogFunc, with the same pooling and selection rules
        /// but three columns and the strtogs pool.
        /// </summary>
        public void strTogFunc(int count, string[] values, int index)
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
            gridLayoutGroup.CompactConstraintCount = strCellCount;
            int initIndex = 0;
            for (int i = 0; i < count; i++)
            {
                string val = values[i];
                if (vm.CompositeRadioDisplayValue(index).Equals(values[i]))
                {
                    initIndex = i;
                }

                TogEvent togevent = null;
                if (i >= strtogs.Count)
                {
                    GameObject go = Instantiate(strTogPrefab);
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
                togevent.text.text = val + _PostName;
                togevent.des = val;
                togevent.text.color = norcolor;
                togevent.callback = new object[] { i };
            }
            strtogs[initIndex].tog.isOn = true;
            strtogs[initIndex].text.color = clickcolor;
        }

        /// <summary>
        /// objs[0] is the index stored in callback, and the current isNum picks which pool it
        /// refers to. Only switching a toggle on reports a value; switching off just restores the
        /// normal colour.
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
                OnEnumValueChange(currentId);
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

        /// <summary>
        /// Defaults to numeric until InitTogs inspects the first value.
        /// </summary>
        bool isNum = true;
        private void OnEnumValueChange(int index)
        {
            // Sends the selected item's raw value as part 1, for example {"", ParaKey,
            // CompositeParaKey(1), "20"}, then stores it as the model's radio display value.
            string selectedValue = "";
            if (isNum)
            {
                selectedValue = numtogs[index].des;
            }
            else
            {
                selectedValue = strtogs[index].des;
            }
            SetValue(new string[] { string.Empty, vm.ParaKey, vm.CompositeParaKey(1), selectedValue });
            if (vm.CompositeDisplayValueLength == 2 && vm.CompositeIsDropDownBox(1))
            {
                vm.SetCompositeRadioDisplayValue(1, selectedValue);
            }
        }
        public float Width {
            get {
                return _width;
            }
        }

        /// <summary>
        /// Fixed width: 200 for numeric toggles and 300 for string ones. It reads isNum, so calling
        /// it before InitTogs gives 200. Width returns the last value set here, or 0 before the
        /// first call.
        /// </summary>
        public float InitWidth()
        {
            _width = 200;
            if (!isNum) 
            {
                _width = 300;
            }
            return _width;
        }
    }
}
