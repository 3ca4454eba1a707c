/// <summary>
/// An event as the player holds it. MainBattleStageUI keeps one but reads nothing from it.
/// </summary>
public class unitEvent
{
}
