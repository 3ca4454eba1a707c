/*
 * Shows a cosplay ability's HP, attack and defence rates as percentage bonuses. For example, an
 * HpRate of 15 displays "+15%".
 */
namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CosplayAbilityUI : MonoBehaviour
    {
        public const string AbilityFormat = "+{0}%";

        public Text HpText;
        public Text AttackText;
        public Text DefenceText;

        protected CosplayAbility Data;

        public void Refresh(CosplayAbility inAbility)
        {
            // inAbility must be non-null, because its rates are read right away.
            this.Data = inAbility;

            UIHelper.SetText(HpText, string.Format(CosplayAbilityUI.AbilityFormat, Data.HpRate));
            UIHelper.SetText(AttackText, string.Format(CosplayAbilityUI.AbilityFormat, Data.AttackRate));
            UIHelper.SetText(DefenceText, string.Format(CosplayAbilityUI.AbilityFormat, Data.DefenceRate));
        }
    }
}
