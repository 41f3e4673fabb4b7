/*
 * Defines serializable snapshots of UI settings for a GameObject, RectTransform, Image, Text and
 * Button, and a MonoBehaviour that groups these snapshots under string keys. Each data class holds
 * a target reference plus the values to write, and its Apply override pushes those values onto the
 * target, skipping the target when it is null. UIState_Change keeps one ChangeContainer per key,
 * and AddState fills or replaces its entries. ChangeState(key) looks the key up and calls Apply on
 * every entry in list order, so later entries win when two of them write the same property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RalvoRo.CommonUI;

namespace RalvoRo.VLabPlayerViewPad.Common.StateChange
{
    /// <summary>
    /// UI状态的改变类型
    /// </summary>
    public enum ChangeType
    {
        GameObject,
        RectTransform,
        Image,
        Text,
        Button
    }

    /// <summary>
    /// GameObject的改变数据
    /// </summary>
    [System.Serializable]
    public class DataGameObject : ChangeData
    {
        /// <summary>
        /// 游戏物体
        /// </summary>
        public GameObject gameObj;

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool active = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataGameObject()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="other">原始数据</param>
        public DataGameObject(DataGameObject other)
        {
            // The copy only shares references: the new instance points at the same GameObject, so
            // applying either copy acts on one object.
            gameObj = other.gameObj;
            active = other.active;
        }

        /// <summary>
        /// 应用状态变更
        /// </summary>
        public override void Apply()
        {
            // A missing target turns Apply into a no-op instead of throwing, so a stored state
            // whose object was destroyed or never assigned is skipped.
            if (gameObj != null)
            {
                gameObj.SetActive(active);
            }
        }
    }

    /// <summary>
    /// RectTransform的改变数据
    /// </summary>
    [System.Serializable]
    public class DataRectTransform : DataGameObject
    {
        /// <summary>
        /// 目标RectTransform
        /// </summary>
        public RectTransform rectTran;

        /// <summary>
        /// 锚点最小值
        /// </summary>
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// 锚点最大值
        /// </summary>
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// 节点位置
        /// </summary>
        public Vector2 anchoredPosition = new Vector2(0, 0);

        /// <summary>
        /// 偏移最小值
        /// </summary>
        public Vector2 offsetMin = new Vector2(0, 0);

        /// <summary>
        /// 偏移最大值
        /// </summary>
        public Vector2 offsetMax = new Vector2(0, 0);

        /// <summary>
        /// 大小的偏移量
        /// </summary>
        public Vector2 sizeDelta = new Vector2(0, 0);

        /// <summary>
        /// 锚点
        /// </summary>
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// 旋转参数
        /// </summary>
        public Vector3 rotation = Vector3.zero;

        /// <summary>
        /// 缩放参数
        /// </summary>
        public Vector3 scale = Vector3.one;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataRectTransform()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="other">原始数据</param>
        public DataRectTransform(DataRectTransform other) : base(other)
        {
            // Vector2, Vector3 and Color are structs and are copied by value below, so later edits
            // to the copy's numbers do not touch the original; rectTran, like gameObj in the base
            // copy, stays a shared reference.
            rectTran = other.rectTran;

            anchorMin = other.anchorMin;
            anchorMax = other.anchorMax;
            anchoredPosition = other.anchoredPosition;
            offsetMin = other.offsetMin;
            offsetMax = other.offsetMax;
            sizeDelta = other.sizeDelta;
            pivot = other.pivot;
            rotation = other.rotation;
            scale = other.scale;

        }

        /// <summary>
        /// 应用状态变更
        /// </summary>
        public override void Apply()
        {
            // The base call sets activation through gameObj first; it is independent of rectTran,
            // so either one may be null without blocking the other.
            base.Apply();
            if (rectTran != null)
            {
                // In Unity, offsetMin and offsetMax are derived from anchors, anchoredPosition,
                // sizeDelta and pivot, so each assignment here can rewrite part of an earlier one.
                // The final layout depends on this order: for example, the sizeDelta line comes
                // after the offsets, so its size overrides the size implied by offsetMin and
                // offsetMax.
                rectTran.anchorMin = anchorMin;
                rectTran.anchorMax = anchorMax;
                rectTran.anchoredPosition = anchoredPosition;
                rectTran.offsetMin = offsetMin;
                rectTran.offsetMax = offsetMax;
                rectTran.sizeDelta = sizeDelta;
                rectTran.pivot = pivot;

                // The rotation field holds Euler angles in degrees, so (0, 0, 90) becomes a
                // 90-degree turn about the local z axis; it is converted to a Quaternion because
                // localRotation takes one.
                rectTran.localRotation = Quaternion.Euler(rotation);
                rectTran.localScale = scale;
            }
        }
    }

    /// <summary>
    /// Image的改变数据
    /// </summary>
    [System.Serializable]
    public class DataImage : ChangeData
    {
        /// <summary>
        /// 目标Image
        /// </summary>
        public Image image;

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool enable = true;

        /// <summary>
        /// 新的图片
        /// </summary>
        public Sprite sprite;

        /// <summary>
        /// 颜色
        /// </summary>
        public Color color = Color.white;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataImage()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="other">原始数据</param>
        public DataImage(DataImage other)
        {
            // A shallow copy like the others: image and sprite are shared references, and color is
            // copied by value.
            image = other.image;
            enable = other.enable;
            sprite = other.sprite;
            color = other.color;
        }

        /// <summary>
        /// 应用状态变更
        /// </summary>
        public override void Apply()
        {
            if (image != null)
            {
                // The sprite is always written, so a state with a null sprite clears the Image's
                // current sprite rather than leaving it unchanged.
                image.sprite = sprite;
                image.color = color;
                // The enabled flag is set after sprite and color, so a component that is switched
                // back on already shows the new look.
                image.enabled = enable;
            }
        }
    }

    /// <summary>
    /// Text的改变数据
    /// </summary>
    [System.Serializable]
    public class DataText : ChangeData
    {
        /// <summary>
        /// 目标Text
        /// </summary>
        public Text text;

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool enable = true;

        /// <summary>
        /// 是否改变内容
        /// </summary>
        public bool changeContent = true;

        /// <summary>
        /// 文本
        /// </summary>
        public string content = "";

        /// <summary>
        /// 颜色
        /// </summary>
        public Color color = Color.white;

        /// <summary>
        /// 字格式
        /// </summary>
        public FontStyle fontStyle;

        /// <summary>
        /// 字号
        /// </summary>
        public int fontSize = 14;

        /// <summary>
        /// 行间距
        /// </summary>
        public float lineSpacing = 1f;

        /// <summary>
        /// 是否支持富文本
        /// </summary>
        public bool richText = true;

        /// <summary>
        /// 文本锚点
        /// </summary>
        public TextAnchor alignment;

        /// <summary>
        /// 将图元中的字母包围在几何形状中
        /// </summary>
        public bool alignByGeometry;

        /// <summary>
        /// 水平溢出行为
        /// </summary>
        public HorizontalWrapMode horizontalOverflow;

        /// <summary>
        /// 垂直溢出行为
        /// </summary>
        public VerticalWrapMode verticalOverflow;

        /// <summary>
        /// 最佳适配
        /// </summary>
        public bool bestFit;

        /// <summary>
        /// 描边
        /// </summary>
        public Outline outline;

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool outlineEnable = true;

        /// <summary>
        /// 颜色
        /// </summary>
        public Color outlineColor = Color.white;

        /// <summary>
        /// 尺寸
        /// </summary>
        public Vector2 outlineSize = Vector2.one;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataText()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="other">原始数据</param>
        public DataText(DataText other)
        {
            // Every field is copied one by one; a field added to DataText must also be added here,
            // or copies will fall back to its default value.
            text = other.text;
            enable = other.enable;

            changeContent = other.changeContent;
            content = other.content;
            color = other.color;
            fontStyle = other.fontStyle;
            fontSize = other.fontSize;
            lineSpacing = other.lineSpacing;
            richText = other.richText;

            alignment = other.alignment;
            alignByGeometry = other.alignByGeometry;
            horizontalOverflow = other.horizontalOverflow;
            verticalOverflow = other.verticalOverflow;
            bestFit = other.bestFit;

            outline = other.outline;
            outlineEnable = other.outlineEnable;
            outlineColor = other.outlineColor;
            outlineSize = other.outlineSize;
        }

        /// <summary>
        /// 应用状态变更
        /// </summary>
        public override void Apply()
        {
            if (text != null)
            {
                // With changeContent false, the current text is kept and only the style fields
                // below are applied.
                if (changeContent)
                {
                    // content is not shown directly: it is passed to CommonUIUtil.GetStringByID,
                    // and the text displays whatever that call returns.
                    text.text = CommonUIUtil.GetStringByID(content);
                }

                text.color = color;
                text.fontStyle = fontStyle;
                text.fontSize = fontSize;
                text.lineSpacing = lineSpacing;
                text.supportRichText = richText;

                text.alignment = alignment;
                text.alignByGeometry = alignByGeometry;
                text.horizontalOverflow = horizontalOverflow;
                text.verticalOverflow = verticalOverflow;
                text.resizeTextForBestFit = bestFit;

                // As with Image, the component is enabled last, after all style values are in
                // place.
                text.enabled = enable;
            }

            // The outline is checked apart from the text, so its effect color, distance and
            // enabled flag are applied even when text is null, and the reverse.
            if (outline != null)
            {
                outline.effectColor = outlineColor;
                // outlineSize is written as the outline's effect distance; the default (1, 1)
                // offsets the outline by one unit on both axes.
                outline.effectDistance = outlineSize;
                outline.enabled = outlineEnable;
            }
        }
    }

    /// <summary>
    /// Button的改变数据
    /// </summary>
    [System.Serializable]
    public class DataButton : ChangeData
    {
        /// <summary>
        /// 目标Button
        /// </summary>
        public Button button;

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool enable = true;

        /// <summary>
        /// 是否可交互
        /// </summary>
        public bool interactable = true;

        /// <summary>
        /// 普通状态的图片
        /// </summary>
        public Sprite normalSprite;

        /// <summary>
        /// 高光状态的图片
        /// </summary>
        public Sprite highlightedSprite;

        /// <summary>
        /// 按下状态的图片
        /// </summary>
        public Sprite pressedSprite;

        /// <summary>
        /// 失能状态的图片
        /// </summary>
        public Sprite disabledSprite;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataButton()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="other">原始数据</param>
        public DataButton(DataButton other)
        {
            // Sprites are shared references; the button itself is shared too, so a copy drives the
            // same Button.
            button = other.button;
            enable = other.enable;
            interactable = other.interactable;

            normalSprite = other.normalSprite;
            highlightedSprite = other.highlightedSprite;
            pressedSprite = other.pressedSprite;
            disabledSprite = other.disabledSprite;
        }

        /// <summary>
        /// 应用状态变更
        /// </summary>
        public override void Apply()
        {
            if (button != null)
            {
                // A fresh SpriteState starts with every sprite null and replaces the button's
                // whole sprite state. Any transition sprite left null here is therefore cleared,
                // not kept from before.
                SpriteState spriteState = new SpriteState();
                spriteState.highlightedSprite = highlightedSprite;
                spriteState.pressedSprite = pressedSprite;
                spriteState.disabledSprite = disabledSprite;

                // The normal sprite goes onto the button's own image, not into SpriteState,
                // because SpriteState has no field for the normal state.
                button.image.sprite = normalSprite;
                button.spriteState = spriteState;
                button.interactable = interactable;
                button.enabled = enable;
            }
        }
    }

    /// <summary>
    /// UI状态的切换类
    /// </summary>
    public class UIState_Change : MonoBehaviour
    {
        /// <summary>
        /// 状态列表
        /// </summary>
        [SerializeField]
        private List<ChangeContainer> m_stateList = new List<ChangeContainer>();

        /// <summary>
        /// 状态列表
        /// </summary>
        public string[] m_states;

        /// <summary>
        /// 当前状态
        /// </summary>
        public string StateKey { get; private set; } = "";

        /// <summary>
        /// 增加状态
        /// </summary>
        /// <param name="key">状态名</param>
        /// <param name="state">状态数据</param>
        public void AddState(string key, ChangeState state)
        {
            // The key is matched with string equality, which is case-sensitive; the first
            // container with that key is used.
            ChangeContainer container = null;
            for (int i = 0; i < m_stateList.Count; i++)
            {
                if (m_stateList[i].key == key)
                {
                    container = m_stateList[i];
                    break;
                }
            }

            // An unknown key creates a new container, so a key exists once its first state is
            // added.
            if (container == null)
            {
                container = new ChangeContainer();
                container.key = key;
                m_stateList.Add(container);
            }

            for (int i = 0; i < container.stateList.Count; i++)
            {
                // When IsSameTarget reports an entry that matches the new state, that entry is
                // replaced in place and keeps its position in the apply order; otherwise the state
                // is appended at the end.
                if (container.stateList[i].IsSameTarget(state))
                {
                    container.stateList[i] = state;
                    return;
                }
            }

            container.stateList.Add(state);
        }

        /// <summary>
        /// 获取状态数据
        /// </summary>
        /// <param name="key">状态名</param>
        /// <returns>状态数据</returns>
        public List<ChangeState> GetStates(string key)
        {
            // This is a linear search by key and returns the first match.
            for (int i = 0; i < m_stateList.Count; i++)
            {
                if (m_stateList[i].key == key)
                {
                    // This returns the stored list itself, not a copy, so a caller that adds or
                    // removes entries changes what later ChangeState calls apply.
                    return m_stateList[i].stateList;
                }
            }

            // An unknown key yields null, not an empty list, so callers must check for null before
            // using the result.
            return null;
        }

        /// <summary>
        /// 切换状态
        /// </summary>
        /// <param name="key">状态名</param>
        public void ChangeState(string key)
        {
            // StateKey is recorded before the lookup, so it holds the requested key even when no
            // states are registered under it and nothing is applied.
            StateKey = key;

            List<ChangeState> stateList = GetStates(key);
            if (stateList != null)
            {
                // The entries are applied in list order; when two entries target the same
                // component, the later one's values are the ones left in place.
                for (int i = 0; i < stateList.Count; i++)
                {
                    stateList[i].Apply();
                }
            }
        }
    }
}
