using UnityEngine;
using UGui;

[ExecuteInEditMode]
public class TextShadow : MonoBehaviour {

	[ZalviMex.TextColorMenu("")]
	public int ShadowColor = 7;

	// Use this for initialization
	void Awake()
	{
		Apply();
	}

	public void Apply()
	{
		UIHelper.SetColor(GetComponent<UnityEngine.UI.Shadow>(), ZalviMex.ColorSetting.Instance.GetTextColor(ShadowColor));
	}
}
