/*
 * Holds one purchase-limit snapshot and derives from it whether buying is allowed and how many
 * purchases are left.
 */
using UnityEngine;

public class LimitedStatus
{
	public int BuyCount;
	public int LimitedCount;
	public bool IsLimitedType;

	public bool IsAllowBuy
	{
		get { return !IsLimitedType || BuyCount == 0 || BuyCount < LimitedCount; }
	}

	public int AllowBuyCount
	{
		get { return Mathf.Clamp(LimitedCount - BuyCount, 0, LimitedCount); }
	}
}
