/*
 * Shows the tutorial panel with tip IntParam fading in over 0.5 s. It blocks the panel button for
 * 1.5 s so the tip cannot be dismissed at once. When the step finishes, the tip fades out over 0.5
 * s, and the base report waits that long, so any WaitSec follows the fade.
 */
namespace Tutorial {
	public class TipTutorialProcessor : BaseTutorialProcessor {
		public TipTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			TutorialPanel panel = UGui.CanvasControl.Instance.ShowPanel<TutorialPanel>("UGuiPrefabs/TutorialPanel");
			if (panel != null) {
				panel.Refresh(_data, new System.Action(Finished));
				panel.ShowTip(_data.IntParam, 0.5f);
				panel.PanelButton.interactable = false;
				Util.FrameworkManager.GetFramework<TutorialManager>().WaitTime(1.5f, delegate {
					panel.PanelButton.interactable = true;
				});
			}
		}

		protected override void Finished() {
			TutorialPanel tutorialPanel = UGui.CanvasControl.Instance.FindPanel<TutorialPanel>();
			if (tutorialPanel != null) {
				tutorialPanel.HideTip(0.5f);
			}
			Util.FrameworkManager.GetFramework<TutorialManager>().WaitTime(0.5f, delegate {
				base.Finished();
			});
		}
	}
}
