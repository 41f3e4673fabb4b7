// Stand-in for the UI framework's RalvoRo.CommonUI.CommonUIUtil (host): the language table and its look-ups,
// and small object-tree helpers.
using System.Collections.Generic;
using UnityEngine;

namespace RalvoRo.CommonUI
{
    public static class CommonUIUtil
    {
        /// <summary>Translation key -> text; the host fills it (the lab file's "language").</summary>
        public static Dictionary<string, string> LanguageTable = new Dictionary<string, string>();

        /// <summary>The key's text; a key not in the table comes back as defaultText, else as itself.</summary>
        public static string Translate(this string key, string defaultText = null)
        {
            string text;
            if (key != null && LanguageTable.TryGetValue(key, out text))
            {
                return text;
            }
            return defaultText ?? key;
        }

        public static string GetStringByID(string id)
        {
            return Translate(id);
        }

        public static void DestroyAllChild(GameObject go)
        {
            for (int i = go.transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(go.transform.GetChild(i).gameObject);
            }
        }

        public static void SetLayer(GameObject go, int layer)
        {
            go.layer = layer;
        }

        public static void SetLayerRecursively(GameObject go, int layer)
        {
            go.layer = layer;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                SetLayerRecursively(go.transform.GetChild(i).gameObject, layer);
            }
        }

        public static void SetLocalPositionX(this Transform transform, float x)
        {
            Vector3 position = transform.localPosition;
            position.x = x;
            transform.localPosition = position;
        }
    }
}
