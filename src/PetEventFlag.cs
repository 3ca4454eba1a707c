/// <summary>
/// What the player did to a toy in the base, sent as the "PetEventFlag" framework message.
/// </summary>
public enum PetEventFlag
{
    ClickToyPut,
    ClickToyCollect,
}
