/*
 * Tracking result object that shows a painted model. Init stores the texture, scale and matrix,
 * and shows the painting at once if the resource is already ready. Show collects the paint
 * materials of ResGo once and applies the painting to each. It then activates the GameObject and
 * notifies every PaintResultLogicAbstract in the logic list before running its own OnShow hook.
 * Clearing the resource drops the texture and the material list, so the next Show collects the
 * materials again.
 */
using Cyvezo.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Cyvezo.ARFramework.Paint
{
    public class PaintResultObject : TrackableResultObject
    {
        private List<Material> m_paintMaterialList = new List<Material>();        

        Texture2D               m_tex;
        float                   m_xScale;
        float                   m_yScale;
        Matrix4x4               m_mvp;

        bool                    m_initMaterials = false;


        public PaintResultObject() : base()
        {
        }

        internal void Init(Texture2D tex, float xScale, float yScale, Matrix4x4 mvp)
        {
            m_tex = tex;
            m_xScale = xScale;
            m_yScale = yScale;
            m_mvp = mvp;
            OnInit();

            // If the resource isn't ready yet, nothing is shown here and Show has to be called
            // later.
            if (this.IsResReady)
                Show();
        }

        /// <summary>
        /// 显示出涂色对象
        /// </summary>
        internal void Show()
        {
            InitMaterials();
            float count = Time.realtimeSinceStartup;
            foreach (Material item in m_paintMaterialList)
            {
                PaintUtils.SetPaintMaterialProperty(item, m_tex, m_xScale, m_yScale, m_mvp);
            }
            float time = Time.realtimeSinceStartup - count;
            this.Log("Show()中设置材质球耗时={0}秒", time);
            
            //显示内容
            this.gameObject.SetActive(true);


            // 通知logics
            if (_logicList != null)
            {
                for (int i = 0; i < _logicList.Length; i++)
                {
                    var logic = _logicList[i];
                    // Logics of other types are skipped.
                    if(logic!=null && logic is PaintResultLogicAbstract)
                    {
                        (logic as PaintResultLogicAbstract).InternalShow();
                    }
                }
            }

            OnShow();
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnInit()
        {

        }



        protected override void _OnTrackingFound()
        {
        }

        protected override void _OnClearRes()
        {
            this.m_tex = null;
            ClearMaterials();
            // Local state is cleared before the base class clears the resource.
            base._OnClearRes();
        }

        void InitMaterials()
        {
            // Materials are gathered once per resource; ClearMaterials resets this flag.
            if (m_initMaterials) return;
            m_initMaterials = true;
            float c = Time.realtimeSinceStartup;
            List<Material> mats = PaintUtils.GetPaintMaterials(this.ResGo);
            m_paintMaterialList.AddRange(mats);
            float time = Time.realtimeSinceStartup - c;
            this.Log("得到涂色材质球耗时={0}秒", time);
        }

        void ClearMaterials()
        {
            m_initMaterials = false;
            m_paintMaterialList.Clear();
        }
    }
}
