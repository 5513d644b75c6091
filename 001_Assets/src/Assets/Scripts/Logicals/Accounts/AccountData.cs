/*
 * Plain data holder for an account's numeric id, mobile phone and screen name.
 */
namespace Assets.Scripts.Logicals.Accounts
{
    /// <summary>
    /// 账号信息
    /// </summary>
    public class AccountData
    {
        public int id;
        public string mobilePhone;
        public string screenName;
    }
}
