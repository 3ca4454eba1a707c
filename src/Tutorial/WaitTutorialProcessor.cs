/*
 * Applies the default panel handling and finishes at once, so any pause comes from WaitSec.
 */
namespace Tutorial {
	public class WaitTutorialProcessor : BaseTutorialProcessor {
		public WaitTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			DefaultTutorialPanel();
			Finished();
		}
	}
}
