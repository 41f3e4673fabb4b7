/*
 * Wraps a ValuePara for one edit row and turns its text value into int, float, radio and check
 * forms. A composite parameter's sub-parameters are wrapped recursively as further instances.
 * Properties read through to the parameter, while the display value fields start from its
 * DisplayValue and are then changed by the row. The Composite members reach the sub-parameter at
 * an index. Nothing here writes a display value back to the parameter.
 */
using System;
using System.Globalization;
using RalvoRo.PlayerCore.Player;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// One value parameter of the edit window, as its row (LabElementSet*Item) shows it. The display values
    /// are the shown value: read from the parameter, then kept as the row changes them.
    /// </summary>
    public class LabElementSetViewModel
    {
        private ValuePara para;
        /// <summary>
        /// One wrapper per entry of para.SubParas, in the same order.
        /// </summary>
        private LabElementSetViewModel[] subs;

        /// <summary>The player runs in editor mode.</summary>
        public readonly bool IsEditor;

        public int IntDisplayValue;
        public float FloatDisplayValue;
        public string RadioDisplayValue;
        public string[] CheckDisplayValue;

        public LabElementSetViewModel(ValuePara para, bool isEditor)
        {
            this.para = para;
            IsEditor = isEditor;
            // A null display value becomes empty, so the parsing and Split below still work.
            RadioDisplayValue = para.DisplayValue ?? string.Empty;
            // Both parses use the invariant culture, and a failed parse leaves 0. Example: "2.5"
            // gives int 0 and float 2.5, while "3" gives 3 for both.
            int.TryParse(RadioDisplayValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out IntDisplayValue);
            float.TryParse(RadioDisplayValue, NumberStyles.Float, CultureInfo.InvariantCulture, out FloatDisplayValue);
            // Example: "a,b" gives ["a","b"]; an empty value gives a single empty entry.
            CheckDisplayValue = RadioDisplayValue.Split(',');
            // SubParas must not be null; an empty array gives no subs and so a composite length of
            // 0.
            subs = Array.ConvertAll(para.SubParas, p => new LabElementSetViewModel(p, isEditor));
        }

        public BoxType BoxType => para.BoxType;
        public string ParaKey => para.ParaKey;
        public string ParaName => para.ParaName;
        public string ParaUnit => para.ParaUnit;
        /// <summary>The parameter may be changed.</summary>
        public bool Editable => para.Editable;
        /// <summary>The value as the player holds it (an input parameter's text).</summary>
        public string DisplayValue => para.DisplayValue;

        /// <summary>
        /// The casts truncate toward zero: 2.9 becomes 2 and -1.5 becomes -1.
        /// </summary>
        public int IntMinValue => (int)para.MinValue;
        public int IntMaxValue => (int)para.MaxValue;
        public int IntStepValue => (int)para.StepValue;
        public float FloatMinValue => para.MinValue;
        public float FloatMaxValue => para.MaxValue;
        public float FloatStepValue => para.StepValue;
        public string FloatFormatValue => para.Format;

        /// <summary>The options of a radio, drop-down or check parameter.</summary>
        public string[] TypeValue => para.Options;
        public bool IsRadioValuePara => para is RadioValuePara;

        // a composite parameter: its parts, each as its own element
        public int CompositeDisplayValueLength => subs.Length;
        /// <summary>
        /// Every Composite member needs i between 0 and CompositeDisplayValueLength minus 1.
        /// </summary>
        public string CompositeParaKey(int i) => subs[i].ParaKey;
        public bool CompositeEditable(int i) => subs[i].Editable;
        public bool CompositeIsIntNumBox(int i) => subs[i].BoxType == BoxType.IntNumBox;
        public bool CompositeIsFloatNumBox(int i) => subs[i].BoxType == BoxType.FloatNumBox;
        public bool CompositeIsDoubleNumBox(int i) => subs[i].BoxType == BoxType.DoubleNumBox;
        public bool CompositeIsDropDownBox(int i) => subs[i].BoxType == BoxType.DropDownBox;
        public bool CompositeIsRadioValuePara(int i) => subs[i].IsRadioValuePara;
        public int CompositeIntDisplayValue(int i) => subs[i].IntDisplayValue;
        public int CompositeIntMinValue(int i) => subs[i].IntMinValue;
        public int CompositeIntMaxValue(int i) => subs[i].IntMaxValue;
        public int CompositeIntStepValue(int i) => subs[i].IntStepValue;
        public float CompositeFloatDisplayValue(int i) => subs[i].FloatDisplayValue;
        public float CompositeFloatMinValue(int i) => subs[i].FloatMinValue;
        public float CompositeFloatMaxValue(int i) => subs[i].FloatMaxValue;
        public float CompositeFloatStepValue(int i) => subs[i].FloatStepValue;
        public string CompositeFloatFormatValue(int i) => subs[i].FloatFormatValue;
        public string[] CompositeRadioTypeValue(int i) => subs[i].TypeValue;
        public string CompositeRadioDisplayValue(int i) => subs[i].RadioDisplayValue;

        /// <summary>
        /// Changes only the sub's display value; the sub-parameter itself is untouched.
        /// </summary>
        public void SetCompositeIntDisplayValue(int i, int value)
        {
            subs[i].IntDisplayValue = value;
        }

        public void SetCompositeFloatDisplayValue(int i, float value)
        {
            subs[i].FloatDisplayValue = value;
        }

        public void SetCompositeRadioDisplayValue(int i, string value)
        {
            subs[i].RadioDisplayValue = value;
        }
    }
}
