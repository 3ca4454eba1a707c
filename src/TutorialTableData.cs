/*
 * Row of a tutorial table. Each E_TutorialFlag has its own table, loaded from TutorialTableData_
 * plus the flag name and keyed by Id as a string. MutilDataSource builds a TableDataSource for
 * every flag on first access. The callback given to each source runs Paser, which bundles Msg0 to
 * Msg9 into the localized message that MessageKey reads. Init sets ForceInitialized and forces
 * that construction; access before Init logs an error but still proceeds. Static helpers fetch one
 * row, the rows after an id, or a row count.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;

public class TutorialTableData {
	/// <summary>
	/// Null until the first MutilDataSource access, then holds one source for every flag value.
	/// </summary>
	private static Dictionary<E_TutorialFlag, TableDataSource<TutorialTableData>> _stMutilDataSource;

	public int Id;

	public int SaveProgress;

	public string Event = string.Empty;

	public int IntParam;

	public bool AutoHide;

	public bool AutoNext;

	public string MessageAlign = string.Empty;

	public string HighlightAlign = string.Empty;

	public float WaitSec;

	public bool HideDark;

	public bool ByPassButtonDisable;

	public bool FindChildButton;

	public bool HideSourceButton;

	public string GameEvent = string.Empty;

	public string TagName = string.Empty;

	public bool KeepMessageBoard;

	public string Msg0;

	public string Msg1;

	public string Msg2;

	public string Msg3;

	public string Msg4;

	public string Msg5;

	public string Msg6;

	public string Msg7;

	public string Msg8;

	public string Msg9;

	/// <summary>
	/// Reset to 0 for each flag when the sources are built.
	/// </summary>
	private static Dictionary<E_TutorialFlag, int> _lastIds = new Dictionary<E_TutorialFlag, int>();

	private baseLocalMessage _localizeMsg;

	public static string GetTableFileName(E_TutorialFlag inFlag) {
		return "TutorialTableData_" + inFlag;
	}

	public static Dictionary<E_TutorialFlag, TableDataSource<TutorialTableData>> MutilDataSource {
		get {
			if (!ForceInitialized) {
				Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
			}
			if (_stMutilDataSource == null) {
				_stMutilDataSource = new Dictionary<E_TutorialFlag, TableDataSource<TutorialTableData>>();
				E_TutorialFlag[] values = EnumHelper.GetValues<E_TutorialFlag>();
				foreach (E_TutorialFlag key in values) {
					_lastIds[key] = 0;
					// The callback receives the source and runs Paser over all of its rows.
					_stMutilDataSource[key] = new TableDataSource<TutorialTableData>(GetTableFileName(key), GetKey, delegate(TableDataSource<TutorialTableData> inData) {
						Paser(inData.Datas);
					});
				}
			}
			return _stMutilDataSource;
		}
	}

	/// <summary>
	/// MessageKey reads _localizeMsg, so a row that Paser has not processed throws there.
	/// </summary>
	protected static void Paser(List<TutorialTableData> inDatas) {
		foreach (TutorialTableData inData in inDatas) {
			inData._localizeMsg = new baseLocalMessage {
				Msg0 = inData.Msg0,
				Msg1 = inData.Msg1,
				Msg2 = inData.Msg2,
				Msg3 = inData.Msg3,
				Msg4 = inData.Msg4,
				Msg5 = inData.Msg5,
				Msg6 = inData.Msg6,
				Msg7 = inData.Msg7,
				Msg8 = inData.Msg8,
				Msg9 = inData.Msg9
			};
		}
	}

	public static bool ForceInitialized { get; protected set; }

	public static void Init() {
		ForceInitialized = true;
		Dictionary<E_TutorialFlag, TableDataSource<TutorialTableData>> mutilDataSource = MutilDataSource;
	}

	public static TableDataSource<TutorialTableData> GetDataSource(E_TutorialFlag inFlag) {
		return MutilDataSource[inFlag];
	}

	public static string GetKey(TutorialTableData inData) {
		return inData.Id.ToString();
	}

	public static TutorialTableData GetTableData(E_TutorialFlag inFlag, int inId) {
		TutorialTableData value;
		// A missing id leaves value null and returns null; a found row gets its Flag set to
		// inFlag.
		MutilDataSource[inFlag].DataMaps.TryGetValue(inId.ToString(), out value);
		if (value != null) {
			value.Flag = inFlag;
		}
		return value;
	}

	public static List<TutorialTableData> GetTableDatasAfterId(E_TutorialFlag inFlag, int inId) {
		// Keeps rows whose Id is strictly above inId, in table order; ids 1 to 5 with inId 3 give
		// 4 and 5.
		return MutilDataSource[inFlag].Datas.FindAll(delegate(TutorialTableData x) {
			return x.Id > inId;
		});
	}

	public static int GetLastId(E_TutorialFlag inFlag) {
		// This is the row count, which equals the last id only when ids run from 1 to n with no
		// gaps; ids 1, 2, 3 give 3.
		return MutilDataSource[inFlag].Datas.Count;
	}

	public string MessageKey {
		get {
			return _localizeMsg.GetMessage();
		}
	}

	public E_TutorialFlag Flag { get; protected set; }

	public ETutorialAlign TutorialMessageAlign {
		get {
			string messageAlign = MessageAlign;
			// Only Slider and Right are recognized; any other value means Left.
			if (messageAlign == "Slider") {
				return ETutorialAlign.Slider;
			}
			if (messageAlign != "Right") {
				return ETutorialAlign.Left;
			}
			return ETutorialAlign.Right;
		}
	}

	public ETutorialAlign TutorialHighlightAlign {
		get {
			string highlightAlign = HighlightAlign;
			// The highlight defaults the other way: only Left gives Left, and any value other than
			// Slider gives Right.
			if (highlightAlign == "Slider") {
				return ETutorialAlign.Slider;
			}
			if (highlightAlign != "Left") {
				return ETutorialAlign.Right;
			}
			return ETutorialAlign.Left;
		}
	}
}
