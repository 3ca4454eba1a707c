// Stand-in for Unity UI Extensions' UI_ScrollRectOcclusion (nothing is drawn, so nothing is hidden off screen): the scroll list's component that items are removed through.
namespace UnityEngine.UI.Extensions
{
	public class UI_ScrollRectOcclusion : MonoBehaviour
	{
		/// <summary>Takes an item out of the scroll list: its object is destroyed.</summary>
		public void RemoveItem(RectTransform item)
		{
			if (item != null)
				Destroy(item.gameObject);
		}
	}
}
