/// <summary>
/// System data tables read by Sys_Data.
/// </summary>
public enum E_Data
{
    AddFunc = 0,
}
