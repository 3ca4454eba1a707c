using UnityEngine;

public class GUIHelper  {
	public static Rect GUIRect(float x, float y, float width, float height){
		return ResizeGUI(new Rect(x, y, width, height));
	}
	/// <summary>
	/// Scales a rect laid out for a 1136 by 640 screen; x 568 maps to half the screen width.
	/// </summary>
	public static Rect ResizeGUI(Rect _rect){
		float rateW = _rect.width / 1136;
		float rectW = rateW * Screen.width;
		float rateH = _rect.height / 640;
		float rectH = rateH * Screen.height;
		float rectX = _rect.x / 1136 * Screen.width;
		float rectY = _rect.y / 640 * Screen.height;
		return new Rect(rectX, rectY, rectW, rectH);
	}
}
