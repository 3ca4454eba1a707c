/// <summary>
/// Publisher SDK sign-in succeeded (ZalvaLiaFramework.Login): the account it signed in.
/// </summary>
public delegate void DelegateLoginComplete(ZalviMex.NetworkData.AccountData inData);
