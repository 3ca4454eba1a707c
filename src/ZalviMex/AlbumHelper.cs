/*
 * Collects album and bonding rules over the player's save and the game data tables. One group
 * picks random characters for display, counts albums whose team members all pass the player's
 * character check and whose combo prize is unclaimed, and pushes that count to the main panel and
 * the album panel. Another group sums TeamAbility stats for a character, either from reached tiers
 * or from saved bonding entries. The last group turns reward or battle-end results into
 * BondingCheckData of old and new levels per character, then into AlbumBondingInfo entries for
 * tiers whose level limit was crossed, which ShowBondingActivePanel displays.
 */
using System.Collections.Generic;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    public static class AlbumHelper
    {
        /// <summary>
        /// Prefers a random id from the player's new characters, then a random DataID from the
        /// player's character list, and returns 0 when both are empty. UnityEngine.Random.Range
        /// with ints excludes the upper bound, so the index stays within the list.
        /// </summary>
        public static int GetPetCharacter()
        {
            List<int> newCharacters = ManagerSave.Player.NewCharacters;
            if (newCharacters.Count > 0)
            {
                return newCharacters[UnityEngine.Random.Range(0, newCharacters.Count)];
            }
            List<unitCharacter> characters = ManagerSave.Player.Characters;
            if (characters.Count > 0)
            {
                return characters[UnityEngine.Random.Range(0, characters.Count)].DataID;
            }
            return 0;
        }

        /// <summary>
        /// Picks a random CharID among icons whose IsExist is true, and returns 0 when none qualify
        /// or the list is empty.
        /// </summary>
        public static int GetEnemyCharacter(List<UGui.AlbumComboIcon> inList)
        {
            List<int> temp = new List<int>();
            for (int i = 0; i < inList.Count; ++i)
            {
                if (inList[i].IsExist)
                {
                    temp.Add(inList[i].CharID);
                }
            }
            if (temp.Count > 0)
            {
                return temp[UnityEngine.Random.Range(0, temp.Count)];
            }
            return 0;
        }

        public static bool IsEnemyUnlock(int inUnlockFlag)
        {
            // A flag of 0 means the enemy needs no event and is always unlocked.
            return inUnlockFlag == 0 ? true : ManagerSave.Flags.ChcekEvent(inUnlockFlag);
        }

        public static bool IsCompleteAndMayGetPrize(baseAlbumTeam inData)
        {
            int haveHumanCount = 0;
            for (int i = 0; i < inData.TeamList.Count; ++i)
            {
                if (ManagerSave.Player.CheckCharacter(inData.TeamList[i]))
                {
                    ++haveHumanCount;
                }
            }
            // An empty TeamList counts as a team of one, so with zero passing members it is never
            // complete. For example, team [4, 9, 12] where only 4 and 12 pass the player check
            // gives 2 of 3, so no prize; all three passing and no Combo flag for the album's ID
            // gives true.
            int CharCount = inData.TeamList.Count > 0 ? inData.TeamList.Count : 1;
            bool isComplete = (haveHumanCount == CharCount && haveHumanCount > 0);
            bool HadGet = ManagerSave.Flags.HasAlbumFlag(eAlbumType.Combo, inData.ID);
            bool mayGetPrize = isComplete && (HadGet == false);
            return mayGetPrize;
        }

        public static void RefreshAlbumNew()
        {
            int count = GetMayGetPrizeCount();
            // Either panel may be absent, and each is refreshed only when found. The main panel
            // gets the number, while the album panel only learns whether it is above zero.
            UGui.MainGameBasePanel basePanel = UnityEngine.Object.FindObjectOfType<UGui.MainGameBasePanel>();
            if (basePanel != null)
            {
                basePanel.RefreshAlbumNew(count);
            }
            AlbumPanel albumPanel = UGui.CanvasControl.Instance.FindPanel<AlbumPanel>();
            if (albumPanel != null)
            {
                albumPanel.RenewTeamCombo(count > 0);
            }
        }

        public static int GetMayGetPrizeCount()
        {
            int mayGetPrizeCount = 0;
            List<baseAlbumTeam> teamList = ManagerData.GameData.GetAlbumList();
            for (int i = 0; i < teamList.Count; ++i)
            {
                if (IsCompleteAndMayGetPrize(teamList[i]))
                {
                    ++mayGetPrizeCount;
                }
            }
            return mayGetPrizeCount;
        }

        /// <summary>
        /// Sums GetVaildAbility over every album that lists the character and passes
        /// album.CheckCharacter(), which hands the whole TeamList to the player's character check.
        /// Returns an all-zero ability when no album qualifies.
        /// </summary>
        public static TeamAbility GetValidTeamAbility(int inCharacterId)
        {
            TeamAbility ability = new TeamAbility();
            List<baseAlbumTeam> albumList = ManagerData.GameData.GetAlbumList();
            for (int i = 0; i < albumList.Count; ++i)
            {
                baseAlbumTeam album = albumList[i];
                if (false == album.TeamList.Exists(x => x == inCharacterId))
                {
                    continue;
                }
                if (false == album.CheckCharacter())
                {
                    continue;
                }
                ability += album.GetVaildAbility();
            }
            return ability;
        }

        public static int GetVaildTeamAbilityHp(int inCharacter)
        {
            // Each of these three wrappers rescans all albums, so reading Hp, Attack and Defence
            // separately costs three full passes.
            return GetValidTeamAbility(inCharacter).Hp;
        }

        public static int GetVaildTeamAbilityAttack(int inCharacter)
        {
            return GetValidTeamAbility(inCharacter).Attack;
        }

        public static int GetVaildTeamAbilityDefence(int inCharacter)
        {
            return GetValidTeamAbility(inCharacter).Defence;
        }

        public static TeamAbility GetBondingAbility(int inCharacterId, List<AlbumBondingInfo> inList)
        {
            TeamAbility ability = new TeamAbility();
            if (inList == null)
            {
                return ability;
            }
            List<baseAlbumTeam> albumList = ManagerData.GameData.GetAlbumList();
            for (int i = 0; i < inList.Count; ++i)
            {
                // List.Find returns a default baseAlbumTeam when no album matches, whose ID is 0
                // and Enable false, so the next check skips entries pointing at unknown albums.
                baseAlbumTeam album = albumList.Find(x => x.ID == inList[i].AlbumID);
                if (album.ID == 0 || album.Enable == false)
                {
                    continue;
                }
                if (false == album.CheckCharacter(inCharacterId))
                {
                    continue;
                }
                // GetAbilityByIndex adds every tier from 0 through AbilityIndex, so index 2 adds
                // tiers 0, 1 and 2. Here the character only has to be listed in the team; levels
                // are not checked.
                ability += album.GetAbilityByIndex(inList[i].AbilityIndex);
            }
            return ability;
        }

        public static int GetBondingAbilityHp(int inCharacterId, List<AlbumBondingInfo> inList)
        {
            // Repeats GetBondingAbility's own null check, giving 0 without building an ability.
            if (inList == null)
            {
                return 0;
            }
            return GetBondingAbility(inCharacterId, inList).Hp;
        }

        public static int GetBondingAbilityAttack(int inCharacterId, List<AlbumBondingInfo> inList)
        {
            if (inList == null)
            {
                return 0;
            }
            return GetBondingAbility(inCharacterId, inList).Attack;
        }

        public static int GetBondingAbilityDefence(int inCharacterId, List<AlbumBondingInfo> inList)
        {
            if (inList == null)
            {
                return 0;
            }
            return GetBondingAbility(inCharacterId, inList).Defence;
        }

        public static BondingCheckData CreateBondingCheckData(RewardData inData)
        {
            BondingCheckData data = new BondingCheckData();
            // Returns an empty check when both lists are null, or when both exist and are empty.
            // Other mixes, such as one null and one empty, go on to seed AllCharacter but leave
            // UpdateCharacter empty.
            if (inData.characters == null && inData.characters_exp == null)
            {
                return data;
            }
            if (inData.characters != null && inData.characters.Count == 0 &&
                inData.characters_exp != null && inData.characters_exp.Count == 0)
            {
                return data;
            }
            // Every non-null character in the player's list is seeded with its saved Level as both
            // old and new. This way, team members untouched by the reward still count as present
            // and at their current level.
            List<unitCharacter> allChar = ManagerSave.Player.Characters;
            for (int i = 0; i < allChar.Count; ++i)
            {
                unitCharacter itsCharacter = allChar[i];
                if (itsCharacter != null)
                {
                    data.AllCharacter.Add(new CharacterLevelInfo()
                    {
                        ID = itsCharacter.DataID,
                        OldLevel = itsCharacter.Level,
                        NewLevel = itsCharacter.Level,
                    });
                }
            }
            if (inData.characters != null)
            {
                for (int i = 0; i < inData.characters.Count; ++i)
                {
                    CharacterData itsChar = inData.characters[i];
                    CharacterLevelInfo existItem = data.AllCharacter.Find(x => x.ID == itsChar.character_id);
                    if (existItem != null)
                    {
                        // An OldLevel of -1 marks the character as having no earlier level in this
                        // check, so IsActiveBonding treats every tier with LvLimit 0 or more, up
                        // to NewLevel, as newly crossed.
                        existItem.OldLevel = -1;
                        existItem.NewLevel = itsChar.character_level;
                    }
                    else
                    {
                        data.AllCharacter.Add(new CharacterLevelInfo()
                        {
                            ID = itsChar.character_id,
                            OldLevel = -1,
                            NewLevel = itsChar.character_level,
                        });
                    }
                    data.UpdateCharacter.Add(itsChar.character_id);
                }
            }
            // This pass runs after the characters pass, so for an id in both lists the OldLevel
            // and NewLevel from the exp data win, and the id appears twice in UpdateCharacter.
            if (inData.characters_exp != null)
            {
                for (int i = 0; i < inData.characters_exp.Count; ++i)
                {
                    CharacterExpData itsChar = inData.characters_exp[i];
                    CharacterLevelInfo existItem = data.AllCharacter.Find(x => x.ID == itsChar.character_id);
                    if (existItem != null)
                    {
                        existItem.OldLevel = itsChar.OldLevel;
                        existItem.NewLevel = itsChar.NewLevel;
                    }
                    else
                    {
                        // Characters missing from AllCharacter take -1 and character_level rather
                        // than the exp record's OldLevel and NewLevel.
                        data.AllCharacter.Add(new CharacterLevelInfo()
                        {
                            ID = itsChar.character_id,
                            OldLevel = -1 ,
                            NewLevel = itsChar.character_level,
                        });
                    }
                    data.UpdateCharacter.Add(itsChar.character_id);
                }
            }
            return data;
        }

        public static BondingCheckData CreateBondingCheckData(List<BattleEndCharacterData> inData)
        {
            BondingCheckData data = new BondingCheckData();
            if (inData == null || inData.Count == 0)
            {
                return data;
            }
            // OldLevel is taken from the save at call time. If the save already holds the
            // battle-end level, old equals new and CreateBondingInfo skips the character. For
            // example, saved Level 9 and battle-end level 11 gives old 9 and new 11.
            List<unitCharacter> allChar = ManagerSave.Player.Characters;
            for (int i = 0; i < allChar.Count; ++i)
            {
                unitCharacter itsCharacter = allChar[i];
                if (itsCharacter != null)
                {
                    data.AllCharacter.Add(new CharacterLevelInfo()
                    {
                        ID = itsCharacter.DataID,
                        OldLevel = itsCharacter.Level,
                        NewLevel = itsCharacter.Level,
                    });
                }
            }
            for (int i = 0; i < inData.Count; ++i)
            {
                BattleEndCharacterData itsChar = inData[i];
                CharacterLevelInfo existItem = data.AllCharacter.Find(x => x.ID == itsChar.character_id);
                if (existItem != null)
                {
                    existItem.NewLevel = itsChar.character_level;
                }
                else
                {
                    data.AllCharacter.Add(new CharacterLevelInfo()
                    {
                        ID = itsChar.character_id,
                        OldLevel = -1,
                        NewLevel = itsChar.character_level,
                    });
                }
                data.UpdateCharacter.Add(itsChar.character_id);
            }
            return data;
        }

        public static List<AlbumBondingInfo> CreateBondingInfo(List<BattleEndCharacterData> inData)
        {
            return CreateBondingInfo(CreateBondingCheckData(inData));
        }

        public static List<AlbumBondingInfo> CreateBondingInfo(RewardData inData)
        {
            return CreateBondingInfo(CreateBondingCheckData(inData));
        }

        public static List<AlbumBondingInfo> CreateBondingInfo(BondingCheckData inData)
        {
            List<AlbumBondingInfo> unActiveList = new List<AlbumBondingInfo>();
            if (inData == null || inData.UpdateCharacter == null || inData.AllCharacter == null)
            {
                return unActiveList;
            }
            for (int i = 0; i < inData.UpdateCharacter.Count; ++i)
            {
                int newCharId = inData.UpdateCharacter[i];
                CharacterLevelInfo newCharInfo = inData.AllCharacter.Find(x => x.ID == newCharId);
                // Only characters whose NewLevel is above OldLevel go on. For each, albums listing
                // it are skipped when they have no tiers, no team, or a member missing from
                // AllCharacter.
                if (newCharInfo == null || newCharInfo.OldLevel >= newCharInfo.NewLevel)
                {
                    continue;
                }
                List<baseAlbumTeam> albumList = ManagerData.GameData.GetAlbumListByCharacterID(newCharId);
                for (int album_i = 0; album_i < albumList.Count; ++album_i)
                {
                    baseAlbumTeam album = albumList[album_i];
                    List<TeamAbility> itsAlbumAbility = album.AbilityList;
                    List<int> itsAlbumTeam = album.TeamList;
                    if (itsAlbumAbility.Count == 0 || itsAlbumTeam.Count == 0)
                    {
                        continue;
                    }
                    if (false == album.CheckCharacter(inData))
                    {
                        continue;
                    }
                    // Each tier becomes one entry when the update crossed its LvLimit, checked
                    // once per album ID and tier index across all characters. For example, with
                    // team [3, 8] and tiers at 10 and 20, character 3 going from 9 to 12 and
                    // character 8 at 15 adds tier 0 but not tier 1, since 12 is below 20.
                    for (int ability_i = 0; ability_i < itsAlbumAbility.Count; ++ability_i)
                    {
                        TeamAbility nowAbility = itsAlbumAbility[ability_i];
                        bool active = IsActiveBonding(itsAlbumTeam, newCharId, inData.AllCharacter, nowAbility.LvLimit);
                        bool isAddedInList = unActiveList.Exists(x => x.AlbumID == album.ID && x.AbilityIndex == ability_i);
                        if (active && isAddedInList == false)
                        {
                            // Only id and effect_index are filled, so kind stays 0.
                            unActiveList.Add(new AlbumBondingInfo()
                            {
                                id = album.ID,
                                effect_index = ability_i,
                            });
                        }
                    }
                }
            }
            return unActiveList;
        }

        /// <summary>
        /// Every team member must have an entry in allChar, or the result is false. The target must
        /// cross inLimit in this update, while the others only need NewLevel at or above it. An
        /// empty team returns false.
        /// </summary>
        public static bool IsActiveBonding(List<int> teamList, int targetChar, List<CharacterLevelInfo> allChar, int inLimit)
        {
            bool Active = false;
            for (int index = 0; index < teamList.Count; ++index)
            {
                int nowId = teamList[index];
                CharacterLevelInfo itsCharInfo = allChar.Find(x => x.ID == nowId);
                if (itsCharInfo == null)
                {
                    Active = false;
                    break;
                }
                if (nowId == targetChar)
                {
                    Active = IsActiveBonding(inLimit, itsCharInfo.OldLevel, itsCharInfo.NewLevel);
                }
                else
                {
                    Active = itsCharInfo.NewLevel >= inLimit;
                }
                if (Active == false)
                {
                    break;
                }
            }
            return Active;
        }

        public static bool IsActiveBonding(int inLimit, int oldLevel, int newLevel)
        {
            // Checks for a crossing: with limit 10, old 9 and new 10 gives true, while old 10 and
            // new 12 gives false because the tier was already reached.
            return oldLevel < inLimit && newLevel >= inLimit;
        }

        public static bool ShowBondingActivePanel(List<AlbumBondingInfo> inList, System.Action inCallback = null)
        {
            // With nothing to show, the callback runs at once and false is returned; otherwise the
            // callback is handed to the panel and true is returned.
            if (inList == null || inList.Count == 0)
            {
                if (inCallback != null)
                {
                    inCallback();
                }
                return false;
            }
            UGui.AlbumBondingActivePanel panel = UGui.CanvasControl.Instance.ShowPanel<UGui.AlbumBondingActivePanel>("UGuiPrefabs/AlbumBondingActivePanel");
            if (panel != null)
            {
                panel.Refresh(inList, inCallback);
            }
            return true;
        }
    }

    /// <summary>
    /// Serialized with lowercase fields, while the properties give typed read access, with Kind
    /// casting kind to eAlbumType.
    /// </summary>
    [System.Serializable]
    public class AlbumBondingInfo
    {
        public int kind;
        public int id;
        public int effect_index;

        public eAlbumType Kind
        {
            get { return (eAlbumType)kind; }
        }

        public int AlbumID
        {
            get { return id; }
        }

        public int AbilityIndex
        {
            get { return effect_index; }
        }
    }

    /// <summary>
    /// Holds the old and new level of one character for a bonding check; OldLevel -1 means it had
    /// no level before the update.
    /// </summary>
    public class CharacterLevelInfo
    {
        public int ID;
        public int OldLevel;
        public int NewLevel;
    }

    public class BondingCheckData
    {
        public List<CharacterLevelInfo> AllCharacter;
        public List<int> UpdateCharacter;

        /// <summary>
        /// Both lists are created here, so a new instance never holds null lists.
        /// </summary>
        public BondingCheckData()
        {
            AllCharacter = new List<CharacterLevelInfo>();
            UpdateCharacter = new List<int>();
        }

        /// <summary>
        /// Runs a linear search on ID, and CheckCharacter(BondingCheckData) calls it once per team
        /// member.
        /// </summary>
        public bool Exist(int inCharacterId)
        {
            return AllCharacter.Exists(x => x.ID == inCharacterId);
        }
    }
}
