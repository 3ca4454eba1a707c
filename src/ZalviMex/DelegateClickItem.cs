namespace ZalviMex
{
    /// <summary>
    /// A ready item of the battle item bar was clicked: its slot, the item and the skills it casts.
    /// </summary>
    public delegate void DelegateClickItem(int inIndex, unitItem inItem, baseSkill[] inSkills);
}
