/// <summary>
/// Kind of a despatch reward entry (first number of a reward info list): the pets' exp entry, the
/// same kind as E_OwnerKind.Exp, which the reward panel shows per character.
/// </summary>
public enum UseableReward
{
    Expadd = 11,
}
