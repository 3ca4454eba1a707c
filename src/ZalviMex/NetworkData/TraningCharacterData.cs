/*
 * Request and response pairs for training a character and for resetting that training. Each
 * response returns the numeric action, which its Action property exposes as
 * eCharacterTrainingAction. The reset response also returns rewards and a crystal count.
 */
using System;
using System.Collections.Generic;

namespace ZalviMex.NetworkData
{
	public class RequestTrainingCharacter
	{
		public int id;// 角色ID
		public int action;// 訓練動作
	}

	public class ResponseTrainingCharacter
	{
		public List<DestroyData> destroy;// 材料角色的UUID陣列
		public CharacterData character;// 訓練角色
		public int action;// 訓練類型
		public eCharacterTrainingAction Action
		{
			get
			{
				return (eCharacterTrainingAction)action;
			}
		}
	}

	public class RequestTrainingReset
	{
		public int id;// 角色ID
		public int action;// 訓練動作
	}

	public class ResponseTrainingReset
	{
		public RewardData reward;
		public CharacterData character;// 訓練角色
		public int action;// 訓練類型
		public int crystal;// 結晶石
		public eCharacterTrainingAction Action
		{
			get
			{
				return (eCharacterTrainingAction)action;
			}
		}
	}
}
