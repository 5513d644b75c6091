using Cyvezo.Common;

namespace Assets.Scripts.Logicals.Accounts
{
    /// <summary>
    /// 账号管理
    /// </summary>
    public class AccountMgr : Singleton<AccountMgr>
    {
    }
}
