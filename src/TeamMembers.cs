/*
 * Spawns and arranges the pets on a base screen. SetTeamMembers fills Members from a team list,
 * AddFriendMember and RemoveFriendMember manage one extra friend pet, and UpdateTotalMembers
 * merges both into TotalMembers. Every frame, UpdateMemberSorting reorders TotalMembers and
 * assigns renderer sorting orders from SortOrderStart. Skin change events refresh the matching
 * member, and toy-related pet events may start random animations. The handlers are registered in
 * Awake and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using UGui;


public class TeamMembers : MonoBehaviour
{
    public PetInBase PetInBasePrefab;
    public List<PetInBase> Members { get; protected set; }
    /// <summary>
    /// Taken from the prefab's local position in Awake and passed to every pet's Inital call as its
    /// start position.
    /// </summary>
    Vector3 DefaultPos;
    public Vector3 DefaultPosition
    {
        get { return DefaultPos; }
    }

    public GameObject CharacterButtonRoot;
    public UIButton UIButtonPrefab;
    public List<UIButton> UiButtons { get; protected set; }
    public GameObject ParentPanel;
    public int SortOrderStart;
    public float updatelayertime = 0.1f;
    public List<PetInBase> TotalMembers { get; protected set; }
    /// <summary>
    /// True while Friend holds a spawned friend pet. It guards RemoveFriendMember and decides
    /// whether SetTeamMembers recreates the friend.
    /// </summary>
    bool bFriendMemberExits = false;

    #region Pet Interactive
    [Header("Pet Interactive")]
    public List<E_Anim> RandomAnim = new List<E_Anim>() {E_Anim.Win, E_Anim.Buff, E_Anim.Win};
    /// <summary>
    /// Passed as inPossibility to MemberPlayRandomAnimation when a toy event arrives.
    /// </summary>
    public int RandomDoAnim = 50;
    #endregion

    private void OnDestroy()
    {
        if (ManagerSave.Player != null)
        {
            ManagerSave.Player.UnRegisterChangeSkinEvent(ReceiveCharacterChangeEvent);
        }
        Util.FrameworkManager.Instance.UnRegisterEvent("PetEventFlag", this);
    }

    void Awake()
    {
        DefaultPos = PetInBasePrefab.transform.localPosition;
        if (ManagerSave.Player != null)
        {
            ManagerSave.Player.RegiesterChangeSkinEvent(ReceiveCharacterChangeEvent);
        }
        Util.FrameworkManager.Instance.RegisterEvent("PetEventFlag", this, ReceivePetInteractiveEvent); ;
    }

    void Update()
    {
		UpdateMemberSorting();
    }

    void UpdateMemberSorting()
    {
        if (TotalMembers == null)
        {
            return;
        }
        int flag = 0;
        if (TotalMembers.Count > 0)
        {
            // A dragged pet sorts after a pet that is not dragged, so it gets the highest order
            // and draws on top. Otherwise, pets with a higher local y come first. A pet at y = 100
            // therefore gets a lower order than one at y = -50 and draws behind it.
            TotalMembers.Sort((PetInBase a, PetInBase b) =>
            {
                if (a.Wander.Draging && !b.Wander.Draging)
                    return 1;
                if (b.Wander.Draging && !a.Wander.Draging)
                    return -1;
                return -1 * a.transform.localPosition.y.CompareTo(b.transform.localPosition.y);
            });
        }
        // Orders are handed out in list order from SortOrderStart, and a member with a MoodIcon
        // takes two slots. With SortOrderStart 10 and members without, with and without an icon,
        // the orders are 10, 11 and 13.
        flag = SortOrderStart;
        for (int i = 0; i < TotalMembers.Count; i++)
        {
            var member = TotalMembers[i];
            var renderer = member.MeshRenderer;
            if (renderer == null)
            {
                continue;
            }
            renderer.gameObject.layer = gameObject.layer;
            var canvas = ParentPanel.GetComponent<Canvas>();
            if (canvas != null)
            {
                renderer.sortingLayerID = canvas.sortingLayerID;
            }
            renderer.sortingOrder = flag;
            member.Resort();
            // Moving each pet to the last sibling in sorted order makes the hierarchy order match
            // the sorting orders.
            member.transform.SetAsLastSibling();
            if (member.MoodIcon == null)
                flag += 1;
            else
                flag += 2;
        }
        // Canvases are rebuilt at once, so the new orders apply this frame.
        Canvas.ForceUpdateCanvases();
    }

    public void AddFriendMember(int inCharacterId, string inFriendName, bool inGet, int cosplayId)
    {
        // Only one friend pet exists at a time, so an existing one is destroyed first.
        if (bFriendMemberExits)
        {
            RemoveFriendMember();
        }

        unitCharacter tempChar = new unitCharacter();
        tempChar.SetData(inCharacterId);
        tempChar.CosplayId = cosplayId;
        Friend = this.gameObject.AddComponentInChildren(PetInBasePrefab);
        Friend.Inital(DefaultPos, tempChar, inFriendName, inGet ? PetInBase.FriendFlag.Reward : PetInBase.FriendFlag.Find);
        bFriendMemberExits = true;
        Friend.name = "PetInBase_Friend_" + tempChar.DataID;
        Friend.ButtonPet.name = "ButtonPet_Friend_" + tempChar.DataID;
        Friend.UpdateSourceLoader();

        UpdateTotalMembers();
    }

    public void RemoveFriendMember()
    {
        if (!bFriendMemberExits)
        {
            return;
        }

        // The pet is deactivated before Destroy because Destroy takes effect only at the end of
        // the frame. Deactivating stops it from showing or updating straight away.
        Friend.transform.gameObject.SetActive(false);
        Destroy(Friend.gameObject);
        Friend = null;
        bFriendMemberExits = false;
		
		UpdateTotalMembers();
    }

    public PetInBase Friend;

    public void SetTeamMembers(List<unitCharacter> inTeam)
    {
        // The method works on a copy, so the caller's list keeps its entries with DataID 0, which
        // are dropped here.
        var team = new List<unitCharacter>(inTeam);
        team.RemoveAll(x => x.DataID == 0);

        int fid = 0;
        int cosplayid = 0;
        string fname = string.Empty;
        bool fget = false;
        // The friend's id, skin, name and reward flag are saved before the members are rebuilt, so
        // the friend can be recreated afterwards with the same data.
        if (bFriendMemberExits && Friend !=null)
        {
            fid = Friend.Character.DataID;
            cosplayid = Friend.Character.CosplayId;
            fname = Friend.FriendNameText.text;
            fget = Friend.IsFriend == PetInBase.FriendFlag.Reward;
        }

        Members = gameObject.GetComponentsInChildren(PetInBasePrefab, team.Count);

        for(int i = 0; i < Members.Count; i++)
        {
            PetInBase member = Members[i];

            unitCharacter m = team[i];
            member.Inital(DefaultPos, m, string.Empty, PetInBase.FriendFlag.NotFriend);
            member.name = "PetInBase_" + m.DataID;
            member.ButtonPet.name = "ButtonPet_" + m.DataID;
            member.UpdateSourceLoader();

			var tutorial = Util.FrameworkManager.GetFramework<TutorialManager>();
			// Until the main tutorial is finished, every member stops wandering, and the member
			// with DataID 11001 is placed at a fixed position.
			if (!tutorial.IsTutorialFinished(E_TutorialFlag.Main))
			{
				if(m.DataID == 11001)
				{
					member.transform.localPosition = new Vector3(295, -243, 0);
				}
				member.Wander.SetStopWander(true);
			}
		}

        // Clearing Friend and the flag first makes AddFriendMember skip RemoveFriendMember.
        // AddFriendMember then spawns the friend and rebuilds TotalMembers itself, which is why
        // only the else branch calls UpdateTotalMembers.
        if (bFriendMemberExits && fid > 0)
        {
            Friend = null;
            bFriendMemberExits = false;
            AddFriendMember(fid, fname, fget, cosplayid);
        }
        else
        {
            UpdateTotalMembers();
        }
    }

    public void UpdateTotalMembers()
    {
        // Friend is added last and stays last until the next sort in UpdateMemberSorting.
        TotalMembers = new List<PetInBase>(Members);
        if (Friend != null)
            TotalMembers.Add(Friend);
    }

    public void SetStopWander(bool inOnOff)
    {
        // This affects Members only, not the friend pet.
        foreach (var member in Members)
        {
            member.Wander.SetStopWander(inOnOff);
        }
    }

    void ReceiveCharacterChangeEvent(int inCharacterId)
    {
        if (Members == null)
            return;
        // Only the first member with that character id is refreshed, and the friend pet is not
        // searched.
        var find = Members.Find(x => x.Character.DataID == inCharacterId);
        if (find != null)
        {
            find.UpdateSourceLoader();
        }
    }

    void ReceivePetInteractiveEvent(string inEvent, object inData)
    {
        if (inEvent != "PetEventFlag")
            return;

        // inData must be a boxed int, which is converted to ePetAction.
        ePetAction flag = (ePetAction)((int)inData);
        switch (flag)
        {
            // Only these four toy actions start animations; every other action is ignored.
            case ePetAction.ToyPlace:
            case ePetAction.GetToyAward:
            case ePetAction.GetToyCoin:
            case ePetAction.GetToyFeed:
                MemberPlayRandomAnimation(RandomAnim, RandomDoAnim);
                break;
            default:
                break;
        }
    }

    public void MemberPlayAnimation(E_Anim inAnim)
    {
        if (Members == null)
            return;
        for (int i = 0; i < Members.Count; ++i)
        {
            Members[i].Wander.PlaySpecifyAnimation(inAnim, 1f);
        }
    }

    public void MemberPlayRandomAnimation(List<E_Anim> inList, int inPossibility = 100)
    {
        if (Members == null || inList == null || inList.Count == 0)
            return;
        // Each member is tested separately with RandomRange100(inPossibility). A member that
        // passes gets an entry picked uniformly from inList, and the integer Random.Range excludes
        // its upper bound, so every index can be picked. With the default list, Win is twice as
        // likely as Buff. The second argument varies between 0.9 and 1.1 per member.
        for (int i = 0; i < Members.Count; ++i)
        {
            if (!ZalviMex.BattleHelper.RandomRange100(inPossibility))
                continue;
            Members[i].Wander.PlaySpecifyAnimation(inList[UnityEngine.Random.Range(0, inList.Count)], UnityEngine.Random.Range(0.9f, 1.1f));
        }
    }
}
