/*
 * Describes one skill-tree node with its property, cost, prerequisites and localized texts, filled
 * from a JSON object. unitSkilltree holds such a node fetched from game data by id and exposes its
 * description, cost and id.
 */
using UnityEngine;
using System;

[System.Serializable]
public struct baseSkilltree
{
	public const int MaxPreSkillCount = 4;
	public const string LocalizeKeyName = "{0}_Name";
	public const string LocalizeKeyDescription = "{0}_Description";

	public baseLocalMessage LocalizeName;

	public baseLocalMessage LocalizeDescription;

	public int ID;
	public E_Property Property;
	public int MixId;
	public int Cp;
	public int[] PreSkills;
	public bool Enable;
	public int RequestEventID;

	public string KeyName { get { return string.Format(LocalizeKeyName, ID); } }

	public string Name { get { return LocalizeName.GetMessage(); } }

	public string KeyDescription { get { return string.Format(LocalizeKeyDescription, ID); } }

	public string Description { get { return LocalizeDescription.GetMessage(); } }

	/// <summary>
	/// A node from the parameterless Init has ID 0 and so counts as empty.
	/// </summary>
	public bool IsEmpty { get { return ID <= 0; } }

	public void Init()
	{
		ID = 0;
		Property = E_Property.None;
		PreSkills = new int[MaxPreSkillCount];
		MixId = 0;
		Cp = 0;
		Enable = false;
		RequestEventID = 0;
		LocalizeName = new baseLocalMessage();
		LocalizeDescription = new baseLocalMessage();
	}

	public void Init(JSONObject _json)
	{
		// Init runs first so PreSkills exists and the messages are created before the JSON fills
		// them.
		Init();

		ID = _json["ID"].IntNum;
		Property = (E_Property)_json["Property"].IntNum;
		// Only the first three of the MaxPreSkillCount slots are read; the fourth keeps the 0 set
		// by Init.
		for (int i = 0; i < 3; i++)
		{
			PreSkills[i] = _json["PreSkills"][i].IntNum;
		}
		MixId = _json["MixId"].IntNum;
		Cp = _json["Cp"].IntNum;
		Enable = _json["Enable"].b;
		RequestEventID = _json["RequestEventID"].IntNum;
		LocalizeName.Init(_json["LocalizeName"]);
		LocalizeDescription.Init(_json["LocalizeDescription"]);
	}
}

public class unitSkilltree
{
	baseSkilltree Info = new baseSkilltree();

	public string Description { get { return Info.Description; } }
	public int Cp { get { return Info.Cp; } }

	public void SetInfo(JSONObject _json)
	{
		// The server data names the node id skilltree_id.
		Info = ManagerData.GameData.GetSkillTree(_json["skilltree_id"].IntNum);
	}

	public void SetInfo(int dataID)
	{
		Info = ManagerData.GameData.GetSkillTree(dataID);
	}

	public int DataID { get { return Info.ID; } }
}
