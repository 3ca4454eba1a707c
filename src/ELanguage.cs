/// <summary>
/// Text languages. The value is the index of the message column (baseLocalMessage.Msg0, Msg1 ...)
/// and the number the login config lists in "language"; the data columns are Zhtw then Ja
/// (ManagerInfo._dataLang).
/// </summary>
public enum ELanguage
{
    Zhtw = 0,
    Ja = 1,
}
