/// <summary>
/// Which server set ManagerMain uses: the index into AccountServerIpList and
/// SwapUrlEntryHttpPosition (chosen in a Dropdown, whose value is cast to it).
/// </summary>
public enum E_ServerIdx
{
    Official = 0,
    Test = 1,
    Develop = 2,
}
