/*
 * Shows one equipment item. An item counts as present only when it is non-null with a nonzero
 * DataID. All five widgets are shown or hidden together by that test before the icon, level, name,
 * description and property are filled in.
 */
using UnityEngine;

public class EquipmentUI : MonoBehaviour
{
	public EnumIcon PropertyIcon;

	public UnityEngine.UI.Image ImageEquip;

	public UnityEngine.UI.Text TextLevel;

	public UnityEngine.UI.Text TextName;

	public UnityEngine.UI.Text TextDesc;

	public unitEquip Data { get; protected set; }

	public void Refresh(unitEquip inEquip)
	{
		Data = inEquip;
		bool flag = Data != null && Data.DataID != 0;
		PropertyIcon.gameObject.SetActive(flag);
		ImageEquip.gameObject.SetActive(flag);
		TextLevel.gameObject.SetActive(flag);
		TextName.gameObject.SetActive(flag);
		TextDesc.gameObject.SetActive(flag);
		if (flag)
		{
			ManagerBundle.GameBundle.GetSpriteAsync(Data.Icon, E_BundleKind.Icon_Equips, ImageEquip);
			TextLevel.text = "Lv." + Data.Level;
			TextName.text = "[" + Data.Name + "]";
			TextDesc.text = Data.Description;
			PropertyIcon.SetImage((int)Data.Property);
		}
	}
}
