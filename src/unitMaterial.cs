using System;
using ZalviMex.NetworkData;

/// <summary>
/// A material the player owns and how many.
/// </summary>
[Serializable]
public class unitMaterial
{
    public string UUID = string.Empty;
    public int Count;
    public baseMaterial Info = new baseMaterial();

    /// <summary>
    /// With no Info the id reads as 0.
    /// </summary>
    public int DataID { get { return Info == null ? 0 : Info.ID; } }

    public void Material_SetInfo(int inDataId)
    {
        // An unknown id gives a blank material, so DataID then reads 0, not inDataId.
        Info = ManagerData.GameData.GetMaterial(inDataId) ?? new baseMaterial();
    }

    public void SetData(MaterialData inData)
    {
        Material_SetInfo(inData.material_id);
        UUID = inData.material_uuid;
        Count = inData.material_count;
    }
}
