/*
 * Declares Init and RequestShopItemUse, which takes an item id, a target character, a toy place
 * and a result callback.
 */
using UnityEngine;

public class ConnectShopItem : MonoBehaviour {
	public void Init(){
	}
	#region
	public void RequestShopItemUse(int inItemId, unitCharacter inTarget, int inToyPlace, System.Action<bool, ZalviMex.NetworkData.ResponseShoptItemUse> inCallback){
	}
	#endregion
}
