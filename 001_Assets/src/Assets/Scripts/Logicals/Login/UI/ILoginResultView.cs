namespace Assets.Scripts.Logicals.Login.UI
{
    /// <summary>
    /// A login screen that AuthenticationAPI reports the SMS and login results to (LoginUIView, or
    /// the RegisterUIPanel popup while it is open).
    /// </summary>
    public interface ILoginResultView
    {
        void OnSmsSendSuccess();
        void OnSmsSendError(string error);
        void OnLoginFail(string error);
        void OnLoggedIn();
    }
}
