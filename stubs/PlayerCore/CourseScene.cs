// Stand-in for the player's course scene (RalvoRo.PlayerCore.Courseware, host): the equipment of the loaded lab,
// each with its course data, its GameObject and its introduction. A slave (a part of another equipment with
// its own lab object, e.g. a lid) is kept apart: GetEquipObject finds the masters, GetSlave the slaves.
using System.Collections.Generic;
using RalvoRo.CommonUI;
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    public class CourseScene
    {
        public CourseEquipObjectList EquipObjectList = new CourseEquipObjectList();
    }

    public class CourseEquipObjectList
    {
        /// <summary>Every equipment (no slaves), in the lab file's order.</summary>
        public List<CourseEquipObject> EquipObjects = new List<CourseEquipObject>();
        /// <summary>The slaves by guid.</summary>
        public Dictionary<string, CourseEquipObject> Slaves = new Dictionary<string, CourseEquipObject>();

        /// <summary>The equipment of the guid, null for a slave or an unknown guid.</summary>
        public CourseEquipObject GetEquipObject(string guid)
        {
            return EquipObjects.Find(o => o.Guid == guid);
        }

        /// <summary>The course data of the slave of the guid, or null.</summary>
        public CourseEquipData GetSlave(string guid)
        {
            return Slaves.TryGetValue(guid, out var slave) ? slave.EquipData : null;
        }
    }

    public class CourseEquipObject
    {
        public string Guid;
        public CourseEquipData EquipData;
        /// <summary>The drug the equipment is, null when it is none.</summary>
        public DrugConfig DrugCfg;
        public GameObject GameObject;
        /// <summary>The equipment introduction, null when there is none.</summary>
        public EquipIntroData IntroData;
        /// <summary>The guids of its slaves (CourseEquipObjectList.Slaves).</summary>
        public List<string> Slaves = new List<string>();

        public string EquipCode => EquipData.EquipCode;
        public string EquipName => EquipData.EquipName;
    }

    public class CourseEquipData
    {
        public string EquipCode;
        public string EquipName;
        /// <summary>The name the course author gave it.</summary>
        public string EquipRename;
        /// <summary>The name of the combination it is in.</summary>
        public string EquipCombinaName;
    }

    public class DrugConfig
    {
        public string Name;
        public string Code;
    }
}
