/*
 * When Test is called, pushes the login panel onto the NGUIManager stack from its
 * Prefabs/UI/LoginUI prefab.
 */
using Common;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;
using Assets.Scripts.Logicals.Login.UI;

namespace Assets.Scripts.Test.UI
{
    /// <summary>
    /// 登录模块测试界面
    /// </summary>
    class AccountUITest : MonoBehaviour
    {
        public void Test()
        {
            Singleton<NGUIManager>.Instance.Push<LoginUIPanel>("Prefabs/UI/LoginUI");
        }
    }
}
