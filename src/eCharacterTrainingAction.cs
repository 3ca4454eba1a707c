/// <summary>
/// A character training action, sent to the server as a number and used as the index of the
/// training tabs: the level-cap tab is 0 and the skill tabs follow (action n trains skill n - 1).
/// </summary>
public enum eCharacterTrainingAction
{
    TRAINING_MAXLEVEL = 0,
}
