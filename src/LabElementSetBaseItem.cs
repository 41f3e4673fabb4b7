/*
 * Base class for a labelled setting row bound to a LabElementSetViewModel. InitItem fills the
 * label from the view model's translated name and unit, then lets the subclass set its value and
 * extras. It then binds events and returns the label's preferred width. Value changes reach
 * listeners through ValueChange when SetValue is called.
 */
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Player;
using RalvoRo.UI2;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
    public abstract class LabElementSetBaseItem : MonoBehaviour
    {
        [SerializeField]
        protected Text _TxtName;

        public string Name
        {
            get
            {
                return _TxtName.text;
            }
            // Normalises the label so it holds a full-width colon: "U:V" becomes "U：V", "Voltage"
            // becomes "Voltage：", and text that already has a full-width colon is kept as is.
            set
            {
                if (value.Contains(":"))
                {
                    _TxtName.text = value.Replace(':', '：');
                    return;
                }
                else if (!value.Contains("："))
                {
                    _TxtName.text = value + "：";
                    return;
                }
                _TxtName.text = value;              
            }
        }

        public  UnityEngine.RectTransform NameTxtRect
        {
            get
            {
                if (_TxtName == null)
                {
                    return null;
                }
                return _TxtName.rectTransform;
            }
        }

        public UnityAction<string[]> ValueChange;

        /// <summary>
        /// Translated unit text, left for subclasses to use.
        /// </summary>
        protected string _PostName;

        protected LabElementSetViewModel vm;

        /// <summary>
        /// A null view model skips all initialisation, but BindEvent still runs. The return value
        /// is the name label's preferred width after its text is set.
        /// </summary>
        public float InitItem(LabElementSetViewModel viewModel)
        {
            if(viewModel != null)
            {
                vm = viewModel;
                InitName();
                InitValue();
                InitOthers();
            }

            BindEvent();
            return _TxtName.preferredWidth;
        }

        protected virtual void InitName()
        {
            Name = CommonUIUtil.Translate(vm.ParaName);
            _PostName = CommonUIUtil.Translate(vm.ParaUnit);
        }

        protected abstract void InitValue();

        protected virtual void InitOthers()
        {
        }

        protected virtual void BindEvent()
        {
        }

        /// <summary>
        /// Width and height are truncated to whole units before being returned as float.
        /// </summary>
        public virtual float GetWidth()
        {
            return (int)(transform as RectTransform).rect.width;
        }

        public virtual float GetHeight()
        {
            return (int)(transform as RectTransform).rect.height;
        }

        /// <summary>
        /// Does nothing when no listener is subscribed.
        /// </summary>
        public void SetValue(string[] value)
        {
            if (ValueChange != null)
            {
                ValueChange(value);
            }
        }
    }
}
