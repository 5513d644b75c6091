/*
 * Transform helpers: depth-first search of the descendants by name (and tag), re-parenting with
 * the child's local pose reset, and setting one local coordinate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cyvezo.Common
{
    public static class TransformExtensions
    {
        /// <summary>First descendant (inactive ones too) with that name, or null.</summary>
        public static Transform FindRecursively(this Transform trans, string name)
        {
            return FindRecursively(trans, name, null);
        }

        /// <summary>
        /// First descendant whose name and tag match; an empty name or tag matches any.
        /// </summary>
        public static Transform FindRecursively(this Transform trans, string name, string tag)
        {
            foreach (Transform child in trans)
            {
                if ((string.IsNullOrEmpty(name) || child.name == name) && (string.IsNullOrEmpty(tag) || child.CompareTag(tag)))
                    return child;
                var found = FindRecursively(child, name, tag);
                if (found != null) return found;
            }
            return null;
        }

        public static List<Transform> FindAllRecursively(this Transform trans, string name)
        {
            var result = new List<Transform>();
            foreach (Transform child in trans)
            {
                if (child.name == name) result.Add(child);
                result.AddRange(FindAllRecursively(child, name));
            }
            return result;
        }

        /// <summary>
        /// Makes parent the parent of trans and puts trans at the parent's origin; alignScale also
        /// resets its local scale.
        /// </summary>
        public static void SetParentAndAlign(this Transform trans, Transform parent, bool alignScale = false)
        {
            trans.SetParent(parent, false);
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            if (alignScale) trans.localScale = Vector3.one;
        }

        public static void SetLocalPosY(this Transform trans, float y)
        {
            var p = trans.localPosition;
            p.y = y;
            trans.localPosition = p;
        }

        public static void SetLocalPosZ(this Transform trans, float z)
        {
            var p = trans.localPosition;
            p.z = z;
            trans.localPosition = p;
        }
    }
}
