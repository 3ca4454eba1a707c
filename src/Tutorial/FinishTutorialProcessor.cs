/*
 * Ends a tutorial flag: marks the row's Flag as done in the player's save and asks TutorialManager
 * to save it. On success it records the finish, reports, clears the tutorial-exist state and hides
 * the tutorial panel.
 */
namespace Tutorial {
	public class FinishTutorialProcessor : BaseTutorialProcessor {
		public FinishTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			TutorialManager tutoralManager = Util.FrameworkManager.GetFramework<TutorialManager>();
			ManagerSave.Player.TutorialData.SetFlag(_data.Flag, true);
			tutoralManager.RequestSaveTutorial(delegate(bool inSuccess) {
				if (inSuccess) {
					tutoralManager.SaveFinsihed(Flag);
					Finished();
					tutoralManager.SetTutorialExist(false);
					UGui.CanvasControl.Instance.HidePanel<TutorialPanel>();
				}
				// Runs whether or not the save succeeded and chains the next tutorial. Main leads
				// to MainPart2 and EditTeam to MainPart3. MainPart2 leads to EditTeam and
				// MainPart3 to EditTeam2, but only in the MainGame scene.
				if (Flag == E_TutorialFlag.Main) {
					// The first tutorial ran over the black loading panel of MainGameEntry.InitTutorial.
					UGui.CanvasControl.Instance.HidePanel<UGui.LoadingPanel>();
					tutoralManager.StartTutorial(E_TutorialFlag.MainPart2);
				} else if (Flag == E_TutorialFlag.MainPart2 && Util.SceneHelper.CheckScene(E_Scene.MainGame)) {
					tutoralManager.StartTutorial(E_TutorialFlag.EditTeam);
				} else if (Flag == E_TutorialFlag.EditTeam) {
					tutoralManager.StartTutorial(E_TutorialFlag.MainPart3);
				} else if (Flag == E_TutorialFlag.MainPart3) {
					if (Util.SceneHelper.CheckScene(E_Scene.MainGame)) {
						tutoralManager.StartTutorial(E_TutorialFlag.EditTeam2);
					}
				}
			});
		}
	}
}
