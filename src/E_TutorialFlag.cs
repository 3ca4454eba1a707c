/// <summary>
/// The guided tutorials; each has its own step table TutorialTableData_&lt;name&gt;. Listed in the
/// order the home screen starts them, then the feature tutorials.
/// </summary>
public enum E_TutorialFlag
{
    Main = 0,
    MainPart2 = 1,
    EditTeam = 2,
    MainPart3 = 3,
    EditTeam2 = 4,
    MixItem = 5,
    EquipReform = 6,
    Fragment = 7,
    Interactive = 8,
    HawkeyeCenter = 9,
    Recipe = 10,
    Gacha = 11,
}
