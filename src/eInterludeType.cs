/// <summary>
/// Transition before a talk.
/// </summary>
public enum eInterludeType
{
    None = 0,
    Simple = 1,
    ScreenFade = 2,
    TopDown = 3,
    LeftRightLine = 4,
    Whirlpool = 5,
    Chrysanthemum = 6,
    BlackParticle = 7,
    VelnefenChoko = 8,
}
