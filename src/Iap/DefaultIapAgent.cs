/*
 * Agent with no platform, using the base Unity IAP flow unchanged.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace Iap {
    /**IAP預設Agent*/
    public class DefaultIapAgent : BaseIapAgent {
        public DefaultIapAgent() {
            Platform = EIapPlatform.None;
        }
    }
}
