/*
 * Loads a GameObject from a path asynchronously, returning a task whose Result holds the loaded
 * object.
 */
using SolroRel.Core;
using UnityEngine;

namespace Cyvezo.ARFramework.Model
{
    public interface IARGoLoader
    {
        /// <summary>
        /// 异步载入游戏对象
        /// </summary>
        /// <param name="path">Path.</param>
        ITask<GameObject> LoadGo(string path);
    }
}
