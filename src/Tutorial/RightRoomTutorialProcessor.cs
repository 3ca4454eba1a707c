/*
 * Shows the tutorial panel and asks it to turn on the finger-slide hint once its small UI appears.
 * When the panel calls back, the main game scroll snaps to index 1 before the step reports.
 */
namespace Tutorial {
	public class RightRoomTutorialProcessor : BaseTutorialProcessor {
		public RightRoomTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			TutorialPanel panel = UGui.CanvasControl.Instance.ShowPanel<TutorialPanel>("UGuiPrefabs/TutorialPanel");
			if (panel != null) {
				panel.OnSamllUiShow = delegate {
					panel.SetFingerSlideActive(true);
				};
				panel.Refresh(_data, new System.Action(Finished));
			}
		}

		protected override void Finished() {
			UGui.MainGameBasePanel.Instance.Scorll.SnapToIndex(1);
			base.Finished();
		}
	}
}
