/*
 * Models reward and cost payloads and turns them into client-side views. Reward entries arrive as
 * integer lists in info and player, which RewardInfo and PlayerValue read by position. ChangedInfo
 * builds a cached copy of info with change_flag applied, and GetInfo, GetRewardInfos,
 * GetOwnerKindDatas and ToRewardStrings all read that copy. The static JSONObject helpers build
 * the same views straight from raw JSON, reading info and player without applying change_flag.
 */
using System;
using System.Collections.Generic;
using UGui;
using Util;

namespace ZalviMex
{
    namespace NetworkData
    {
        [Serializable]
        public class RewardInfo
        {
            /// <summary>
            /// Exposes the backing list itself, so edits through Data change this instance.
            /// </summary>
            public List<int> Data { get { return _data; } }

            /// <summary>
            /// Positions are kind, id and change value, then optional equip quality and random
            /// type; the first three are read without a length check, so the list needs at least
            /// three entries.
            /// </summary>
            public E_OwnerKind Kind { get { return (E_OwnerKind)_data[0]; } }
            public int Id { get { return _data[1]; } set { _data[1] = value; } }
            public int ChangeValue { get { return _data[2]; } }
            /// <summary>
            /// Missing optional positions default to quality 0 and EEquipRandomType.Hp.
            /// </summary>
            public int EquipRandomQuality { get { return _data.Count > 3 ? _data[3] : 0; } }
            public EEquipRandomType EquipRandomType { get {
                return _data.Count > 4 ? (EEquipRandomType)_data[4] : EEquipRandomType.Hp; }}

            private List<int> _data;

            public RewardInfo()
            {
                // Five zeros, so every position, including the optional ones, is present.
                _data = new List<int> { 0, 0, 0, 0, 0 };
            }

            public RewardInfo(List<int> inData)
            {
                // Copies the list, so setting Id does not alter the source, such as an entry in
                // ChangedInfo.
                _data = new List<int>(inData);
            }
        }

        [Serializable]
        public class PlayerValue
        {
            /// <summary>
            /// Reads the kind from position 0 and the value from position 1, so the list needs at
            /// least two entries.
            /// </summary>
            public E_OwnerKind Kind { get { return (E_OwnerKind)_data[0]; } }
            public int Value { get { return _data[1]; } }

            private List<int> _data;

            public PlayerValue(List<int> inData)
            {
                _data = new List<int>(inData);
            }
        }

        [Serializable]
        public class DestroyData
        {
            public int kind;
            public int surplusNum;	// 滞留数
            public int id;

            public int bef_cost;

            public string uuid;	// 装备专用

            public E_OwnerKind OwnerKind { get { return (E_OwnerKind)kind; } }
        }

        [Serializable]
        public class CostData
        {
            public List<List<int>> player;
            /// <summary>
            /// A null or empty player list yields an empty result.
            /// </summary>
            public List<PlayerValue> GetPlayerValues()
            {
                List<PlayerValue> result = new List<PlayerValue>();
                if (player != null && player.Count > 0)
                {
                    foreach (List<int> p in player)
                        result.Add(new PlayerValue(p));
                }
                return result;
            }
        }

        [Serializable]
        public class DecorationData
        {
            public int id;
        }

        [Serializable]
        public class CosplayData
        {
            public const string KeyData = "id";
            public int id;
        }

        [Serializable]
        public class RewardData
        {
            public List<EquipData> equips;
            public List<ItemData> items;
            public List<MaterialData> materials;
            public List<ShopItemData> shopitems;
            public List<CharacterData> characters;
            public List<MixData> mix;
            public List<CharacterExpData> characters_exp;
            public List<CharacterFragmentData> character_fragment;
            public List<TicketData> ticket;
            public List<DecorationData> decorations;
            public List<CosplayData> cosplay;

            public List<List<int>> info;
            public List<List<int>> player;

            public List<List<int>> change_flag;
            /// <summary>
            /// Cache for ChangedInfo. Once built it is not rebuilt, so later edits to info or
            /// change_flag are not reflected.
            /// </summary>
            private List<List<int>> _changedInfo;

            #region 仅限客户端使用
            public List<string> ToRewardStrings()
            {
                List<string> result = new List<string>();

                List<RewardInfo> datas = GetRewardInfos();
                foreach (RewardInfo info in datas)
                    result.Add(GetRewardInfo(info));

                return result;
            }

            /// <summary>
            /// Copies each info entry. Then, for each change_flag entry with at least three values
            /// and a first value of 15, it finds the last copy with more than three values, a first
            /// value of 1 and the same id. It rewrites that copy's first value to 15 and its third
            /// to the flag's third. E.g. info [1, 7, 5, 0] with flag [15, 7, 3] becomes [15, 7, 3,
            /// 0]. A null info gives an empty list.
            /// </summary>
            public List<List<int>> ChangedInfo
            {
                get
                {
                    if (_changedInfo != null)
                        return _changedInfo;

                    _changedInfo = new List<List<int>>();
                    if (info == null)
                        return _changedInfo;
                    // Copying keeps the rewrites below from touching the info lists themselves.
                    foreach (List<int> list in info)
                        _changedInfo.Add(new List<int>(list));

                    if (change_flag == null || change_flag.Count == 0)
                        return _changedInfo;

                    foreach (List<int> flag in change_flag)
                    {
                        if (flag.Count < 3)
                            continue;
                        if (flag[0] != 15)
                            continue;
                        List<int> match = _changedInfo.FindLast(x => x.Count > 3 && x[0] == 1 && x[1] == flag[1]);
                        if (match != null)
                        {
                            match[0] = 15;
                            match[2] = flag[2];
                        }
                    }
                    return _changedInfo;
                }
            }
            /// <summary>
            /// Out-of-range indexes, including negatives, return null instead of throwing.
            /// </summary>
            public RewardInfo GetInfo(int inIndex)
            {
                if (inIndex < ChangedInfo.Count && inIndex >= 0)
                    return new RewardInfo(ChangedInfo[inIndex]);
                return null;
            }
            public List<RewardInfo> GetRewardInfos()
            {
                return JsonInfoToRewardInfo(ChangedInfo);
            }
            /// <summary>
            /// Exp entries also get the characters_exp record whose character_id equals the entry's
            /// id. That record stays unset when there is no list and is null when none matches.
            /// </summary>
            public List<OwnerKindData> GetOwnerKindDatas()
            {
                List<OwnerKindData> datas = new List<OwnerKindData>();
                List<RewardInfo> rws = GetRewardInfos();
                foreach (RewardInfo info in rws)
                {
                    OwnerKindData data = new OwnerKindData(info);
                    if (data.Kind == E_OwnerKind.Exp)
                    {
                        if (characters_exp != null)
                            data.CharacterExp = characters_exp.Find(x => x.character_id == data.Id);
                    }
                    datas.Add(data);
                }
                return datas;
            }

            /// <summary>
            /// A null input gives an empty list; each inner list is copied by RewardInfo.
            /// </summary>
            public static List<RewardInfo> JsonInfoToRewardInfo(List<List<int>> inJsonInfo)
            {
                List<RewardInfo> result = new List<RewardInfo>();
                if (inJsonInfo == null)
                    return result;
                foreach (List<int> l in inJsonInfo)
                {
                    result.Add(new RewardInfo(l));
                }
                return result;
            }
            public List<PlayerValue> GetPlayerValues()
            {
                return JsonPlayerToRewardPlayer(player);
            }

            public static List<PlayerValue> JsonPlayerToRewardPlayer(List<List<int>> inJsonPlayer)
            {
                List<PlayerValue> result = new List<PlayerValue>();
                if (inJsonPlayer == null)
                    return result;
                foreach (List<int> l in inJsonPlayer)
                {
                    result.Add(new PlayerValue(l));
                }
                return result;
            }

            public static RewardData JsonToRewardData(JSONObject inRewardJson)
            {
                return JsonHelper.JSONObjectToObject<RewardData>(inRewardJson);
            }

            /// <summary>
            /// The localized format is looked up by the numeric kind, e.g. kind 3 uses key
            /// OwnerKind_Get_3. It receives the kind name as {0} and the change value as {1}.
            /// </summary>
            public static string GetRewardInfo(RewardInfo inInfo)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("OwnerKind_Get_" + (int)inInfo.Kind),
                    OwnerKindHelper.GetKindName(inInfo.Kind, inInfo.Id), inInfo.ChangeValue);
            }

            /// <summary>
            /// Reads a JSON array of arrays, converting each element with IntNum; a null object
            /// gives an empty list.
            /// </summary>
            public static List<List<int>> JsonToListListInt(JSONObject inJsonObject)
            {
                List<List<int>> result = new List<List<int>>();
                if (inJsonObject == null)
                    return result;
                for (int i = 0; i < inJsonObject.Count; ++i)
                {
                    List<int> ints = new List<int>();
                    JSONObject info = inJsonObject[i];
                    for (int ii = 0; ii < info.Count; ++ii)
                    {
                        ints.Add(info[ii].IntNum);
                    }
                    result.Add(ints);
                }
                return result;
            }

            /// <summary>
            /// A null object, or one without an info field, gives an empty list.
            /// </summary>
            public static List<RewardInfo> GetRewardInfos(JSONObject inRewardJson)
            {
                if (inRewardJson == null || !inRewardJson.HasField("info"))
                    return new List<RewardInfo>();
                List<List<int>> rewards = JsonToListListInt(inRewardJson["info"]);
                return JsonInfoToRewardInfo(rewards);
            }

            /// <summary>
            /// Same as above, for the player field.
            /// </summary>
            public static List<PlayerValue> GetRewardPlayerValues(JSONObject inRewardJson)
            {
                if (inRewardJson == null || !inRewardJson.HasField("player"))
                    return new List<PlayerValue>();
                List<List<int>> players = JsonToListListInt(inRewardJson["player"]);
                return JsonPlayerToRewardPlayer(players);
            }
            #endregion
        }
    }

}
