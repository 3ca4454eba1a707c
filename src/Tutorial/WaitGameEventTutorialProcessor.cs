/*
 * Applies the default panel handling, then registers Finished with TutorialManager for the named
 * GameEvent under this flag, so the step waits for that event. A null or empty name finishes at
 * once.
 */
namespace Tutorial {
	public class WaitGameEventTutorialProcessor : BaseTutorialProcessor {
		public WaitGameEventTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			DefaultTutorialPanel();
			if (!string.IsNullOrEmpty(_data.GameEvent)) {
				UnityEngine.Debug.Log("Wait Game Event:[" + _data.GameEvent + "]");
				Util.FrameworkManager.GetFramework<TutorialManager>().RegisterGameEvent(Flag, _data.GameEvent, new System.Action(Finished));
			} else {
				UnityEngine.Debug.Log("Receive Event:[" + _data.GameEvent + "]");
				Finished();
			}
		}
	}
}
