/*
 * Abstract base for equipment-introduction table views. SetViewModel keeps the shared view model
 * in _viewModel for subclasses, which must implement InitUI and UpdateUI themselves.
 */
using RalvoRo.CommonUI;
using RalvoRo.UI2;
using UnityEngine;
using VLabUIFrame.DataBinding.Binding;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    /// <summary>
    /// 装置介绍表格UI基类
    /// </summary>
    public abstract class EntityObserve_BaseView : MonoBehaviour
    {
        protected EquipIntroBaseViewModel _viewModel;

        public abstract void InitUI();
        public abstract void UpdateUI();

        /// <summary>
        /// 初始化viewModel
        /// </summary>
        /// <param name="viewModel"></param>
        public void SetViewModel(EquipIntroBaseViewModel viewModel)
        {
            _viewModel = viewModel;
        }
    }
}
