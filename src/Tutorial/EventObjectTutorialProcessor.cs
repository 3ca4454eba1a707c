/*
 * Shows a scene object in the tutorial panel and fires that object's event when the panel calls
 * back. Execute finds the object named TagName and its EventObj, SourceLoader and MeshRenderer. It
 * passes the renderer, module data, skin, position and rotation to the panel. Finished runs the
 * event action and re-enables the renderer before reporting.
 */
using UnityEngine;

namespace Tutorial {
	public class EventObjectTutorialProcessor : BaseTutorialProcessor {
		protected GameObject TargetObject;

		protected EventObj EventObject;

		protected SourceLoader LoaderObject;

		protected MeshRenderer RendererObject;

		public EventObjectTutorialProcessor(E_TutorialFlag inFlag, TutorialTableData inData) : base(inFlag, inData) {
		}

		public override void Execute(System.Action<E_TutorialFlag> inFinishedCallback) {
			base.Execute(inFinishedCallback);
			// A missing object, EventObj or SourceLoader returns without showing the panel or
			// calling Finished, so the step never reports.
			TargetObject = GameObject.Find(_data.TagName);
			if (TargetObject == null) {
				return;
			}
			EventObject = TargetObject.GetComponent<EventObj>();
			if (EventObject == null) {
				return;
			}
			LoaderObject = TargetObject.GetComponent<SourceLoader>();
			if (LoaderObject == null) {
				return;
			}
			RendererObject = TargetObject.GetComponent<MeshRenderer>();
			TutorialPanel tutorialPanel = UGui.CanvasControl.Instance.ShowPanel<TutorialPanel>("UGuiPrefabs/TutorialPanel");
			tutorialPanel.Refresh(_data, new System.Action(Finished), RendererObject, LoaderObject.MoudleData, LoaderObject.SkinName, TargetObject.transform.position, TargetObject.transform.eulerAngles);
		}

		protected override void Finished() {
			if (EventObject != null) {
				EventObject.EventAction();
			}
			if (RendererObject != null) {
				RendererObject.enabled = true;
			}
			base.Finished();
		}
	}
}
