/*
 * Shows the current introduction's name and optional chemical formula, and turns a click on this
 * object's GenericButton into OnExitAction. UpdateUI reads the name and formula from the view
 * model, SetTitleText translates the name and builds the formula line, and SetText picks the
 * layout.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    /// <summary>
    /// 标题UI
    /// </summary>
    class TitlePart : EntityObserve_BaseView
    {
        /// <summary>
        /// Two layouts share these labels: top plus bottom when there is a formula, and middle
        /// alone when there is none.
        /// </summary>
        protected Text _topLabel;
        protected Text _bottomLabel;
        protected Text _middleLabel;
        protected UI2.GenericButton _clickButton;

        /// <summary>
        /// 点击退出按钮回调
        /// </summary>
        public Action OnExitAction { get; set; }

        /// <summary>
        /// 初始化UI
        /// </summary>
        public override void InitUI()
        {
            _middleLabel = transform.Find("middleLabel").GetComponent<Text>();
            _topLabel = transform.Find("topLabel").GetComponent<Text>();
            _bottomLabel = transform.Find("bottomLabel").GetComponent<Text>();

            _clickButton = GetComponent<UI2.GenericButton>();
            _clickButton.onClick.AddListener(() =>
            {
                OnExitAction?.Invoke();
            });
        }

        /// <summary>
        /// 刷新标题
        /// </summary>
        public override void UpdateUI()
        {
            SetTitleText(_viewModel.curIntroData.name, _viewModel.curIntroData.formula);
        }

        /// <summary>
        /// 设置标题名称和分子式
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="formula">公式</param>
        protected void SetTitleText(string title, string formula)
        {
            var titleName = CommonUI.CommonUIUtil.Translate(title);
            if (!string.IsNullOrEmpty(formula))
            {
                var chemistryFormula = CommonUI.CommonUIUtil.GetStringByID("Multi_CU_ChemicalFormula");
                // The formula line is the looked-up label, a colon and the raw formula, so formula
                // H2O gives the label followed by ":H2O".
                SetText(titleName, chemistryFormula + ":" + formula);
            }
            else
            {
                SetText(titleName, string.Empty);
            }
        }

        /// <summary>
        /// 设置Text
        /// </summary>
        /// <param name="titleName">标题文字描述</param>
        /// <param name="content">内容文字</param>
        private void SetText(string titleName, string content)
        {
            // Empty content hides top and bottom and shows only the middle label; all three labels
            // get their text either way, so switching layouts needs no rewrite.
            bool isEmpty = string.IsNullOrEmpty(content);
            _topLabel.gameObject.SetActive(!isEmpty);
            _bottomLabel.gameObject.SetActive(!isEmpty);
            _middleLabel.gameObject.SetActive(isEmpty);

            _middleLabel.text = titleName;
            _topLabel.text = titleName;
            _bottomLabel.text = content;
        }
    }
}
