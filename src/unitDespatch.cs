using System;
using System.Collections.Generic;

/// <summary>
/// One despatch mission of the player: where pets are sent for a while to bring back a reward.
/// </summary>
public class unitDespatch
{
    public int DataID;
    /// <summary>The place in the server's list; the despatch screen sorts by it.</summary>
    public int SortIndex;
    public string Name = string.Empty;
    /// <summary>The difficulty, shown as stars.</summary>
    public int Level;
    /// <summary>1 when the reward is doubled.</summary>
    public int DoubleReward;
    /// <summary>0 waiting, 1 under way.</summary>
    public int Status;
    public DateTime FinshTime;
    /// <summary>How long the despatch takes, as shown ("hh:mm:ss").</summary>
    public string ExecutionTime = string.Empty;
    /// <summary>The bonus conditions, each {E_FitType, value}.</summary>
    public List<int[]> Fits = new List<int[]>();
    /// <summary>The characters sent, 0 for an empty place.</summary>
    public List<int> Pets = new List<int>();

    /// <summary>
    /// Reads a despatch of the server: {id, index, name, level, double, status, finish_time,
    /// time (seconds), fits: [[type, value]...], pets: [character ids]}.
    /// </summary>
    public void SetData(JSONObject inJson)
    {
        DataID = inJson.GetIntValue("id");
        SortIndex = inJson.GetIntValue("index");
        Name = inJson.HasField("name") ? inJson["name"].str : string.Empty;
        Level = inJson.GetIntValue("level");
        DoubleReward = inJson.GetIntValue("double");
        Status = inJson.GetIntValue("status");
        FinshTime = inJson.HasField("finish_time") ? Util.DateTimeHelper.GetDateTime(inJson["finish_time"].str) : DateTime.MinValue;
        ExecutionTime = Util.DateTimeHelper.SecondsToTimeString(inJson.GetIntValue("time"));
        Fits = new List<int[]>();
        if (inJson.HasField("fits"))
        {
            JSONObject fits = inJson["fits"];
            for (int i = 0; i < fits.Count; i++)
                Fits.Add(new int[] { fits[i][0].IntNum, fits[i][1].IntNum });
        }
        Pets = new List<int>();
        if (inJson.HasField("pets"))
        {
            JSONObject pets = inJson["pets"];
            for (int i = 0; i < pets.Count; i++)
                Pets.Add(pets[i].IntNum);
        }
    }
}
