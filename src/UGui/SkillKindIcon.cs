using UnityEngine;

namespace UGui
{
    /// <summary>
    /// An icon for one element (property) the enemies of a battle have, as the hawk report lists
    /// them.
    /// </summary>
    public class SkillKindIcon : MonoBehaviour
    {
        public EnumIcon KindIcon;

        public E_Property Property { get; protected set; }

        public void Refresh(E_Property inProperty)
        {
            Property = inProperty;
            UIHelper.SetEnum(KindIcon, (int)inProperty);
        }
    }
}
