/*
 * Holds a skill's hint-name message, the prefab names for its loop, promote and reduce effects,
 * and a spawn position. Init clears the prefabs and position, and KeyHintName builds the Id-based
 * localize key.
 */
using UnityEngine;
using Util;
using ZalviMex;

[System.Serializable]
public struct SkillSettingData
{
	public const string LocalizeKeyHintName = "{0}_HintName";

	public baseLocalMessage LocalizeHintName;

	public int Id;
	public string PrefabLoop;
	public string PrefabPromote;
	public string PrefabReduce;
	public ZalviMex.eEffectSpawnPos eSpawnPos;


	public string KeyHintName { get { return string.Format(LocalizeKeyHintName, Id); } }

	public string HintName { get { return LocalizeHintName.GetMessage(); } }

	public void Init()
	{
		PrefabLoop = PrefabPromote = PrefabReduce = string.Empty;
		eSpawnPos = eEffectSpawnPos.None;
	}
}
