/*
 * Serializable record of a skill ID, an OpenLv value and an EnableLeader flag.
 */
using UnityEngine;
using System;

[System.Serializable]
public class unitSkill
{
	public int ID;
	public int OpenLv;
	public bool EnableLeader;
}
