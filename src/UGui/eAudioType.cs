namespace UGui
{
    /// <summary>
    /// UI sound effects; UIAudioHelper plays each from the audio prefab "SFX_UI_&lt;name&gt;".
    /// </summary>
    public enum eAudioType
    {
        Cancel,
        Enter,
        EquipUp,
        Reward,
        Select,
    }
}
