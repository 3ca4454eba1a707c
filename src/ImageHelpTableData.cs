/*
 * Holds rows of help-overlay text keyed to an image name. The rows are loaded lazily through
 * TableDataSource, and each row's ten message fields are wrapped into a baseLocalMessage after
 * loading. ImageHelpPanel shows a sprite, looks up the rows for its name and places one Text per
 * row. Init is expected before any MutilDataSource access; otherwise an error is logged, although
 * the source is still returned.
 */
using Util;
using System;
using System.Collections.Generic;
using ZalviMex;
using LitJson;
using UGui;

public class ImageHelpTableData
{
    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    private static TableDataSource<ImageHelpTableData> _stMutilDataSource;
    public string ImageName = string.Empty;
    public string Id = string.Empty;
    public int TextPositionX;
    public int TextPositionY;
    public int TextSize;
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

    private baseLocalMessage _localizeMsg;

    public static TableDataSource<ImageHelpTableData> MutilDataSource
    {
        get
        {
            if (!ForceInitialized)
            {
                UnityEngine.Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            if (_stMutilDataSource == null)
            {
                // Rows are keyed by GetKey, and Paser runs on every row when the load callback
                // fires.
                _stMutilDataSource = new TableDataSource<ImageHelpTableData>("ImageHelpTableData", GetKey, delegate(TableDataSource<ImageHelpTableData> inData)
                {
                    Paser(inData.Datas);
                });
            }
            return _stMutilDataSource;
        }
    }

    /// <summary>
    /// MessageKey reads the wrapper built here, so it is usable only after the load callback has
    /// run.
    /// </summary>
    protected static void Paser(List<ImageHelpTableData> inDatas)
    {
        foreach(ImageHelpTableData data in inDatas)
        {
            data._localizeMsg = new baseLocalMessage()
            {
                Msg0 = data.Msg0,
                Msg1 = data.Msg1,
                Msg2 = data.Msg2,
                Msg3 = data.Msg3,
                Msg4 = data.Msg4,
                Msg5 = data.Msg5,
                Msg6 = data.Msg6,
                Msg7 = data.Msg7,
                Msg8 = data.Msg8,
                Msg9 = data.Msg9,
            };
        }
    }

    public static bool ForceInitialized { get; protected set; }

    public static void Init()
    {
        ForceInitialized = true;
        // Reading the property creates the source; the flag is set first so the error is not
        // logged.
        var source = MutilDataSource;
    }

    public static List<ImageHelpTableData> GetDataSourceByImageName(string inName)
    {
        // Returns every row with that image name, or an empty list if none match.
        return MutilDataSource.Datas.FindAll(x => x.ImageName == inName);
    }

    public static string GetKey(ImageHelpTableData inData)
    {
        // Plain concatenation with no separator: ImageName "map" and Id "1" give "map1".
        return (inData.ImageName + inData.Id);
    }

    public string MessageKey
    {
        // Returns whatever GetMessage picks, and CreateText uses that as the displayed text.
        get { return _localizeMsg.GetMessage(); }
    }
}

public class ImageHelpPanel : BaseUiPanel
{
    public const string Name = "UGuiPrefabs/ImageHelpPanel";
    public UnityEngine.UI.Text TextPrefab;
    public UnityEngine.GameObject TextList;
    public UnityEngine.UI.Image BackgroundImage;
    List<UnityEngine.UI.Text> TextInfos = new List<UnityEngine.UI.Text>();
    List<ImageHelpTableData> dataList = new List<ImageHelpTableData>();

    private void Init()
    {
        dataList.Clear();
        var texts = TextList.GetComponentsInChildren<UnityEngine.UI.Text>(TextPrefab, 0);
    }

    /// <summary>
    /// The sprite's name is the table lookup key. The background is always replaced, but with no
    /// matching rows the previous dataList and texts stay.
    /// </summary>
    public void Refresh(UnityEngine.Sprite inSpriteName)
    {
        BackgroundImage.sprite = inSpriteName;
        List<ImageHelpTableData> dataResult = ImageHelpTableData.GetDataSourceByImageName(inSpriteName.name);
        if (dataResult.Count > 0)
        {
            dataList = dataResult;
            ShowPanel();
        }
    }

    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ClosePanel();
    }

    public void ShowPanel()
    {
        CreateText();
    }

    public void CreateText()
    {
        if (dataList.Count == 0)
        {
            return;
        }

        // The loop below indexes dataList with the same i, so this list must not be longer than
        // dataList.
        TextInfos = TextList.GetComponentsInChildren<UnityEngine.UI.Text>(TextPrefab, dataList.Count);

        for (int i = 0; i < TextInfos.Count; i++)
        {
            var text = TextInfos[i];
            text.SetText(dataList[i].MessageKey);
            // Position and font size come straight from the table row, in local units.
            text.transform.localPosition = new UnityEngine.Vector2(dataList[i].TextPositionX, dataList[i].TextPositionY);
            text.fontSize = dataList[i].TextSize;
        }
    }
}
