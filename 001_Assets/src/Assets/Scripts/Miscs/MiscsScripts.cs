/*
 * Namespace holding an empty placeholder class with no members.
 */
namespace Assets.Scripts.Miscs
{
    class MiscsScripts
    {
    }
}
