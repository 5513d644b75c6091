/*
 * Dresses a character model: it gives the configured animator controller to the Animator beside
 * the first CharacterProperty in this object's hierarchy, then attaches each assigned prop to the
 * matching bone transform held by that CharacterProperty. Each prop is either cloned from its
 * field or, when its matching flag is false, the assigned object itself is moved under the bone.
 * Setup stops early if the controller, the CharacterProperty or the Animator is missing, while a
 * missing bone only skips that one prop.
 */
using Cyvezo.Common;
using UnityEngine;


namespace Assets.Scripts.Logicals.ARplay
{
    /// <summary>
    /// 角色模型绑定组件
    /// 这个组件应该绑定到 AVATER模型的根节点上，其可以自动把各种道具绑到CharacterProperty中指定的节点位置
    /// 绑定道具需注意：
    /// 1、道具预设上应该有道具组件，以决定其的动作和功能
    /// 2、无需赋值或赋值是Prefab，则内部会自动实例化该预设为GameObject添加到CharacterProperty指定的节点上
    /// 3、当指定的骨骼节点未在CharacterProperty组件上指定时，会报警
    /// </summary>
    public class CharacterBinding : MonoAbstract
    {

        #region 需要在外面指定的参数

        /// <summary>
        /// 动画控制器
        /// </summary>
        public RuntimeAnimatorController m_animatorController;

        /// <summary>
        /// 头道具Prefab
        /// </summary>
        public GameObject m_prefab_head;

        /// <summary>
        /// When true the head object is cloned with Instantiate before it is attached; when false
        /// the object placed in the field is the one that moves. The other IsPrefab flags below
        /// follow the same rule for their own prop.
        /// </summary>
        public bool m_headIsPrefab = true;

        /// <summary>
        /// 左脸道具Prefab
        /// </summary>
        public GameObject m_prefab_daoju;

        public bool m_daojuIsPrefab = true;

        /// <summary>
        /// 左手道具Prefab
        /// </summary>
        public GameObject m_prefab_weapon_left;

        public bool m_weaponLeftIsPrefab = true;

        /// <summary>
        /// 右手道具Prefab
        /// </summary>
        public GameObject m_prefab_weapon_right;

        public bool m_weaponRightIsPrefab = true;

        /// <summary>
        /// 左脚道具Prefab
        /// </summary>
        public GameObject m_prefab_foot_left;

        public bool m_footLeftIsPrefab = true;

        /// <summary>
        /// 右脚道具Prefab
        /// </summary>
        public GameObject m_prefab_foot_right;

        public bool m_footRightIsPrefab = true;

        #endregion


        #region MonoAbstract

        protected override void onAwake()
        {
            base.onAwake();

            // Without a controller Init is skipped entirely, so no prop is attached either.
            if (m_animatorController == null)
            {
                LogError("m_animatorController参数必须赋值!!");
                return;
            }
            Init();
        }

        protected override void onStart()
        {
            base.onStart();
        }
        #endregion


        // -------------------------------------------------------------------
        // 初始化
        private void Init()
        {
            // The true argument includes inactive objects, and the search covers this object as
            // well as its children; Unity returns an empty array rather than null when nothing is
            // found.
            CharacterProperty[] cps = GetComponentsInChildren<CharacterProperty>(true);
            if (cps == null || cps.Length == 0)
            {
                LogError("Avatar 不含有CharacterProperty配置组件，当前组件CharacterBinding无效");
                return;
            }

            // Only the first component found is used; any further CharacterProperty in the
            // hierarchy is ignored.
            CharacterProperty cp = cps[0];
            if (cp == null)
            {
                LogError("Avatar 不含有CharacterProperty配置组件，当前组件CharacterBinding无效");
                return;
            }

            // The Animator is read from the object that carries CharacterProperty, not from this
            // object, so both components must sit on the same GameObject.
            Animator anim = cp.gameObject.GetComponent<Animator>();
            if (anim == null)
            {
                LogError("含有CharacterProperty组件的对象，不是一个Avatar，因为其没有Animator组件");
                return;
            }

            // The controller is applied before any prop is handled, so it stays set even if every
            // prop later fails to bind.
            anim.runtimeAnimatorController = m_animatorController;

            // go is reused by every prop block below and only holds the object being attached in
            // the current block.
            GameObject go = null;
            if (m_prefab_daoju != null)
            {
                if (cp.m_daoju == null)
                {
                    // A prop whose bone is not set is reported and left where it is; the remaining
                    // props are still processed.
                    LogError("有daoju节点需要配置上去，但骨骼节点daoju未在CharacterProperty组件中指定");
                }
                else
                {
                    if (m_daojuIsPrefab)
                    {
                        go = GameObject.Instantiate(m_prefab_daoju);
                    }
                    else go = m_prefab_daoju;
                    // The same check, choose and attach pattern repeats below for head, both hands
                    // and both feet, and each block is independent of the others.
                    go.transform.SetParentAndAlign(cp.m_daoju, true);
                }
            }

            if (m_prefab_head != null)
            {
                if (cp.m_head == null)
                {
                    LogError("有head节点需要配置上去，但骨骼节点head未在CharacterProperty组件中指定");
                }
                else
                {
                    if (m_headIsPrefab)
                    {
                        go = GameObject.Instantiate(m_prefab_head);
                    }
                    else go = m_prefab_head;
                    go.transform.SetParentAndAlign(cp.m_head, true);
                }
            }

            if (m_prefab_weapon_left != null)
            {
                if (cp.m_weapon_left == null)
                {
                    LogError("有weapon_left节点需要配置上去，但骨骼节点weapon_left未在CharacterProperty组件中指定");
                }
                else
                {
                    if (m_weaponLeftIsPrefab)
                    {
                        go = GameObject.Instantiate(m_prefab_weapon_left);
                    }
                    else go = m_prefab_weapon_left;
                    go.transform.SetParentAndAlign(cp.m_weapon_left, true);
                }
            }

            if (m_prefab_weapon_right != null)
            {
                if (cp.m_weapon_right == null)
                {
                    LogError("有weapon_right节点需要配置上去，但骨骼节点weapon_right未在CharacterProperty组件中指定");
                }
                else
                {
                    if (m_weaponRightIsPrefab)
                    {
                        go = GameObject.Instantiate(m_prefab_weapon_right);
                    }
                    else go = m_prefab_weapon_right;
                    go.transform.SetParentAndAlign(cp.m_weapon_right, true);
                }
            }

            if (m_prefab_foot_left != null)
            {
                if (cp.m_foot_left == null)
                {
                    LogError("有foot_left节点需要配置上去，但骨骼节点foot_left未在CharacterProperty组件中指定");
                }
                else
                {
                    if (m_footLeftIsPrefab)
                    {
                        go = GameObject.Instantiate(m_prefab_foot_left);
                    }
                    else go = m_prefab_foot_left;
                    go.transform.SetParentAndAlign(cp.m_foot_left, true);
                }
            }

            if (m_prefab_foot_right != null)
            {
                if (cp.m_foot_right == null)
                {
                    LogError("有foot_right节点需要配置上去，但骨骼节点foot_right未在CharacterProperty组件中指定");
                }
                else
                {
                    if (m_footRightIsPrefab)
                    {
                        go = GameObject.Instantiate(m_prefab_foot_right);
                    }
                    else go = m_prefab_foot_right;
                    // With a flag false the object is moved rather than copied, so one object
                    // assigned to two prop fields ends up under whichever bone is handled later.
                    go.transform.SetParentAndAlign(cp.m_foot_right, true);
                }
            }


        }

    }
}
