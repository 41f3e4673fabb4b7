/*
 * Wraps one UI state change as a ChangeType tag plus one matching data object (GameObject,
 * RectTransform, Image, Text or Button data), each kind in its own serializable field. The
 * constructor copies the supplied ChangeData into the field chosen by the tag. IsSameTarget
 * compares two records by tag and target reference, and Apply forwards to the selected data
 * object's Apply. The tag decides everything: a field that does not match it is ignored by both
 * IsSameTarget and Apply.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using RalvoRo.CommonUI;
using DG.Tweening;
using UI = UnityEngine.UI;

namespace  RalvoRo.VLabPlayerViewPad.Common.StateChange
{
    /// <summary>
    /// Only the field named by m_stateType is meaningful; the constructor leaves the other four
    /// data fields unset.
    /// </summary>
    [Serializable]
    public class ChangeState
    {
        /// <summary>
        /// 状态变化类型
        /// </summary>
        public ChangeType m_stateType;
        /// <summary>
        /// 物体显示隐藏数据
        /// </summary>
        public DataGameObject m_GameObjData;
        /// <summary>
        /// UI尺寸，位置变化数据
        /// </summary>
        public DataRectTransform m_RectTranData;
        /// <summary>
        /// UI颜色变化数据
        /// </summary>
        public DataImage m_ImageData;
        /// <summary>
        /// 文本变化数据
        /// </summary>
        public DataText m_TextData;
        /// <summary>
        /// Button内容数据
        /// </summary>
        public DataButton m_ButtonData;

        /// <summary>
        /// 创建状态
        /// </summary>
        /// <param name="data"></param>
        public ChangeState(ChangeType stateType, ChangeData data)
        {
            m_stateType = stateType;
            // The data is cast with as, so an argument whose runtime type does not match stateType
            // reaches the copy constructor as null; callers pass the data subclass that matches
            // the tag.
            switch (m_stateType)
            {
                case ChangeType.GameObject:
                    m_GameObjData = new DataGameObject(data as DataGameObject);
                    break;
                case ChangeType.RectTransform:
                    m_RectTranData = new DataRectTransform(data as DataRectTransform);
                    break;
                case ChangeType.Image:
                    m_ImageData = new DataImage(data as DataImage);
                    break;
                case ChangeType.Text:
                    m_TextData = new DataText(data as DataText);
                    break;
                case ChangeType.Button:
                    m_ButtonData = new DataButton(data as DataButton);
                    break;
            }
        }


        /// <summary>
        /// 判断操作对象是否相同
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool IsSameTarget(ChangeState other)
        {
            // Records of different change types never count as the same target, even if they point
            // at one object.
            if(m_stateType != other.m_stateType)
            {
                return false;
            }
            switch (m_stateType)
            {
                case ChangeType.GameObject:
                    // Both records need data and a non-null target, and the targets must be the
                    // same reference; two records whose targets are both null are not the same
                    // target.
                    return m_GameObjData != null && other.m_GameObjData != null &&
                           m_GameObjData.gameObj != null && m_GameObjData.gameObj == other.m_GameObjData.gameObj;
                case ChangeType.RectTransform:
                    return m_RectTranData != null && other.m_RectTranData != null &&
                           m_RectTranData.rectTran != null && m_RectTranData.rectTran == other.m_RectTranData.rectTran;
                case ChangeType.Image:
                    return m_ImageData != null && other.m_ImageData != null &&
                           m_ImageData.image != null && m_ImageData.image == other.m_ImageData.image;
                case ChangeType.Text:
                    return m_TextData != null && other.m_TextData != null &&
                           m_TextData.text != null && m_TextData.text == other.m_TextData.text;
                case ChangeType.Button:
                    return m_ButtonData != null && other.m_ButtonData != null &&
                           m_ButtonData.button != null && m_ButtonData.button == other.m_ButtonData.button;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 直接改变生效
        /// </summary>
        public void Apply()
        {
            // An unknown tag, or a null field for the current tag, makes Apply do nothing.
            switch (m_stateType)
            {
                case ChangeType.GameObject:
                    m_GameObjData?.Apply();
                    break;
                case ChangeType.RectTransform:
                    m_RectTranData?.Apply();
                    break;
                case ChangeType.Image:
                    m_ImageData?.Apply();
                    break;
                case ChangeType.Text:
                    m_TextData?.Apply();
                    break;
                case ChangeType.Button:
                    m_ButtonData?.Apply();
                    break;
            }
        }
    }
}
