using UnityEngine;

/// <summary>
/// Game-master (debug) requests. Like the other Connect* components it uses the baseConnect on the
/// same GameObject, found by Init.
/// </summary>
public class ConnectTool : MonoBehaviour
{
	/// <summary>
	/// Static, so the last Init on any instance sets the connection for all instances.
	/// </summary>
	private static baseConnect serverConnect;

	public void Init()
	{
		serverConnect = gameObject.GetComponent<baseConnect>();
	}
}
