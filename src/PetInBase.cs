using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pet walking in the base (or a friend's pet visiting it): its character, model, chat bubble
/// and name.
/// </summary>
public class PetInBase : MonoBehaviour
{
    /// <summary>Whether the pet is the player's own, a friend's found pet or a friend's pet bringing a reward.</summary>
    public enum FriendFlag
    {
        NotFriend,
        Find,
        Reward,
    }

    public Button ButtonPet;
    public MeshRenderer MeshRenderer;
    /// <summary>The mood icon drawn over the pet; null when the pet has none.</summary>
    public Renderer MoodIcon;
    public Text FriendNameText;
    public PetChatScript PetChat;
    public PetWanderScript Wander;

    public unitCharacter Character { get; protected set; }
    public FriendFlag IsFriend { get; protected set; }

    public void Inital(Vector3 inPosition, unitCharacter inCharacter, string inFriendName, FriendFlag inFlag)
    {
        Character = inCharacter;
        IsFriend = inFlag;
        SetPosition(inPosition);
        if (FriendNameText != null)
        {
            FriendNameText.text = inFriendName;
            FriendNameText.gameObject.SetActive(inFlag != FriendFlag.NotFriend);
        }
    }

    public void SetPosition(Vector3 inPosition)
    {
        transform.localPosition = inPosition;
    }

    /// <summary>Loads the pet's model, in its cosplay when it wears one.</summary>
    public void UpdateSourceLoader()
    {
        SourceLoader loader = GetComponent<SourceLoader>();
        if (loader == null || Character == null)
            return;
        ArtSources source = ZalviMex.unitCharacterHelper.CosplayArtSource(Character);
        loader.SetLoader(SourceLoader.E_SourceType.SpineData, source.Module.SpineName, source.Module.SkinName);
    }

    /// <summary>Puts the chat bubble and the mood icon just above the pet's model.</summary>
    public void Resort()
    {
        if (MeshRenderer == null)
            return;
        if (PetChat != null)
            PetChat.Resort(MeshRenderer);
        if (MoodIcon != null)
        {
            MoodIcon.sortingLayerID = MeshRenderer.sortingLayerID;
            MoodIcon.sortingOrder = MeshRenderer.sortingOrder + 1;
        }
    }

    /// <summary>The chat ends: the bubble is hidden.</summary>
    public void ReceiveExitChat()
    {
        if (PetChat != null)
            PetChat.HideChat();
    }
}
