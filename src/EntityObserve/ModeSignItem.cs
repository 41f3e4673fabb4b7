/*
 * A toggle-style tab that shows either its selected or its unselected child node, carries a mode
 * type, and reports that type when clicked. Awake caches both nodes and their Text labels, which
 * SetLanguage and Select then use.
 */
using System;
using RalvoRo.CommonUI;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    class ModeSignItem: MonoBehaviour
    {
        private GameObject _unSelectNode;
        private GameObject _selectNode;
        private Text _selectText;
        private Text _unSelectText;

        public EModeSignType modeSignType { get; set; }
        private void Awake()
        {
            Initalization();
        }

        void Initalization()
        {
            _unSelectNode = transform.Find("unselectnode").gameObject;
            _unSelectText = _unSelectNode.transform.Find("Text").GetComponent<Text>();

            _selectNode = transform.Find("selectnode").gameObject;
            _selectText = _selectNode.transform.Find("Text").GetComponent<Text>();

        }

        /// <summary>
        /// Assigning onClick replaces any earlier handler. The type is read at click time, so the
        /// value reported is whatever modeSignType holds when the click happens.
        /// </summary>
        public void AddListener(Action<EModeSignType> callBack)
        {
            UIEventExtend.Get(gameObject).onClick = (GameObject go) =>
            {
                if (callBack != null)
                {
                    callBack(modeSignType);
                }
            };
        }
        public void SetLanguage(string content)
        {
            _selectText.text = content;
            _unSelectText.text = content;
        }

        /// <summary>
        /// Exactly one of the two nodes is active after this call.
        /// </summary>
        public void Select(bool isSelected)
        {
            _unSelectNode.SetActive(!isSelected);
            _selectNode.SetActive(isSelected);
        }
    }

}
