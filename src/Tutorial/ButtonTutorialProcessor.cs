/*
 * Shows the tutorial panel for this row and hands it Finished, so the step reports only when the
 * panel calls back.
 */
namespace Tutorial {
	public class ButtonTutorialProcessor : BaseTutorialProcessor {
		public ButtonTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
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
