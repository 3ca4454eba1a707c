/*
 * Presses a button for the player: finds the GameObject named TagName, invokes onClick on a Button
 * on it or in its children, and finishes whether or not one was found. Execute and Finished both
 * log the row Id and IntParam.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial {
	public class ButtonExecTutorialProcessor : BaseTutorialProcessor {
		public ButtonExecTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			UnityEngine.Debug.Log("Tutorial(" + _data.Id + ") Talk(" + _data.IntParam + ") Execute");
			base.Execute(inFinishedCallback);
			GameObject gameObject = GameObject.Find(_data.TagName);
			if (gameObject != null) {
				Button button = gameObject.GetComponent<Button>() ?? gameObject.GetComponentInChildren<Button>();
				if (button != null) {
					button.onClick.Invoke();
				}
			}
			Finished();
		}

		protected override void Finished() {
			UnityEngine.Debug.Log("Tutorial(" + _data.Id + ") Talk(" + _data.IntParam + ") Finished");
			base.Finished();
		}
	}
}
