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

	/// <summary>
	/// Marks a story event done for the player (debug menu): "cindex" the chapter, "sindex" the
	/// stage. The callback gets the whole reply.
	/// </summary>
	public void AddEvent(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Tool, E_ConnectChoose.Tool_AddEvent, E_ConnectType.Post, _json, _callback);
	}
}
