// Stand-in for NGUI's UICamera (no input): the camera that handles NGUI events becomes currentCamera once it runs.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>Camera of the UICamera that last handled events (null while there is none).</summary>
	public static Camera currentCamera;

	private void Update()
	{
		// NGUI sets it while processing each frame's events.
		currentCamera = GetComponent<Camera>();
	}

	private void OnDisable()
	{
		if (currentCamera == GetComponent<Camera>())
			currentCamera = null;
	}
}
