/*
 * Online config update response codes; only OK, which is zero, is defined.
 */
namespace SolroRel.OnlineConfig
{
    public enum UpdateResponseError : int
    {
        OK = 0
    }
}
