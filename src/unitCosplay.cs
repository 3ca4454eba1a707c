using System;
using UnityEngine;

/// <summary>
/// One row of the Cosplay table: a skin that a character can wear.
/// </summary>
[Serializable]
public class unitCosplay
{
    public int ID;
    /// <summary>The character that can wear this skin.</summary>
    public int CharacterId;
    /// <summary>The shop product that sells this skin.</summary>
    public int ShopId;
    public bool Enable;
    public string Name = string.Empty;
    public string Icon = string.Empty;
    public string Picture = string.Empty;
    /// <summary>The spine data file (under ManagerInfo.SDataPath) and the skin in it.</summary>
    public string SpineName = string.Empty;
    public string SkinName = string.Empty;
    public CosplayAbility Ability = new CosplayAbility();

    public SkeletonDataAsset SkeletonData { get { return Resources.Load<SkeletonDataAsset>(ManagerInfo.SDataPath + SpineName); } }
}
