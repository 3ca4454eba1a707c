/*
 * Shows the tutorial panel with this row's message and passes it Finished, so the step ends when
 * the panel calls back; without a panel it never ends.
 */
namespace Tutorial {
	public class MessageTutorialProcessor : BaseTutorialProcessor {
		public MessageTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			TutorialPanel tutorialPanel = UGui.CanvasControl.Instance.ShowPanel<TutorialPanel>("UGuiPrefabs/TutorialPanel");
			if (tutorialPanel != null) {
				tutorialPanel.Refresh(_data, new System.Action(Finished));
			}
		}
	}
}
