/*
 * Enumerates the kinds of asset the program tells apart, stored as int values.
 */
namespace Common.Assets
{
    // 资源的种类
    public enum AssetFamily : int
    {
        Sound,
        Texture,
        GameObject,
        Bytes,
        Movie,
        Resources_Go,
    }
}
