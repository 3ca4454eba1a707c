/*
 * Holds one player-picture editor record, with its ID, icon and optional event id. Through
 * IEditorData it copies, clones and names itself. It also reads and writes a semicolon-separated
 * line in the order Id, Icon, EventId. Its localization hooks do nothing.
 */
using System;

[Serializable]
public class unitPlayerPicture : IEditorData
{
	public int ID;
	public string Icon;
	public int EventId;
	
	public unitPlayerPicture()
	{
		Reset();
	}

	/// <summary>
	/// The explicit interface method hands back the typed Clone, so editor code gets a full copy
	/// through SetData.
	/// </summary>
	IEditorData IEditorData.Clone()
	{
		return this.Clone();
	}

	#region IEditorData Members

	/// <summary>
	/// Only ID is cleared here. Icon and EventId keep their values.
	/// </summary>
	public void Reset()
	{
		ID = 0;
	}

	public void SetData(unitPlayerPicture inOther)
	{
		ID = inOther.ID;
		Icon = inOther.Icon;
		EventId = inOther.EventId;
	}

	public unitPlayerPicture Clone()
	{
		unitPlayerPicture tData = new unitPlayerPicture();
		tData.SetData(this);
		return tData;
	}

	public int DataEditorId()
	{
		return ID;
	}

	public string DataEditorName()
	{
		// An EventId of 0 gives an empty name. Any other id is placed into the labelled event
		// format.
		return string.Format(EventId == 0 ? string.Empty : "事件{0}", EventId);
	}
	
	public void SetData(IEditorData inOther)
	{
		this.SetData((unitPlayerPicture)inOther);
	}

	/// <summary>
	/// Fields are read in the order WriteCsvLine writes them. An id that does not parse becomes 0,
	/// and a missing icon becomes an empty string.
	/// </summary>
	public void ReadCsvLine(string inLine)
	{
		string dataString = string.Empty;
		dataString = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
		int dataID;
		ID = int.TryParse(dataString, out dataID) ? dataID : 0;
		dataString = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
		Icon = string.IsNullOrEmpty(dataString) ? string.Empty : dataString;
		dataString = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
		EventId = int.TryParse(dataString, out dataID) ? dataID : 0;
	}

	public string WriteCsvTitle()
	{
		string tOutLine = string.Empty;
		tOutLine += "Id;";
		tOutLine += "Icon;";
		tOutLine += "EventId;";
		return tOutLine;
	}

	/// <summary>
	/// Each field is followed by a semicolon, in the same order as the WriteCsvTitle columns. For
	/// example, ID 3, Icon "a" and EventId 0 give "3;a;0;".
	/// </summary>
	public string WriteCsvLine()
	{
		string tOutLine = string.Empty;
		tOutLine += string.Format("{0};", ID);
		tOutLine += string.Format("{0};", Icon);
		tOutLine += string.Format("{0};", EventId);
		return tOutLine;
	}
	
	public void ReadCsvLineLocalize(EditorLocalizeData inLocalizeDatas)
	{
	}
	
	public void WriteCsvLineLocalize(ref System.Collections.Generic.Dictionary<string,baseLocalMessage> outLocalizeDatas)
	{
	}
	#endregion
}
