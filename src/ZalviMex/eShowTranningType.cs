namespace ZalviMex
{
    /// <summary>
    /// The training screen to open on the home screen after a lost battle, kept in the pref
    /// "ShowTraningType" by BattleAgainPanel (InfoSP.ShowTraningKey); 0 is none.
    /// </summary>
    public enum eShowTranningType
    {
        None = 0,
        Equip = 1,
        ItemMix = 2,
        Fragment = 3,
    }
}
