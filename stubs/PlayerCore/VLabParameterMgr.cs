// Stand-in for the player's parameter manager (RalvoRo.PlayerCore.Player.VLabParameterMgr, host): keeps the lab
// objects' parameters (PlayerEntry.LoadLab fills them), applies what the pad sends, and records every request
// in ReceivedCalls. Partial: each view model job adds its requests in VLabParameterMgr.<Job>.cs, recording
// them with AddCall and, when they change an object, sending SendParamChanged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RalvoRo.CommonUI;

namespace RalvoRo.PlayerCore.Player
{
    public partial class VLabParameterMgr : IVLabParameterMgr
    {
        /// <summary>The lab objects' parameters by entity id.</summary>
        public Dictionary<string, LabObjectParameter> Params = new Dictionary<string, LabObjectParameter>();

        /// <summary>Every request received, "Method(arg, arg, ...)".</summary>
        public List<string> ReceivedCalls = new List<string>();

        public LabObjectParameter GetParams(string entityId)
        {
            Params.TryGetValue(entityId, out var labObject);
            return labObject;
        }

        /// <summary>
        /// { entity id, key, values... }: an operation's key flips a toggle; a value parameter takes the values
        /// (joined with ","); a composite one { entity id, key, sub key, value } sets its sub parameter.
        /// </summary>
        public void SetParam(string[] paras)
        {
            AddCall(nameof(SetParam), paras);
            LabObjectParameter labObject = GetParams(paras[0]);
            string key = paras[1];
            if (Array.Find(labObject.OperateParas, p => p.ParaKey == key) is ToggleOperatePara toggle)
            {
                toggle.ParaState = !toggle.ParaState;
            }
            ValuePara para = Array.Find(labObject.ValueParas, p => p.ParaKey == key);
            int first = 2;
            if (para != null && para.BoxType == BoxType.CompositeBox)
            {
                para = Array.Find(para.SubParas, p => p.ParaKey == paras[2]);
                first = 3;
            }
            if (para != null)
            {
                para.DisplayValue = string.Join(",", paras, first, paras.Length - first);
            }
            SendParamChanged(paras[0]);
        }

        public void OnEquipInteractted(string equipGuid, string paraKey, string value)
        {
            AddCall(nameof(OnEquipInteractted), equipGuid, paraKey, value);
        }

        public void OnClickUI()
        {
            AddCall(nameof(OnClickUI));
        }

        /// <summary>Records a request (SetParam's array is the args themselves): floats "0.###" (invariant).</summary>
        private void AddCall(string method, params object[] args)
        {
            ReceivedCalls.Add(method + "(" + string.Join(", ", args.Select(arg => arg is float f ? f.ToString("0.###", CultureInfo.InvariantCulture) : arg)) + ")");
        }

        /// <summary>Tells the UI that the object of the entity id changed ("LabObjectParamChanged", the id as int).</summary>
        private void SendParamChanged(string entityId)
        {
            UIMessageCenter.Send("LabObjectParamChanged", int.Parse(entityId));
        }
    }
}
