/*
 * Request by ID to summon a character; the response lists destroyed data and rewards.
 */
using System.Collections.Generic;

namespace ZalviMex.NetworkData
{
public class RequestSummonCharacter
{
	public int id;
}

public class ResponseSummonCharacter
{
	public List<DestroyData> destroy;
	public RewardData reward;
}
}
