/*
 * A selectable activity icon: OnRefresh loads the activity's icon sprite asynchronously into
 * ImageIcon, and Focus shows or hides a highlight object.
 */
namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ActivityIcon : BaseChildComponent
    {
        public Image ImageIcon;
        public GameObject FocusObj;

        public unitActivity IconData { get { return (unitActivity)Data; } }

        public bool Focus
        {
            get { return UIHelper.GetActive(FocusObj);}
            set { UIHelper.SetActive(FocusObj, value);}
        }

        public override void OnRefresh()
        {
            ManagerBundle.GameBundle.GetSpriteAsync(IconData.IconId, E_BundleKind.Icon_Others, ImageIcon);
        }
    }
}
