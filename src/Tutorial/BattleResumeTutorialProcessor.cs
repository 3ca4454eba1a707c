/*
 * Counterpart of the pause step: applies the default panel handling, clears IsPause on the scene's
 * GameBattleMode if one is present, and finishes at once.
 */
using ZalviMex;
using UnityEngine;

namespace Tutorial {
	public class BattleResumeTutorialProcessor : BaseTutorialProcessor {
		public BattleResumeTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			DefaultTutorialPanel();
			GameBattleMode gameBattleMode = Object.FindObjectOfType<GameBattleMode>();
			if (gameBattleMode != null) {
				gameBattleMode.IsPause = false;
			}
			Finished();
		}
	}
}
