/*
 * Shows a parameter name and its text in two labels and reports their combined width for layout.
 * In Arabic mode, SetName reverses the colon-separated segments of the text before it is
 * displayed. The helper button starts hidden.
 */
using RalvoRo.CommonUI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
    public class LabElementSetNameItem : MonoBehaviour
    {
     
        [SerializeField]
        private Text _paraName;
        [SerializeField]
        private Text _para;
        [SerializeField]
        private Button _helperBtn;   
       [SerializeField]
        private Color _color;
        private float _width;
        private int _labObjType;
        public float Width
        {
            get
            {
                return _width;
            }
        }
        public int LabObjType
        {
            get
            {
                return _labObjType;
            }
            set
            {
                _labObjType = value;
            }
        }

        public void Awake()
        {
            _helperBtn.gameObject.SetActive(false);
            _helperBtn.onClick.AddListener(OnParaBtnClick);
        }

        public void OnParaBtnClick()
        {
        }
        public float InitWidth()
        {
            // The width is the name label's rect width plus the text's preferred width, for
            // example 120 + 45 = 165. Because the preferred width depends on the current text,
            // this should run after SetName.
            _width = _paraName.GetComponent<RectTransform>().sizeDelta.x + _para.preferredWidth ;
            return _width;
        }
        public void SetName(string name, string para)
        {
            _paraName.text = name;
            if (VLabUIAssit.Instance.IsArabic)
            {
                para = contentRTL(para);
            }
            _para.text = para;
        }

        /// <summary>
        /// Segments are appended from last to second, each followed by a colon, and then the first
        /// segment is added. For example, "a:b:c" becomes "c:b:a". Text without a colon is returned
        /// unchanged.
        /// </summary>
        private string contentRTL(string originContent)
        {

            string result = "";
            if (originContent.Contains(":"))
            {
                string[] parts = originContent.Split(':');
                for (int i = parts.Length - 1; i > 0; i--)
                {
                    result += parts[i] + ":";
                }
                result += parts[0];
                return result;
            }
            return originContent;

        }

        public void SetColor()
        {
            // Only the parameter text takes the serialized color; the name label is left as is.
            _para.color = _color;
        }
    }
}
