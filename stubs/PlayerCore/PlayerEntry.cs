// Stand-in for the player's RalvoRo.PlayerCore.Player.PlayerEntry (host): the loaded lab. LoadLab reads a lab file
// (JSON, described in the README) into the parameter manager, LabObjectIdManager, CourseScene (a GameObject per
// lab object, and the scene's main camera) and the language table, then tells the UI that a lab was loaded
// ("Editor_OpenLoadLabFile").
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Courseware;
using UnityEngine;

#pragma warning disable CS0649 // the lab file's fields are filled by the JSON reader
namespace RalvoRo.PlayerCore.Player
{
    public static class PlayerEntry
    {
        public static CourseScene CourseScene { get; private set; } = new CourseScene();

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            AllowOutOfOrderMetadataProperties = true,
            Converters = { new JsonStringEnumConverter() },
        };

        public static void LoadLab(string json, VLabParameterMgr mgr)
        {
            LabFile lab = JsonSerializer.Deserialize<LabFile>(json, options);
            CommonUIUtil.LanguageTable = lab.language;
            mgr.Params.Clear();
            LabObjectIdManager.Instance.Clear();
            CourseScene = new CourseScene();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>(); // the lab scene's camera
            var slaveGuids = new HashSet<string>(lab.objects.SelectMany(o => o.slaves));

            foreach (LabFileObject o in lab.objects)
            {
                string entityId = o.entityId.ToString();
                LabObjectIdManager.Instance.Add(entityId, o.guid);
                foreach (InteractPara para in o.interactParas)
                {
                    para.EquipGuid = para.EquipGuid ?? o.guid;
                }
                foreach (OperatePara para in o.operateParas)
                {
                    para.ID = para.ID ?? o.guid;
                }
                mgr.Params[entityId] = new LabObjectParameter
                {
                    LabObjectName = o.name,
                    ValueParas = o.valueParas,
                    InteractParas = o.interactParas,
                    OperateParas = o.operateParas,
                    State = o.state,
                    IsEleLine = o.isEleLine,
                    LineNodes = o.lineNodes,
                };

                if (o.intro != null)
                {
                    o.intro.guid = o.intro.guid ?? o.guid;
                }
                var equip = new CourseEquipObject
                {
                    Guid = o.guid,
                    EquipData = new CourseEquipData { EquipCode = o.equipCode, EquipName = o.equipName, EquipRename = o.rename, EquipCombinaName = o.combinaName },
                    DrugCfg = o.drug,
                    GameObject = BuildObject(o),
                    IntroData = o.intro,
                    Slaves = o.slaves.ToList(),
                };
                if (slaveGuids.Contains(o.guid))
                {
                    CourseScene.EquipObjectList.Slaves[o.guid] = equip;
                }
                else
                {
                    CourseScene.EquipObjectList.EquipObjects.Add(equip);
                }
            }
            UIMessageCenter.Send("Editor_OpenLoadLabFile", null);
        }

        /// <summary>The lab object's GameObject: a renderer and a box collider of its size, its parts as children.</summary>
        private static GameObject BuildObject(LabFileObject o)
        {
            var go = new GameObject(o.name);
            go.transform.position = ToVector(o.position);
            Vector3 size = ToVector(o.size);
            go.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, size);
            go.AddComponent<BoxCollider>().size = size;
            AddParts(go.transform, o.parts);
            return go;
        }

        private static void AddParts(Transform parent, LabFilePart[] parts)
        {
            foreach (LabFilePart part in parts)
            {
                var go = new GameObject(part.name);
                go.transform.SetParent(parent, false);
                go.transform.localPosition = ToVector(part.position);
                AddParts(go.transform, part.children);
            }
        }

        private static Vector3 ToVector(float[] xyz)
        {
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }

        // The lab file (see the README)
        private class LabFile
        {
            public Dictionary<string, string> language = new Dictionary<string, string>();
            public LabFileObject[] objects = new LabFileObject[0];
        }

        private class LabFileObject
        {
            public int entityId;
            public string guid;
            public string name;
            public string equipCode;
            public string equipName;
            public string rename;
            public string combinaName;
            public DrugConfig drug;
            public string[] slaves = new string[0];
            public bool state = true;
            public bool isEleLine;
            public string[] lineNodes = new string[0];
            public float[] position = { 0, 0, 0 };
            public float[] size = { 1, 1, 1 };
            public LabFilePart[] parts = new LabFilePart[0];
            public ValuePara[] valueParas = new ValuePara[0];
            public InteractPara[] interactParas = new InteractPara[0];
            public OperatePara[] operateParas = new OperatePara[0];
            public EquipIntroData intro;
        }

        private class LabFilePart
        {
            public string name;
            public float[] position = { 0, 0, 0 };
            public LabFilePart[] children = new LabFilePart[0];
        }
    }
}
