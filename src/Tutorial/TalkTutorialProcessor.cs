/*
 * Plays talk IntParam in the TalkPanel and reports when the panel's Play calls back; if there is
 * no panel, nothing is reported. Start and finish are logged with the row Id and the talk id.
 */
using UGui;

namespace Tutorial {
	public class TalkTutorialProcessor : BaseTutorialProcessor {
		public TalkTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			UnityEngine.Debug.Log("Tutorial(" + _data.Id + ") Talk(" + _data.IntParam + ") Execute");
			base.Execute(inFinishedCallback);
			TalkPanel talkPanel = UGui.CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
			if (talkPanel != null) {
				talkPanel.Play(_data.IntParam, Finished);
			}
		}

		protected override void Finished() {
			UnityEngine.Debug.Log("Tutorial(" + _data.Id + ") Talk(" + _data.IntParam + ") Finished");
			base.Finished();
		}
	}
}
