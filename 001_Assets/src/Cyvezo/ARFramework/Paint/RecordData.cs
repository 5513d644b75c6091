/*
 * Serializable data holding a trackable name, an MVP matrix, a 2D scale and a texture path.
 */
using System;
using UnityEngine;

namespace Cyvezo.ARFramework.Paint
{
    [Serializable]
    public class RecordData
    {
        public string trackableName = string.Empty;
        public Matrix4x4 mvpMatrix;
        public Vector2 scale = Vector2.one;
        public string texturePath = string.Empty;
    }
}
