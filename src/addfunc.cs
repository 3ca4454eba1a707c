/*
 * _baseAddFunc loads a data record by ID through Sys_Data and keeps it, exposing its baseValue,
 * chances and buff fields as properties. _baseInfo holds the identifiers and builds a combined
 * display name.
 */
using System;
using LitJson;//新的json 
using UnityEngine;

public class _baseAddFunc
{
	private JSONObject _base = new JSONObject();

	public _baseInfo AddFuncInfo{ set; get; }

	public E_AddFuncType FuncType{ set; get; }

	public DateTime JoinTime{ set; get; }

	/// <summary>
	/// If no record matches, this returns after resetting AddFuncInfo, so DataID stays unset and
	/// the properties still read the previously stored record.
	/// </summary>
	public void NewAddFunc(string _DataID)
	{
		AddFuncInfo = new _baseInfo();
		AddFuncInfo.SSID = string.Empty;

		JSONObject _base = Sys_Data.FindOneByID(E_Data.AddFunc, _DataID);
		if (_base == null) return;

		SetAddFunc(_base);

		this._base = _base;
		AddFuncInfo.DataID = _DataID;
		AddFuncInfo.SSID = string.Empty;
	}

	public void SetAddFunc (JSONObject _json)
	{

	}

	public int BaseAtk
	{
		get
		{
			return _base ["baseValue"].IntNum;
		}
	}

	public int Chances
	{
		get
		{
			return _base ["chances"].IntNum;
		}
	}
	public float Buff
	{
		get
		{
			return _base ["buff"].n;
		}
	}



}

public class _baseInfo
{
	public string SSID{ set; get; }

	public string DataID{ set; get; }

	public string Name{ set; get; }

	public string secName{ set; private get; }

	/// <summary>
	/// With secName "Ice" and Name "Bolt" the result is "Ice-Bolt". With secName null or empty it
	/// is just Name. secName's getter is private, so only this property reads it.
	/// </summary>
	public string AllName{
		get{
			string tmp = string.Empty;

			if(string.IsNullOrEmpty(secName))
				tmp = Name;
			else
				tmp = string.Format("{0}{1}{2}",secName,"-",Name);

			return tmp;
		}
	}
}
