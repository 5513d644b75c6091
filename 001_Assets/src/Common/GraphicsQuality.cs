/*
 * Three rendering quality levels with fixed int values from zero to two.
 */
namespace Common
{
    public enum GraphicsQuality : int
    {
        Low    = 0,
        Medium = 1,
        High   = 2
    }
}
