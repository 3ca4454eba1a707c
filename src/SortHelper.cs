/*
 * Sorts lists of game objects by reflection, using named sort presets, and remembers each screen's
 * chosen preset and direction in PlayerPrefs. Each SortOption pairs a caption key with an ordered
 * list of member names: the first name is the primary key and the rest break ties. GetSortOptions
 * maps an ESortType to one of the static preset lists. SortUI reads and writes the saved choice
 * through the Get/Set methods and passes the chosen option and direction to its callback, which
 * can feed them to Sort<T>. The OrderBy/ThenBy helpers build the same kind of ordering for
 * BaseChildComponent arrays, keyed on members of each element's Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UGui;
using UnityEngine;

// Sort options
public class SortOption
{
    /// <summary>
    /// Key for the caption; SortUI passes it to LocalizeManager.GetMessage to get the displayed
    /// text.
    /// </summary>
    public string Name = string.Empty;
    /// <summary>
    /// The member names are tried in order: index 0 is the primary key and each later name breaks
    /// ties left by the ones before it. A new SortOption holds one empty name, not an empty array,
    /// so the Length == 0 guard in Sort does not catch it.
    /// </summary>
    public string[] FieldNames = { string.Empty };
}

/// <summary>
/// Only static members. The preset lists are shared instances, so a caller that changes a list
/// returned by GetSortOptions changes it for every later caller.
/// </summary>
public class SortHelper
{
    /// <summary>
    /// Presets for character fragments. Sort&lt;T&gt; matches names exactly and case-sensitively,
    /// so "DataId" here only matches a member spelled that way on the sorted type.
    /// </summary>
    public static List<SortOption> SortCharacterFragment = new List<SortOption>
                                                    {
                                                        new SortOption
                                                            {
                                                                // Primary key Feature, then FragmentCount; DataId
                                                                // breaks any tie that is left.
                                                                Name = "SortFeature",
                                                                FieldNames = new[] { "Feature", "FragmentCount", "DataId" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortFragmentCount",
                                                                FieldNames = new[] { "FragmentCount", "SortJoinType", "DataId" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortJoinType",
                                                                FieldNames = new[] { "SortJoinType","FragmentCount", "DataId" },
                                                            },
                                                    };
    /// <summary>
    /// Presets for characters. Every option ends with DataID, so two characters with equal stats
    /// still get a fixed relative order.
    /// </summary>
    public static List<SortOption> SortCharacters = new List<SortOption> {
                                                        new SortOption
                                                            {
                                                                // Sorts by Level, and by DataID when levels are
                                                                // equal.
                                                                Name = "SortLevel",
                                                                FieldNames = new[] { "Level", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortAtk",
                                                                FieldNames = new[] { "Atk", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortDef",
                                                                FieldNames = new[] { "Def", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortSpeed",
                                                                FieldNames = new[] { "Speed", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortHP",
                                                                FieldNames = new[] { "HP", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortFeature",
                                                                FieldNames = new[] { "Feature", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortProperty",
                                                                FieldNames = new[] { "Property","DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortFriendShip",
                                                                FieldNames = new[] { "MoodValue", "DataID" },
                                                            }
                                                     };

    /// <summary>
    /// Presets for equipment. Every option except SortUserLikes starts with SortEquipType, so items
    /// are grouped by type before the named stat is compared. Sort&lt;T&gt; applies one direction
    /// to all keys, so a descending sort also reverses the type grouping.
    /// </summary>
    public static List<SortOption> SortEquips = new List<SortOption> {
                                                        new SortOption
                                                            {
                                                                // Groups by SortCharacterID first, then by equip
                                                                // type. Worked example for SortStar in descending
                                                                // order: items go by SortEquipType descending, then
                                                                // Star, Level, RandomQuality and DataID, each
                                                                // descending.
                                                                Name = "SortUserLikes",
                                                                FieldNames = new[] { "SortCharacterID", "SortEquipType", "Star", "Level", "RandomQuality", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortStar",
                                                                FieldNames = new[] { "SortEquipType", "Star", "Level", "RandomQuality", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortLevel",
                                                                FieldNames = new[] { "SortEquipType", "Level", "Star", "RandomQuality", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortFinalHP",
                                                                FieldNames = new[] { "SortEquipType", "FinalHP", "Star", "Level", "RandomQuality", "Property", "DataID" },
                                                            },
                                                     
                                                        new SortOption
                                                            {
                                                                Name = "SortFinalAtk",
                                                                FieldNames = new[] { "SortEquipType", "FinalAtk", "Star", "Level", "RandomQuality", "Property", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortFinalDef",
                                                                FieldNames = new[] { "SortEquipType", "FinalDef", "Star", "Level","RandomQuality", "Property", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortProperty",
                                                                FieldNames = new[] { "SortEquipType", "Property", "Star", "Level","RandomQuality", "DataID" },
                                                            }
                                                   };

    /// <summary>
    /// Presets for the upgrade-equipment list, keyed on members prefixed with Sort rather than the
    /// raw Star and Level.
    /// </summary>
    public static List<SortOption> SortUpgradeEquips = new List<SortOption>
                                                {
                                                    new SortOption
                                                        {
                                                            // Has no DataID tail. LINQ ordering is stable, so
                                                            // items equal on all four keys keep the order they
                                                            // had in the input list.
                                                            Name = "SortUserLikes",
                                                            FieldNames = new[] { "SortEquipMatType", "SortStar", "SortLevel", "SortRandomQuality"},
                                                        },
                                                    new SortOption
                                                        {
                                                            Name = "SortStar",
                                                            FieldNames = new[] { "SortStar", "SortLevel", "SortRandomQuality", "DataID" },
                                                        },
                                                    new SortOption
                                                        {
                                                            Name = "SortFinalHP",
                                                            FieldNames = new[] { "FinalHP", "SortStar", "SortLevel", "SortRandomQuality", "Property", "DataID" },
                                                        },

                                                    new SortOption
                                                        {
                                                            Name = "SortFinalAtk",
                                                            FieldNames = new[] { "FinalAtk", "SortStar", "SortLevel", "SortRandomQuality", "Property", "DataID" },
                                                        },
                                                    new SortOption
                                                        {
                                                            Name = "SortFinalDef",
                                                            FieldNames = new[] { "FinalDef", "SortStar", "SortLevel", "SortRandomQuality", "Property", "DataID" },
                                                        },
                                                    new SortOption
                                                        {
                                                            Name = "SortProperty",
                                                            FieldNames = new[] { "Property", "SortStar", "SortLevel", "SortRandomQuality", "DataID" },
                                                        }
                                                };

    /// <summary>
    /// Presets for items. The first two options use the same three keys in different priority.
    /// </summary>
    public static List<SortOption> SortItems = new List<SortOption> {
                                                        new SortOption
                                                            {
                                                                // Sorts by IsEnoughMaterial first, then Star, then
                                                                // IsAllowLevelUp. Boolean keys order false before
                                                                // true when ascending.
                                                                Name = "SortMakeable",
                                                                FieldNames = new[] { "IsEnoughMaterial", "Star", "IsAllowLevelUp","DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortUpgradable",
                                                                FieldNames = new[] { "IsAllowLevelUp","Star", "IsEnoughMaterial","DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortStar",
                                                                FieldNames = new[] { "Star","DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortIsAttack",
                                                                FieldNames = new[] { "IsAttack","DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortIsAssist",
                                                                FieldNames = new[] { "IsAssist","DataID" },
                                                            },
                                                   };

    /// <summary>
    /// Presets for materials. The two options swap Star and SortMaterialType as the primary key.
    /// </summary>
    public static List<SortOption> SortMaterials = new List<SortOption> {
                                                        new SortOption
                                                            {
                                                                // Sorts by Star, then material type, then DataID.
                                                                Name = "SortStar",
                                                                FieldNames = new[] { "Star", "SortMaterialType", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortMaterialType",
                                                                FieldNames = new[] { "SortMaterialType", "Star", "DataID" },
                                                            }
                                                   };

    /// <summary>
    /// Presets for shop items.
    /// </summary>
    public static List<SortOption> SortShopItems = new List<SortOption> {
        new SortOption
        {
            // Sorts by SortShopItemKind, with DataID as the tie-breaker.
            Name = "SortShopItemKind",
            FieldNames = new []{"SortShopItemKind", "DataID"},
        },
        new SortOption
        {
            Name = "SortShopItemEffect",
            FieldNames = new []{"SortShopItemEffect", "DataID"},
        }
    };

    /// <summary>
    /// Presets for the friend list. SortAddTime and SortLoginTime each have a single key, so ties
    /// keep input order.
    /// </summary>
    public static List<SortOption> SortFriends = new List<SortOption>
                                                     {
                                                         new SortOption
                                                             {
                                                                 // Sorts by AddIndex only.
                                                                 Name = "SortAddTime",
                                                                 FieldNames = new[] { "AddIndex"},
                                                             },
                                                         new SortOption
                                                             {
                                                                 Name = "SortLevel",
                                                                 FieldNames = new[] { "Level", "Time" } ,
                                                             },
                                                         new SortOption
                                                             {
                                                                 Name = "SortLoginTime",
                                                                 FieldNames = new[] { "Time" },
                                                             }
                                                     };

    /// <summary>
    /// Presets for guild members. Each option uses exactly two keys, and LoginTime or Class is the
    /// tie-breaker.
    /// </summary>
    public static List<SortOption> SortGuildMembers = new List<SortOption>
                                                          {
                                                              new SortOption
                                                                  {
                                                                      // Sorts by Class, then by LoginTime.
                                                                      Name = "SortGuildClass",
                                                                      FieldNames = new[] { "Class", "LoginTime" },
                                                                  },
                                                               new SortOption
                                                                  {
                                                                      Name = "SortGuildDonate",
                                                                      FieldNames = new[] { "Donation", "LoginTime" },
                                                                  },
                                                              new SortOption
                                                                  {
                                                                      Name = "SortLoginTime",
                                                                      FieldNames = new[] { "LoginTime", "Class" } ,
                                                                  },
                                                                  new SortOption
                                                                  {
                                                                      Name = "SortLevel",
                                                                      FieldNames = new[] { "Level", "LoginTime" } ,
                                                                  }
                                                          };

    /// <summary>
    /// Single ticket preset. GetSortOptions does not return this list for ESortType.SortTicket.
    /// </summary>
    public static List<SortOption> SortTicket = new List<SortOption>
                                                    {
                                                        new SortOption
                                                        {
                                                            // The member name is snake_case, so the sorted type
                                                            // needs a member spelled exactly ticket_count.
                                                            Name = "SortTicketCount",
                                                            FieldNames = new[] { "ticket_count" },
                                                        },
                                                    };

    /// <summary>
    /// Presets for item preparation.
    /// </summary>
    public static List<SortOption> SortItemsPrepare = new List<SortOption>
                                                   {
                                                        new SortOption
                                                            {
                                                                // Sorts by OwnerCount, then Star, then DataID.
                                                                Name = "SortCount",
                                                                FieldNames = new[] { "OwnerCount","Star", "DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortStar",
                                                                FieldNames = new[] { "Star","DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortFavorite",
                                                                FieldNames = new[] { "Favorite","DataID" },
                                                            },
                                                       new SortOption
                                                            {
                                                                Name = "SortIsAttack",
                                                                FieldNames = new[] { "IsAttack","DataID" },
                                                            },
                                                        new SortOption
                                                            {
                                                                Name = "SortIsAssist",
                                                                FieldNames = new[] { "IsAssist","DataID" },
                                                            },
                                                   };

    // Public functions
    public static int GetSortKind(ESortType inSortType)
    {
        // The PlayerPrefs key is the enum member's name, so renaming an ESortType member drops the
        // saved choice. Returns 0 when nothing is saved. The value is not range-checked here:
        // SortUI.CurrentOption handles an index that is too large.
        return PlayerPrefs.GetInt(inSortType.ToString(), 0);
    }

    /// <summary>
    /// Saves under the same key that GetSortKind reads.
    /// </summary>
    public static void SetSortKind(ESortType inSortTyper, int inKind)
    {
        PlayerPrefs.SetInt(inSortTyper.ToString(), inKind);
    }

    /// <summary>
    /// Direction uses a separate key, the enum name plus "_Dir", and defaults to 0 when unset.
    /// </summary>
    public static int GetSortDir(ESortType inSortType)
    {
        return PlayerPrefs.GetInt(inSortType.ToString() + "_Dir", 0);
    }

    /// <summary>
    /// Stores the enum as its integer value; GetSortDir returns it as a plain int for the caller to
    /// cast back.
    /// </summary>
    public static void SetSOrtDir(ESortType inSortType, ESortDirection inDir)
    {
        PlayerPrefs.SetInt(inSortType.ToString() + "_Dir", (int)inDir);
    }

    /// <summary>
    /// Maps a sort type to its preset list. Types with no case fall through to a new empty list, so
    /// callers never receive null.
    /// </summary>
    public static List<SortOption> GetSortOptions(ESortType inType)
    {
        switch (inType)
        {
            case ESortType.SortCharacter:
                return SortCharacters;
            case ESortType.SortEquip:
                return SortEquips;
            case ESortType.SortUpgradeEquips:
                return SortUpgradeEquips;
            case ESortType.SortItem:
                return SortItems;
            case ESortType.SortMaterial:
                return SortMaterials;
            case ESortType.SortShopItem:
                return SortShopItems;
            case ESortType.SortFriend:
                return SortFriends;
            case ESortType.SortCharcterFragment:
                return SortCharacterFragment;
            case ESortType.SortGuildMember:
                return SortGuildMembers;
            // Returns a fresh empty list. With zero options, SortUI.Initial hides its sort button
            // and uses kind 0.
            case ESortType.SortTicket:
                return new List<SortOption>();
            case ESortType.SortItemPrepare:
                return SortItemsPrepare;
        }
        // Reached for any ESortType not listed above.
        return new List<SortOption>();
    }

    /// <summary>
    /// Sort list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="inList"></param>
    /// <param name="inOption"></param>
    /// <param name="inDir"></param>
    /// <returns></returns>
    public static List<T> Sort<T>(List<T> inList, SortOption inOption, ESortDirection inDir)
    {
        // Check data
        if (inList == null)
        {
            // A null input gives a new empty list, so callers can enumerate the result without a
            // null check.
            return new List<T>();
        }

        // Zero or one element needs no ordering, and the caller's own list instance is returned
        // rather than a copy.
        if (inList.Count <= 1)
        {
            return inList;
        }

        // Without usable keys the input comes back unchanged, as the same instance.
        if (inOption == null || inOption.FieldNames == null || inOption.FieldNames.Length == 0)
        {
            return inList;
        }

        // Get sort field
        PropertyInfo inPropertyInfo = typeof(T).GetProperty(inOption.FieldNames[0]);
        // Each name is looked up as a public property first and then as a public field, using the
        // default binding rules, which are case-sensitive.
        FieldInfo inFieldInfo = typeof(T).GetField(inOption.FieldNames[0]);

        // If the primary key matches nothing, the whole sort is skipped, even when later names
        // would match.
        if (inPropertyInfo == null && inFieldInfo == null)
        {
            return inList;
        }

        // Built lazily: nothing is compared until ToList runs at the end.
        IOrderedEnumerable<T> result;

        // Only Asc gives ascending order. Any other direction value takes the descending branch,
        // and the chosen direction applies to every key.
        if (inDir == ESortDirection.Asc)
        {
            // Keys are boxed objects compared with the default comparer, which relies on
            // IComparable. A property wins over a field when both exist with that name.
            result = inList.OrderBy(x => (inPropertyInfo != null) ? inPropertyInfo.GetValue(x, null) : inFieldInfo.GetValue(x));

            // Starts at index 1 because index 0 is already the primary ordering.
            for (int i = 1; i < inOption.FieldNames.Length; i++)
            {
                // These locals are declared inside the loop so that each ThenBy lambda captures
                // its own member. The lambdas only run at ToList, so a single variable declared
                // outside the loop would leave every tie-breaker reading the last member.
                PropertyInfo thenPropertyInfo = typeof(T).GetProperty(inOption.FieldNames[i]);
                FieldInfo thenFieldInfo = typeof(T).GetField(inOption.FieldNames[i]);
                // Unknown tie-breaker names are skipped silently, and the remaining names still
                // apply.
                if (thenPropertyInfo == null && thenFieldInfo == null)
                {
                    continue;
                }
                result = result.ThenBy(x => (thenPropertyInfo != null) ? thenPropertyInfo.GetValue(x, null) : thenFieldInfo.GetValue(x));
            }
        }
        else
        {
            // Mirrors the ascending branch, using OrderByDescending for the primary key.
            result = inList.OrderByDescending(x => (inPropertyInfo != null) ? inPropertyInfo.GetValue(x, null) : inFieldInfo.GetValue(x));

            // Each tie-breaker is also descending. Example: Level and DataID give highest Level
            // first, then highest DataID among equal levels.
            for (int i = 1; i < inOption.FieldNames.Length; i++)
            {
                PropertyInfo thenPropertyInfo = typeof(T).GetProperty(inOption.FieldNames[i]);
                FieldInfo thenFieldInfo = typeof(T).GetField(inOption.FieldNames[i]);
                if (thenPropertyInfo == null && thenFieldInfo == null)
                {
                    continue;
                }
                // Same per-iteration capture as in the ascending loop.
                result = result.ThenByDescending(x => (thenPropertyInfo != null) ? thenPropertyInfo.GetValue(x, null) : thenFieldInfo.GetValue(x));
            }
        }

        // Materializes into a new list; the input list's order is not changed.
        return result.ToList();
    }

    /// <summary>
    /// Starts an ordering over child components keyed on a field of each element's Data. An element
    /// whose Data is null gets the boxed int 0 as its key, so with an int field it sorts as zero.
    /// The returned sequence is deferred, so it reads the Data values current at enumeration.
    /// </summary>
    public static IOrderedEnumerable<T> OrderByField<T>(T[] inDatas, FieldInfo inField, ESortDirection inDir) where T : BaseChildComponent
    {
        IOrderedEnumerable<T> result;
        if (inDir == ESortDirection.Asc)
        {
            // The key is read from x.Data, not from the component itself.
            result = inDatas.OrderBy(x => (x.Data == null) ? 0 : inField.GetValue(x.Data));
        }
        else
        {
            result = inDatas.OrderByDescending(x => (x.Data == null) ? 0 : inField.GetValue(x.Data));
        }
        return result;
    }

    /// <summary>
    /// Same as OrderByField, but reads a property of Data; null Data again yields 0.
    /// </summary>
    public static IOrderedEnumerable<T> OrderByProperty<T>(T[] inDatas, PropertyInfo inProperty, ESortDirection inDir) where T : BaseChildComponent
    {
        IOrderedEnumerable<T> result;
        if (inDir == ESortDirection.Asc)
        {
            result = inDatas.OrderBy(x => (x.Data == null) ? 0 : inProperty.GetValue(x.Data, null));
        }
        else
        {
            result = inDatas.OrderByDescending(x => (x.Data == null) ? 0 : inProperty.GetValue(x.Data, null));
        }
        return result;
    }

    /// <summary>
    /// Adds a field tie-breaker to an existing ordering. Unlike Sort&lt;T&gt;, each key here can
    /// take its own direction.
    /// </summary>
    public static IOrderedEnumerable<T> ThenByField<T>(IOrderedEnumerable<T> inDatas, FieldInfo inField, ESortDirection inDir) where T : BaseChildComponent
    {
        IOrderedEnumerable<T> result;
        if (inDir == ESortDirection.Asc)
        {
            result = inDatas.ThenBy(x => (x.Data == null) ? 0 : inField.GetValue(x.Data));
        }
        else
        {
            // Descending applies only to this key; earlier keys keep their own direction.
            result = inDatas.ThenByDescending(x => (x.Data == null) ? 0 : inField.GetValue(x.Data));
        }
        return result;
    }

    /// <summary>
    /// Adds a property tie-breaker with its own direction; a null Data counts as 0.
    /// </summary>
    public static IOrderedEnumerable<T> ThenByProperty<T>(IOrderedEnumerable<T> inDatas, PropertyInfo inProperty, ESortDirection inDir) where T : BaseChildComponent
    {
        IOrderedEnumerable<T> result;
        if (inDir == ESortDirection.Asc)
        {
            result = inDatas.ThenBy(x => (x.Data == null) ? 0 : inProperty.GetValue(x.Data, null));
        }
        else
        {
            result = inDatas.ThenByDescending(x => (x.Data == null) ? 0 : inProperty.GetValue(x.Data, null));
        }
        return result;
    }
}
