// Stand-in for the UI framework's RalvoRo.CommonUI.VLabUIComponent (host): the UI root. Its window root
// (1920 x 1080, a screen-space camera canvas: scale 0.01, a pixel is 0.01 world unit, as the 3D model part
// assumes) holds one child root per WndGroupType; UICamera looks at it so that it fills the screen.
// Made again when its object was destroyed.
using System;
using UnityEngine;

namespace RalvoRo.CommonUI
{
    public class VLabUIComponent : MonoBehaviour
    {
        private static VLabUIComponent instance;

        public Transform wndRoot;
        public Camera UICamera;

        public static VLabUIComponent Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Create();
                }
                return instance;
            }
        }

        private static VLabUIComponent Create()
        {
            var component = new GameObject("VLabUIRoot").AddComponent<VLabUIComponent>();

            var root = (RectTransform)new GameObject("WndRoot", true).transform;
            root.SetParent(component.transform, false);
            root.sizeDelta = new Vector2(1920, 1080);
            root.localScale = Vector3.one * 0.01f;
            root.position = new Vector3(9.6f, 5.4f, 0);
            foreach (WndGroupType group in Enum.GetValues(typeof(WndGroupType)))
            {
                var groupRoot = (RectTransform)new GameObject(group.ToString(), true).transform;
                groupRoot.SetParent(root, false);
                groupRoot.anchorMin = Vector2.zero;
                groupRoot.anchorMax = Vector2.one;
                groupRoot.sizeDelta = Vector2.zero;
            }
            component.wndRoot = root;

            // field of view 60: at 5.4 / tan(30°) in front the camera sees the root's 1080 pixels (10.8 units) high
            var camera = new GameObject("UICamera").AddComponent<Camera>();
            camera.transform.SetParent(component.transform, false);
            camera.transform.position = new Vector3(9.6f, 5.4f, -5.4f / MathF.Tan(MathF.PI / 6));
            component.UICamera = camera;
            return component;
        }

        public Transform GetWndGroupRoot(WndGroupType group)
        {
            return wndRoot.Find(group.ToString());
        }
    }
}
