/*
 * Component that, on awake, gathers the paint materials of its GameObject and fills them from the
 * recorder's record for m_trackableName. With no record, the materials are set to an empty paint.
 * With a record, the texture is requested, and when the callback arrives it is applied together
 * with the record's scale and matrix.
 */
using Cyvezo.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Cyvezo.ARFramework.Paint
{
    /// <summary>
    /// 涂色“分身”：按对应目标的涂色记录设置自身材质
    /// </summary>
    public class PaintAvatar : MonoAbstract
    {

        public string m_trackableName;
        Texture m_tex = null;
        List<Material>          m_materials = null;
        RecordData              m_data = null;

        protected override void onAwake()
        {
            base.onAwake();
            m_materials = PaintUtils.GetPaintMaterials(gameObject);

            // Without paint materials there is nothing to set, so the recorder is not queried.
            if (m_materials == null || m_materials.Count == 0) return;

            IPaintRecorder recorder = PaintUtils.Recorder;
            if (recorder == null) return;
            m_data = recorder.GetRecord(m_trackableName);
            if (m_data == null)
            {
                //没有记录，设置成空白图片                
                foreach (Material item in m_materials)
                {
                    PaintUtils.SetAsEmptyPaintMaterial(item);
                }
            }
            else
            {
                //有记录，加载纹理
                recorder.GetTexture(m_trackableName, TextureLoadCallback);                 
            }            
        }
        protected override void onDestroy()
        {
            m_tex = null;
            base.onDestroy();
        }
        void TextureLoadCallback(Texture2D tex)
        {
            // A failed texture read delivers null, which leaves the materials as they were.
            if (tex == null) return;
            m_tex = tex;

            foreach (Material item in m_materials)
            {
                PaintUtils.SetPaintMaterialProperty(item, tex, m_data.scale.x, m_data.scale.y, m_data.mvpMatrix);
            }
        }



    }
}
