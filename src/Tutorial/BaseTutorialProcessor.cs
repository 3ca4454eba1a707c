/*
 * Base for one tutorial step, built from a flag and a table row. Execute stores the completion
 * callback. Each subclass does its own work and later calls Finished, which reports Flag to that
 * callback, optionally after WaitSec. Subclasses must call base.Execute before anything can reach
 * Finished; otherwise the callback is still null and nothing is reported.
 */
namespace Tutorial {
	public abstract class BaseTutorialProcessor {
		protected System.Action<E_TutorialFlag> _finishedCallback;

		protected TutorialTableData _data;

		protected E_TutorialFlag Flag = E_TutorialFlag.Main;

		protected BaseTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) {
			Flag = inFlag;
			UnityEngine.Debug.Log("Tutorial[" + inData.Event + "] Create.");
			_data = inData;
		}

		public virtual void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			UnityEngine.Debug.Log("Tutorial(" + _data.Id + ") " + _data.Event + " execute.");
			_finishedCallback = inFinishedCallback;
		}

		protected virtual void Finished() {
			// A positive WaitSec delays the report through TutorialManager.WaitTime, so 2 waits
			// two seconds before the callback; zero or less reports at once.
			if (_data.WaitSec > 0f) {
				UnityEngine.Debug.Log("Tutorial(" + _data.Id + ") " + _data.Event + " wait " + _data.WaitSec + " seconds.");
				Util.FrameworkManager.GetFramework<TutorialManager>().WaitTime(_data.WaitSec, delegate {
					UnityEngine.Debug.Log("Tutorial(" + _data.Id + ") " + _data.Event + " finished.");
					if (_finishedCallback != null) {
						_finishedCallback(Flag);
					}
				});
				return;
			}
			UnityEngine.Debug.Log("Tutorial(" + _data.Id + ") " + _data.Event + " finished.");
			if (_finishedCallback != null) {
				_finishedCallback(Flag);
			}
		}

		protected virtual void DefaultTutorialPanel() {
			// AutoHide hides the panel; otherwise the panel is shown with no callback, so it
			// cannot end the step itself.
			if (_data.AutoHide) {
				UGui.CanvasControl.Instance.HidePanel<TutorialPanel>();
			} else {
				TutorialPanel tutorialPanel = UGui.CanvasControl.Instance.ShowPanel<TutorialPanel>("UGuiPrefabs/TutorialPanel");
				tutorialPanel.Refresh(_data, null);
			}
		}
	}
}
