using System;
using UI = UnityEngine.UI;
using RalvoRo.CommonUI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace  RalvoRo.VLabPlayerViewPad.Common.StateChange
{
    /// <summary>
    /// 状态改变数据
    /// </summary>
    [Serializable]
    public class ChangeData
    {
        /// <summary>
        /// 状态改变运作
        /// </summary>
        public  virtual void Apply() { }
    }
}
