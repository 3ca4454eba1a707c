/// <summary>
/// Publisher SDK call failed (ZalvaLiaFramework.Login): the SDK's error message.
/// </summary>
public delegate void DelegateAPIFailed(string inErrorMsg);
