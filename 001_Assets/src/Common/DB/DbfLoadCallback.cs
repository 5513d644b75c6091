/*
 * Callback reporting whether a load succeeded, with an accompanying error string.
 */
namespace Common.DB
{
    public delegate void DbfLoadCallback(bool success, string err);
}
