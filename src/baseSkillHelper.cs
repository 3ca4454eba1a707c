/*
 * Packs a skill's mini-game settings into one JSON object. It always has the three Values,
 * Background, the skill's localized Description and the player's support character. It has
 * StringList and IntList only when those lists hold items.
 */
using UnityEngine;

public static class baseSkillHelper
{
	public static JSONObject GetLittleGameParameter(this baseSkill inGame)
	{
		var json = new JSONObject();

		var jsonValues = new JSONObject(JSONObject.Type.ARRAY);
		jsonValues.Add(inGame.AddFunc.Value1);
		jsonValues.Add(inGame.AddFunc.Value2);
		jsonValues.Add(inGame.AddFunc.Value3);
		json.AddField("Values", jsonValues);

		// Empty lists add no key at all, so games must treat a missing StringList or IntList as
		// empty.
		if(inGame.AddFunc.ParmList.Count > 0)
		{
			var jsonStrings = new JSONObject(JSONObject.Type.ARRAY);
			for(int i = 0; i < inGame.AddFunc.ParmList.Count; ++i)
			{
				jsonStrings.Add(inGame.AddFunc.ParmList[i]);
			}
			json.AddField("StringList", jsonStrings);
		}

		if(inGame.AddFunc.IntList.Count > 0)
		{
			var jsonInts = new JSONObject(JSONObject.Type.ARRAY);
			for(int i = 0; i < inGame.AddFunc.IntList.Count; ++i)
			{
				jsonInts.Add(inGame.AddFunc.IntList[i]);
			}
			json.AddField("IntList", jsonInts);
		}

		json.AddField("Background", inGame.AddFunc.Background);
		json.AddField("Description", inGame.Description);
		// The pet that plays the game (the games read it as CharacterId): the player's support character.
		json.AddField(ZalviMex.LittleGameBase.ParamCharacterKey, ManagerSave.Player.SupportId);


		return json;
	}
}
