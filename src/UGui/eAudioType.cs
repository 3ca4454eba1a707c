namespace UGui
{
    /// <summary>
    /// UI sound effects; UIAudioHelper plays each from the audio prefab "SFX_UI_&lt;name&gt;".
    /// </summary>
    public enum eAudioType
    {
        /// <summary>
        /// Values count up from 0 in this order; inserting an entry shifts the value of every entry
        /// after it.
        /// </summary>
        Cancel,
        Cat,
        CatchCat,
        CatchDog,
        ChangeScene,
        Decide,
        DI_ToyDedicate,
        DI_ToyRemove,
        Dog,
        Drag,
        Enter,
        EquipUp,
        Light,
        Lottery,
        MissionAccept,
        MissionFinish,
        MissionUpdate,
        MixStart,
        Reward,
        RewardCharacter,
        RewardCharacterFlash,
        Select,
        Talk,
        ToyGoldUp,
        ToyStart,
        TrainHappyCat,
        TrainHappyDog,
        TrainPantCat,
        TrainPantDog,
        Equip,
        MixEnd,
        ToyFly,
    }
}
