/*
 * Shows one evolution cost: the icon, name and stars of an item or material, plus a cost/owned
 * count. Refresh looks the gift up by its kind and id, loads its sprite asynchronously into
 * ImageIcon, and colours the cost red when it exceeds the owned amount and green otherwise. Any
 * other kind hides every part.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class EquipEvolutionMaterialUI : MonoBehaviour
    {
        public Image ImageIcon;
        public Text TextName;
        public Text TextCount;
        public StarUI StarUi;
        public baseGift Data;

        public void Refresh(baseGift inData)
        {
            Data = inData;
            var tOWner = Data.OwnerCount;
            var tCost = Data.GiftCount;
            var tOwnerKind = Data.GiftKind;
            var tGirtNum = Data.GiftID;
            var tStar = 0;
            string tName;

            // All parts are shown first, so an entry hidden earlier by an unsupported kind appears
            // again.
            UIHelper.SetActive(ImageIcon, true);
            UIHelper.SetActive(TextCount, true);
            UIHelper.SetActive(StarUi, true);
            UIHelper.SetActive(TextName, true);

            switch (tOwnerKind)
            {
                case E_OwnerKind.Item:
                    var tItem = ManagerData.GameData.GetItem(tGirtNum);
                    tStar = tItem.Star;
                    tName = tItem.Name;
                    ManagerBundle.GameBundle
                        .GetSpriteAsync(tItem.IconID,
                            E_BundleKind.Icon_Items, ImageIcon);
                    break;

                case E_OwnerKind.Material:
                    var tMaterial = ManagerData.GameData.GetMaterial(tGirtNum);
                    tStar = tMaterial.Star;
                    tName = tMaterial.Name;
                    ManagerBundle.GameBundle
                        .GetSpriteAsync(tMaterial.IconID,
                            E_BundleKind.Icon_Materials, ImageIcon);
                    break;

                // Returns before the text is set, so tName is only read after the Item or Material
                // case has assigned it.
                default:
                    UIHelper.SetActive(ImageIcon, false);
                    UIHelper.SetActive(TextCount, false);
                    UIHelper.SetActive(StarUi, false);
                    UIHelper.SetActive(TextName, false);
                    return;
            }

            // Example: a cost of 5 with 3 owned uses TextRed; a cost of 3 with 3 owned uses
            // TextGreen.
            var tColor = ZalviMex.ColorSetting.Instance
                .GetTextColor(tCost > tOWner ? "TextRed" : "TextGreen");

            var tColorHex = ZalviMex.ColorSetting.ColorToHex(tColor);
            UIHelper.SetText(TextName, tName);
            // The result is rich text: the cost is wrapped in a colour tag built from ColorToHex,
            // followed by "/" and the owned count.
            UIHelper.SetText(TextCount,
                "<color=#" + tColorHex + ">" + tCost + "</color>" + "/" + tOWner);

            if (StarUi != null)
                StarUi.SetStar(tStar);
        }
    }
}
