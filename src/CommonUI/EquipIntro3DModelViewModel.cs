using System.Collections.Generic;
using RalvoRo.PlayerCore.Player;
using UnityEngine;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// The 3D model: the model camera and the clone of the lab object (and of its slaves) it shows.
    /// </summary>
    public class EquipIntro3DModelViewModel : EquipIntroBaseViewModel
    {
        private const string ModelCamName = "ModelCamera";

        private Camera _modelCam;
        private Camera _mainCam;
        private Vector3 _modelCamPos;
        private Quaternion _modelCamRot;

        public string ModelGuid { get; set; }
        public string ChoseGuid { get; set; }
        public string ChoseEquipCode { get; set; }

        /// <summary>
        /// guid -> model: the main model and its slaves
        /// </summary>
        public Dictionary<string, Transform> ModelDict { get; } = new Dictionary<string, Transform>();

        public Camera UICam => VLabUIComponent.Instance.UICamera;

        /// <summary>
        /// The scene's camera, off while the model shows (Camera.main is null then: kept)
        /// </summary>
        public Camera MainCam => _mainCam != null ? _mainCam : (_mainCam = Camera.main);

        /// <summary>
        /// The model camera, its child BG the model's background; made when the scene has none
        /// </summary>
        public Camera ModelCam
        {
            get
            {
                if (_modelCam == null)
                {
                    // GameObject.Find only finds active objects, so an inactive ModelCamera in the
                    // scene is not found, and a new one is made.
                    var go = GameObject.Find(ModelCamName);
                    _modelCam = go != null ? go.GetComponent<Camera>() : CreateModelCam();
                    // The home pose is captured once, when the camera is first resolved.
                    // SetEnterModelObserve returns the camera to it.
                    _modelCamPos = _modelCam.transform.position;
                    _modelCamRot = _modelCam.transform.rotation;
                }
                return _modelCam;
            }
        }

        private static Camera CreateModelCam()
        {
            // far above the lab; the background behind the model (15 in front)
            var go = new GameObject(ModelCamName);
            go.transform.position = new Vector3(0, 1000, 0);
            var cam = go.AddComponent<Camera>();
            // The camera is made disabled, so it renders nothing until it is enabled.
            cam.enabled = false;
            var bg = new GameObject("BG");
            bg.AddComponent<MeshRenderer>();
            bg.transform.SetParent(go.transform, false);
            bg.transform.localPosition = new Vector3(0, 0, 50);
            bg.SetActive(false);
            return cam;
        }

        /// <summary>
        /// Clones the lab object and its slaves; returns the main clone
        /// </summary>
        public GameObject Create3DModel(string guid, string equipCode)
        {
            var equipList = PlayerEntry.CourseScene.EquipObjectList;
            var equip = equipList.GetEquipObject(guid);
            if (equip == null || equip.GameObject == null)
            {
                return null;
            }
            // The clone has no parent, so its local position is its world position; zeroing it
            // puts the main clone at the origin.
            var go = Object.Instantiate(equip.GameObject);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            ModelGuid = guid;
            // This replaces any earlier entry for the guid. DestroyModel only destroys clones the
            // dictionary still holds.
            ModelDict[guid] = go.transform;
            foreach (var slaveGuid in equip.Slaves)
            {
                // a slave keeps its place relative to the main model
                var slave = equipList.Slaves[slaveGuid].GameObject;
                var slaveGo = Object.Instantiate(slave);
                // The slave's world offset from the original becomes its position beside the
                // clone. For example, main at (2,0,3) and slave at (2,1,3) place the slave clone
                // at (0,1,0).
                slaveGo.transform.localPosition = slave.transform.position - equip.GameObject.transform.position;
                ModelDict[slaveGuid] = slaveGo.transform;
            }
            return go;
        }

        public void DestroyModel()
        {
            foreach (var kv in ModelDict)
            {
                // Objects Unity has already destroyed compare equal to null and are skipped.
                if (kv.Value != null)
                {
                    Object.Destroy(kv.Value.gameObject);
                }
            }
            // Object.Destroy takes effect at the end of the frame, but the entries are dropped
            // now.
            ModelDict.Clear();
        }

        /// <summary>
        /// Entering the model view: the model camera back at its place
        /// </summary>
        public void SetEnterModelObserve()
        {
            ModelCam.transform.position = _modelCamPos;
            ModelCam.transform.rotation = _modelCamRot;
        }

        /// <summary>
        /// The clones' animations on or off (off while dragged)
        /// </summary>
        public void ToggleModelAnimation(bool isOn)
        {
            foreach (var kv in ModelDict)
            {
                // Passing true includes inactive children, so animators on hidden parts are
                // switched as well.
                foreach (var animator in kv.Value.GetComponentsInChildren<Animator>(true))
                {
                    animator.enabled = isOn;
                }
            }
        }

        /// <summary>
        /// Closes the clone's chemistry labels: the lab objects carry none here, nothing to close
        /// </summary>
        public void CloseChemistryLabel(GameObject go)
        {
        }
    }
}
