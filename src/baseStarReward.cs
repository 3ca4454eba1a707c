/*
 * Holds one star reward: id, name, CharterIndex, the star count and a list of gifts; Init resets
 * all of these to empty values.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class baseStarReward
{
	public int ID;
	public string Name;
	public int CharterIndex;
	public int StarCount;
	public List<baseGift> Gifts;

	public baseStarReward()
	{
	}

	public void Init()
	{
		ID = 0;
		Name = string.Empty;
		CharterIndex = 0;
		StarCount = 0;
		Gifts = new List<baseGift>();
	}
}

public class unitStarReward
{
}
