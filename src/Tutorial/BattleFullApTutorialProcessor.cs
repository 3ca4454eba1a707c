using ZalviMex;
using UnityEngine;

namespace Tutorial {
	/// <summary>
	/// Fills the team leader's angry value by 100 so the next step can use the active skill, then
	/// finishes at once.
	/// </summary>
	public class BattleFullApTutorialProcessor : BaseTutorialProcessor {
		public BattleFullApTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			GameBattleMode gameBattleMode = Object.FindObjectOfType<GameBattleMode>();
			// Outside a battle scene or without a team leader nothing is added, but the step still finishes.
			if (gameBattleMode != null) {
				FighterCommander teamLeader = BattleHelper.GetTeamLeader(gameBattleMode.PlayerFighters);
				if (teamLeader != null)
					teamLeader.AddAngryValue(100, false);
			}
			Finished();
		}
	}
}
