/*
 * Shows the tutorial panel and, when the panel calls back, makes the player's team leader launch
 * its active skill before reporting. Execute looks up the leader from the scene's GameBattleMode.
 * If no panel is shown, Finished is never reached.
 */
using ZalviMex;
using UnityEngine;

namespace Tutorial {
	public class FighterTutorialProcessor : BaseTutorialProcessor {
		private int _oldLayerId;

		private int _oldSortLayerId;

		private int _oldSortOrder;

		private FighterCommander _fighter;

		public FighterTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			GameBattleMode gameBattleMode = Object.FindObjectOfType<GameBattleMode>();
			if (gameBattleMode != null) {
				_fighter = BattleHelper.GetTeamLeader(gameBattleMode.PlayerFighters);
			}
			TutorialPanel tutorialPanel = UGui.CanvasControl.Instance.ShowPanel<TutorialPanel>("UGuiPrefabs/TutorialPanel");
			if (tutorialPanel != null) {
				tutorialPanel.Refresh(_data, new System.Action(Finished));
			}
		}

		protected override void Finished() {
			// _fighter is only set when a battle was found in Execute; without one the launch is skipped.
			if (_fighter != null) {
				_fighter.LaunchActiveSkill();
			}
			base.Finished();
		}
	}
}
