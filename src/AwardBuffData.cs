using System;

/// <summary>
/// The buff a character got from using a shop item (ResponseShoptItemUse.character_buff).
/// </summary>
[Serializable]
public class AwardBuffData
{
}
