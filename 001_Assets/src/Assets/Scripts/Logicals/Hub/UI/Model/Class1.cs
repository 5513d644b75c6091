/*
 * Declares an empty internal class in the UI model namespace.
 */
namespace Assets.Scripts.Logicals.Hub.UI.Model
{
    class Class1
    {
    }
}
