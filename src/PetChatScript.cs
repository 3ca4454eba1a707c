using UGui;
using UnityEngine;
using UnityEngine.UI;

public class PetChatScript : MonoBehaviour {

	public RectTransform ChatTran;
	public Canvas ChatCanvas;
	public TweenScale ChatTween;
	public Text ChatText;

	public float ChatYOffset = -10;
	public float ShowChatDuration = 2.5f;

	// Use this for initialization
	void Awake()
	{
		UIHelper.SetActive(ChatTran, false);
	}

	public void Resort(MeshRenderer inMesh)
	{
		if (ChatCanvas != null)
		{
			ChatCanvas.gameObject.layer = inMesh.gameObject.layer;
			ChatCanvas.sortingLayerID = inMesh.sortingLayerID;
			ChatCanvas.sortingOrder = inMesh.sortingOrder + 1;
		}
	}

	public void ConvertUiPosition(float inSizeY)
	{
		if (ChatTran != null)
			ChatTran.localPosition = new Vector3(ChatTran.localPosition.x, inSizeY + ChatYOffset, ChatTran.localPosition.z);
	}

	private void ReceiveExitChat()
	{
		HideChat();
	}

	public void ShowChat(string inChat)
	{
		if (string.IsNullOrEmpty(inChat))
			inChat = ".......";

		UIHelper.SetText(ChatText, inChat);
		UIHelper.SetActive(ChatTran, true);
		PlayChat(true);

		Invoke("HideChat", ShowChatDuration);
	}

	public void HideChat()
	{
		CancelInvoke("HideChat");
		PlayChat(false);
	}
	public void PlayChat(bool bShow)
	{
		if (ChatTween != null)
			ChatTween.Play(bShow);
	}
}
