/*
 * Loads the banned-word table through Util.TableDataSource, keyed by Id, and masks banned text in
 * strings. The parse callback splits the rows into two lists: multi-character words and
 * single-character entries. ReplaceBannedWord picks one of those lists by input length and
 * replaces every occurrence with localized filter text, using a shared StringBuilder. Init must
 * run first, because it sets the flag that suppresses the error log, creates the source and
 * creates the builder.
 */
using System;
using System.Collections.Generic;

public class BannedWordTableData
{
	/// <summary>
	/// Created lazily on the first DataSource read, and reused afterwards.
	/// </summary>
	protected static Util.TableDataSource<BannedWordTableData> _dataSource;
	
	public int Id;
	public string Word;
	public string Single;

	public static string FilterWord = "****";
	
	public static Util.TableDataSource<BannedWordTableData> DataSource
	{
		get
		{
			if (!ForceInitialized)
				UnityEngine.Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
			if (_dataSource == null)
				_dataSource = new Util.TableDataSource<BannedWordTableData>("BannedWordTableData", GetKey, inData => Parser(inData.Datas));
			return _dataSource;
		}
	}
	
	
	public static bool ForceInitialized { get; protected set;}
	public static void Init()
	{
		// The flag is set before the DataSource read on the next line, so that read does not log
		// the error.
		ForceInitialized = true;
		var dataSource = DataSource;
		MyBuilder = new System.Text.StringBuilder();
	}
	protected static void Parser(List<BannedWordTableData> inDatas)
	{
		BannedWordList = GetWordList(inDatas);
		BannedSingleList = GetSingleList(inDatas);
	}
	
	
	
	
	public static string GetKey(BannedWordTableData inData)
	{
		return inData.Id.ToString();
	}

	public static BannedWordTableData GetTableData(string inId)
	{
		BannedWordTableData bannedWordTableData;
		// Returns null when no row has this key, because TryGetValue leaves the out value at its
		// default.
		DataSource.DataMaps.TryGetValue(inId.ToString(), out bannedWordTableData);
		return bannedWordTableData;
	}
	
	
	/// <summary> 傳回該字是否屬於MOBA關鍵字 </summary>
	public static bool Exists( string inWord )
	{
		// Matches only the Word column, case-sensitive and whole-string, so Single entries never
		// count here.
		return DataSource.Datas.Exists(x => x.Word == inWord);	
	}

	public static List<string> GetWordList(List<BannedWordTableData> inData)
	{
		List<string> outList = new List<string>();
		
		foreach (BannedWordTableData bannedWordTableData in inData)
			if (!string.IsNullOrEmpty(bannedWordTableData.Word))
				outList.Add(bannedWordTableData.Word);
		
		return outList;
	}	
	
	public static List<string> GetSingleList(List<BannedWordTableData> inData)
	{
		List<string> outList = new List<string>();
		foreach (BannedWordTableData bannedWordTableData in inData)
			if (!string.IsNullOrEmpty(bannedWordTableData.Single))
				outList.Add(bannedWordTableData.Single);
		return outList;
	}
	
	/// <summary> 將關鍵字換成**** </summary>
	protected static List<string> BannedWordList;
	protected static List<string> BannedSingleList;
	protected static System.Text.StringBuilder MyBuilder;

	public static string ReplaceBannedWord(string inString)
	{
		if (string.IsNullOrEmpty(inString))
			return string.Empty;
	
		// The builder is shared by every call, so it is cleared before the new text is appended.
		Obrivel.StringHelper.Clear(MyBuilder);

		MyBuilder.Append(inString);
		// The filter text is reloaded from localization on each call, so the static default only
		// holds until the first call.
		BannedWordTableData.FilterWord = LocalizeManager.Instance.GetMessage("FilterBannedWord");
		
		// A one-character input such as "x" is checked only against single entries. Longer input
		// such as "abcd" is checked only against words. Replacements run in list order, so text
		// replaced by an earlier word can change what later words match.
		if (inString.Length == 1)
		{
			for (int i = 0; i < BannedSingleList.Count; i++)
				MyBuilder.Replace(BannedSingleList[i], BannedWordTableData.FilterWord);
		}
		else if (inString.Length > 1)
		{
			for (int i = 0; i < BannedWordList.Count; i++)
				MyBuilder.Replace(BannedWordList[i], BannedWordTableData.FilterWord);
		}
		return MyBuilder.ToString();
	}

}
