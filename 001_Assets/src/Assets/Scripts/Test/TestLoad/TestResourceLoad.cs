/*
 * At start, normalizes the path of the Prefabs/UI/Alert prefab with PathUtils.UnifiedPath and
 * loads it from Resources. It instantiates the prefab when found and logs an error when
 * Resources.Load returns null.
 */
using Common;
using Cyvezo.Common;
using System;
using UnityEngine;
using SolroRel.Utils;

namespace Assets.Scripts.Test.TestLoad
{
    class TestResourceLoad : MonoAbstract
    {
        protected override void onStart()
        {
            base.onStart();

            string path = "Prefabs/UI/Alert";
            path = PathUtils.UnifiedPath(path);
            UnityEngine.Object instance = Resources.Load(path);

            if(instance != null)
            {
                Log("加载成功,path={0}", path);
                UnityEngine.Object.Instantiate(instance);
            }
            else
            {
                LogError("加载失败：path={0}", path);
            }
        }
    }
}
