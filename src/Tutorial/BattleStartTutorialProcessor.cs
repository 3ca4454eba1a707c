/*
 * Starts the battle for IntParam on Easy. It sets up and begins the new battle cache, plays the
 * fight sound, looks up the battle info and gives the player a fixed set of using items. It then
 * changes to the battle scene for that info's scenery and finishes right after the call returns.
 */
using Obrivel;

namespace Tutorial {
	public class BattleStartTutorialProcessor : BaseTutorialProcessor {
		public BattleStartTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			ManagerTempInfo.Temp.NewBattleCache.Setup(0, _data.IntParam, eBattleDifficulty.Easy, true, string.Empty);
			ManagerTempInfo.Temp.NewBattleCache.NewBattleBeginCache(new JSONObject());
			Singleton<AudioSingleton>.Instance.Play("SFX_UI_Fight");
			unitBattleInfo newBattleInfo = ManagerData.GameData.GetNewBattleInfo(_data.IntParam, eBattleDifficulty.Easy);
			ManagerSave.Player.UsingItems = new string[5] {
				"30001",
				"33008",
				"30005",
				string.Empty,
				string.Empty
			};
			ManagerMain.GameMain.ChangeScene(E_Scene.MainBattle, newBattleInfo.SceneryID);
			Finished();
		}
	}
}
