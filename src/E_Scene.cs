/// <summary>
/// The game's scenes; the value is the index into ManagerMain's scene name list (index 0 is no
/// scene), so tsSignIn is 1.
/// </summary>
public enum E_Scene
{
    SignIn = 1,
    MainGame = 2,
    MainEvent = 3,
    MainBattle = 4,
}
