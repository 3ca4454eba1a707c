/// <summary>
/// Kind of a despatch reward entry (first number of a reward info list).
/// </summary>
public enum UseableReward
{
    Expadd = 1,
}
