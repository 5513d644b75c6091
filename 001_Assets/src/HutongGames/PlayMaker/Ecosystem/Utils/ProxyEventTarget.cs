/*
 * Two int enums: one chooses the owner or a specified GameObject, the other chooses where a
 * proxied event goes.
 */
namespace HutongGames.PlayMaker.Ecosystem.Utils
{
    public enum OwnerSelectionOptions : int
    {
        Owner,
        SpecifyGameObject,
    }

    public enum ProxyEventTarget : int
    {
        Owner,
        GameObject,
        BroadCastAll,
        FsmComponent,
    }
}
