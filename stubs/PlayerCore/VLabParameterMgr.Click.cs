// Stand-in for the player's RalvoRo.PlayerCore.Player.VLabParameterMgr (host): the requests of the lab object
// click menu, applied to the loaded lab.
using System;
using RalvoRo.PlayerCore.Courseware;

namespace RalvoRo.PlayerCore.Player
{
    public partial class VLabParameterMgr
    {
        public void FixLabObject(string entityId)
        {
            AddCall(nameof(FixLabObject), entityId);
            GetParams(entityId).State = true;
            SendParamChanged(entityId);
        }

        public void BreakLineLinks(string entityId)
        {
            AddCall(nameof(BreakLineLinks), entityId);
            GetParams(entityId).LineNodes = new string[0];
            SendParamChanged(entityId);
        }

        public void BreakLineLinks(string entityId, string nodeId)
        {
            AddCall(nameof(BreakLineLinks), entityId, nodeId);
            LabObjectParameter line = GetParams(entityId);
            line.LineNodes = Array.FindAll(line.LineNodes, node => node != nodeId);
            SendParamChanged(entityId);
        }

        /// <summary>Removes the object's parameters and its equipment, and destroys its GameObject.</summary>
        public void DeleteLabObject(string entityId)
        {
            AddCall(nameof(DeleteLabObject), entityId);
            Params.Remove(entityId);
            CourseEquipObjectList objects = PlayerEntry.CourseScene.EquipObjectList;
            CourseEquipObject equipObject = objects.GetEquipObject(LabObjectIdManager.Instance.GetGuid(entityId));
            if (equipObject != null)
            {
                objects.EquipObjects.Remove(equipObject);
                UnityEngine.Object.Destroy(equipObject.GameObject);
            }
            SendParamChanged(entityId);
        }

        public void FocusLabObject(string entityId)
        {
            AddCall(nameof(FocusLabObject), entityId);
        }
    }
}
