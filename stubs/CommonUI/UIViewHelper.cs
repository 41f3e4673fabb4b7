// Stand-in for the UI framework's RalvoRo.CommonUI.UIViewHelper and UIBoundsHelper (host): image files into
// UI images, pointer-over-rect tests and the bounds of a model's renderers or colliders.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.CommonUI
{
    public static class UIViewHelper
    {
        /// <summary>
        /// Loads a PNG or JPEG file into the image (a texture of the file's width and height, as its header
        /// gives them, and a sprite of it), then calls back. A missing file leaves the image as it is.
        /// </summary>
        public static void LoadImageFromFile(Image img, string path, Action<Image> callback = null)
        {
            if (!File.Exists(path))
            {
                return;
            }
            int width, height;
            ReadImageSize(File.ReadAllBytes(path), out width, out height);
            img.sprite = new Sprite { texture = new Texture2D(width, height) };
            callback?.Invoke(img);
        }

        private static void ReadImageSize(byte[] bytes, out int width, out int height)
        {
            width = height = 0;
            if (bytes.Length > 24 && bytes[0] == 0x89 && bytes[1] == 'P')
            {
                // PNG: the IHDR chunk's width and height, big-endian, at 16 and 20
                width = BigEndian(bytes, 16, 4);
                height = BigEndian(bytes, 20, 4);
                return;
            }
            // JPEG: segments after FFD8; a start-of-frame segment (C0..CF but C4, C8, CC) holds height and width
            int i = 2;
            while (i + 9 < bytes.Length && bytes[i] == 0xFF)
            {
                byte marker = bytes[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = BigEndian(bytes, i + 5, 2);
                    width = BigEndian(bytes, i + 7, 2);
                    return;
                }
                i += 2 + BigEndian(bytes, i + 2, 2);
            }
        }

        private static int BigEndian(byte[] bytes, int start, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | bytes[start + i];
            }
            return value;
        }

        /// <summary>Whether the screen point is inside the UI object's rect, as the UI camera sees it.</summary>
        public static bool IsPointerOverTargetUIObject(Vector2 screenPos, GameObject target, bool includeChildren)
        {
            return RectTransformUtility.RectangleContainsScreenPoint((RectTransform)target.transform, screenPos, VLabUIComponent.Instance.UICamera);
        }
    }

    public static class UIBoundsHelper
    {
        /// <summary>The bounds enclosing every renderer at or below t (t's position when there is none).</summary>
        public static Bounds GetRenderBounds(Transform t)
        {
            return Enclose(t, Array.ConvertAll(t.GetComponentsInChildren<Renderer>(), r => r.bounds));
        }

        /// <summary>The bounds enclosing every collider at or below t (t's position when there is none).</summary>
        public static Bounds GetColliderBounds(Transform t)
        {
            return Enclose(t, Array.ConvertAll(t.GetComponentsInChildren<Collider>(), c => c.bounds));
        }

        private static Bounds Enclose(Transform t, Bounds[] all)
        {
            if (all.Length == 0)
            {
                return new Bounds(t.position, Vector3.zero);
            }
            Bounds bounds = all[0];
            for (int i = 1; i < all.Length; i++)
            {
                bounds.Encapsulate(all[i]);
            }
            return bounds;
        }
    }
}
