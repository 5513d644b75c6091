/*
 * Declares a NamedVariable subtype that adds no members of its own.
 */
namespace HutongGames.PlayMaker.DataContract
{
	public class FsmGameObjects : NamedVariable
	{
	}
}
