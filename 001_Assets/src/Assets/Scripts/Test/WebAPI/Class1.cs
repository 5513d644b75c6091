/*
 * Declares Class1, an empty class in the WebAPI test namespace with no members.
 */
namespace Assets.Scripts.Test.WebAPI
{
    class Class1
    {
    }
}
