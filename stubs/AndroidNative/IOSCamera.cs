// Stand-in for the iOS Native plug-in's IOSCamera and ISN_Result (no iOS here; the app always saves through
// AndroidCamera): only the OnImageSaved event the app unsubscribes from, never raised.
using System;

public class ISN_Result
{
    public ISN_Result(bool succeeded) { IsSucceeded = succeeded; }
    public bool IsSucceeded { get; }
    public bool IsFailed => !IsSucceeded;
}

public class IOSCamera
{
    public static IOSCamera Instance { get; } = new IOSCamera();
    public event Action<ISN_Result> OnImageSaved;
}
