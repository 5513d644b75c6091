/*
 * Contract for reading and changing the renderer's current graphics quality level.
 */
namespace Common
{
    // 画质设置
    public interface IGraphicsMgr
    {
        GraphicsQuality RendererQualityLevel { get; set; }
    }
}
