/*
 * Applies the default panel handling, pauses the battle by setting IsPause on the scene's
 * GameBattleMode if there is one, and finishes at once.
 */
using ZalviMex;
using UnityEngine;

namespace Tutorial {
	public class BattlePauseTutorialProcessor : BaseTutorialProcessor {
		public BattlePauseTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			DefaultTutorialPanel();
			GameBattleMode gameBattleMode = Object.FindObjectOfType<GameBattleMode>();
			if (gameBattleMode != null) {
				gameBattleMode.IsPause = true;
			}
			Finished();
		}
	}
}
