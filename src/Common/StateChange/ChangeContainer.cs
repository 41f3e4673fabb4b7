using System;
using UnityEngine;
using RalvoRo.CommonUI;
using System.Collections.Generic;

namespace  RalvoRo.VLabPlayerViewPad.Common.StateChange
{
    /// <summary>
    /// 状态改变信息
    /// </summary>
    [Serializable]
    public class ChangeContainer
    {
        /// <summary>
        /// 改变key值
        /// </summary>
        public string key= "";
        /// <summary>
        /// 改变数据
        /// </summary>
        public List<ChangeState> stateList = new List<ChangeState>();

    }
}
