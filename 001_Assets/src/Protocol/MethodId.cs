namespace Protocol
{
    /// <summary>
    /// 所有HTTP服务端的RPC ID编号
    /// </summary>
    public enum MethodId : short
    {
        Auth_Login,           // 执行登陆逻辑
        Auth_SendSms,         // 给手机发送校验号

        Product_Active,       // 激活产品

        User_RefreshAll,      // 查询经销商账户信息
        User_UpdateNickName,  // 修改经销商账户的昵称信息

        OnlineConfig_Update,  // 在线参数更新

        Updater_App,          // 产品更新
        Updater_Product       // 产品更新
    }
}
