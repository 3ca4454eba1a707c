/// <summary>
/// Server module of a baseConnect.JsonConnect request: the first part of its path.
/// </summary>
public enum E_ConnectKind
{
    Login = 0,
    Info = 1,
    Revision = 2,
    Item = 3,
    Battle = 4,
    Event = 5,
    Mail = 6,
    Shop = 7,
    Friendly = 8,
    Friend = 9,
    ActivityRankInfo = 10,
    SyncMapInfo = 11,
    Album = 12,
    Despatch = 13,
    Guild = 14,
    /// <summary>Game-master (debug) requests of ConnectTool.</summary>
    Tool = 15,
}
