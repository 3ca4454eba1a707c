using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// Icon of one thing the player can own (an OwnerKindData, or an owned item, material,
    /// equipment, shop item or ticket), with its count or level and its selected and focused marks. Used
    /// in GeneralIconListUI grids and alone.
    /// </summary>
    public class GeneralIcon : BaseChildComponent
    {
        /// <summary>
        /// How much the icon shows: Full adds the name.
        /// </summary>
        public enum EUseCase
        {
            None,
            Full,
        }

        /// <summary>
        /// Scales of an owner-kind background: a recipe (MixList) is drawn larger than the
        /// others.
        /// </summary>
        public static readonly Vector3 KindBgOrigiScale = Vector3.one;
        public static readonly Vector3 KindBgRecipeScale = new Vector3(1.2f, 1.2f, 1f);

        public Text TextName;
        /// <summary>
        /// How many are held or given (items, materials and owner-kind data), and an
        /// equipment's level.
        /// </summary>
        public Text TextCount;
        public Text TextLevel;
        public Image ImageBar;
        public EUseCase UseCase;

        /// <summary>
        /// The background that marks the icon's owner kind.
        /// </summary>
        public EnumIcon EnumKindBg;

        public bool Selected { get; set; }

        public bool Focus { get; set; }

        /// <summary>
        /// The equipment shown, when Data is one (else null).
        /// </summary>
        public unitEquip EquipData { get { return Data as unitEquip; } }

        /// <summary>
        /// Whether the equipment shown is one of the player's favourites.
        /// </summary>
        public bool Favorite { get { return EquipData != null && EquipData.Favorite; } }

        /// <summary>
        /// Kind and table ID of what the icon shows.
        /// </summary>
        public E_OwnerKind Kind { get; private set; }
        public int DataId { get; private set; }

        /// <summary>
        /// Star rank of an item, join type of a character; defaults for other kinds.
        /// </summary>
        public int Star { get; private set; }
        public eJoinType JoinType { get; private set; }

        /// <summary>
        /// Shows inData on the icon; given another icon, shows what that icon shows.
        /// </summary>
        public void Refresh(object inData)
        {
            GeneralIcon other = inData as GeneralIcon;
            SetData(other != null ? other.Data : inData);
        }

        public override void OnRefresh()
        {
            Kind = E_OwnerKind.None;
            DataId = 0;
            Star = 0;
            JoinType = default(eJoinType);
            string name = string.Empty;

            int count = -1;
            OwnerKindData ownerData = Data as OwnerKindData;
            unitItem item = Data as unitItem;
            unitMaterial material = Data as unitMaterial;
            unitShopItem shopItem = Data as unitShopItem;
            unitTicket ticket = Data as unitTicket;
            if (ownerData != null)
            {
                Kind = ownerData.Kind;
                DataId = ownerData.Id;
                count = ownerData.Count;
                if (Kind == E_OwnerKind.Character || Kind == E_OwnerKind.CharacterFragment)
                {
                    // GetCharacter gives an empty row (ID 0) for an unknown ID.
                    baseCharacter character = ManagerData.GameData.GetCharacter(DataId);
                    if (character.ID == DataId)
                    {
                        JoinType = character.JoinType;
                        name = character.Name;
                    }
                }
                else if (Kind == E_OwnerKind.Item)
                {
                    baseItem itemData = ManagerData.GameData.GetItem(DataId);
                    if (itemData != null)
                    {
                        Star = itemData.Star;
                        name = itemData.Name;
                    }
                }
                else if (Kind == E_OwnerKind.Material)
                {
                    baseMaterial materialData = ManagerData.GameData.GetMaterial(DataId);
                    if (materialData != null)
                    {
                        Star = materialData.Star;
                        name = materialData.Name;
                    }
                }
            }
            else if (item != null)
            {
                Kind = E_OwnerKind.Item;
                DataId = item.DataID;
                Star = item.Star;
                name = item.Name;
                count = item.OwnerCount;
            }
            else if (material != null)
            {
                Kind = E_OwnerKind.Material;
                DataId = material.DataID;
                Star = material.Info.Star;
                name = material.Info.Name;
                count = material.Count;
            }
            else if (shopItem != null)
            {
                Kind = E_OwnerKind.ShopItem;
                DataId = shopItem.DataID;
                name = shopItem.Name;
            }
            else if (ticket != null)
            {
                Kind = E_OwnerKind.Ticket;
                DataId = ticket.ID;
                name = ticket.Name;
                count = ticket.Count;
            }
            else if (EquipData != null)
            {
                Kind = E_OwnerKind.Equip;
                DataId = EquipData.DataID;
                Star = EquipData.Star;
                name = EquipData.Name;
            }

            // The picture is picked by kind as the star reward of MainBattleStageUI picks it: the
            // row's icon in its kind's bundle on EnumKindBg, else (coins, crystals...) the kind's own.
            Image picture = EnumKindBg != null ? EnumKindBg.MyImage : null;
            UIHelper.SetScale(EnumKindBg, Kind == E_OwnerKind.MixList ? KindBgRecipeScale : KindBgOrigiScale);
            switch (Kind)
            {
                case E_OwnerKind.Character:
                case E_OwnerKind.CharacterFragment:
                    ManagerBundle.GameBundle.GetSpriteAsync(ManagerData.GameData.GetCharacter(DataId).IconID, E_BundleKind.Icon_Characters, picture, true);
                    break;
                case E_OwnerKind.Equip:
                    ManagerBundle.GameBundle.GetSpriteAsync(ManagerData.GameData.GetEquip(DataId).IconID, E_BundleKind.Icon_Equips, picture, true);
                    break;
                case E_OwnerKind.Item:
                case E_OwnerKind.MixList:
                    ManagerBundle.GameBundle.GetSpriteAsync(ManagerData.GameData.GetItem(DataId).IconID, E_BundleKind.Icon_Items, picture, true);
                    break;
                case E_OwnerKind.Material:
                    ManagerBundle.GameBundle.GetSpriteAsync(ManagerData.GameData.GetMaterial(DataId).IconID, E_BundleKind.Icon_Materials, picture, true);
                    break;
                case E_OwnerKind.ShopItem:
                    ManagerBundle.GameBundle.GetSpriteAsync(ManagerData.GameData.GetShopItem(DataId).IconID, E_BundleKind.Icon_ShopItem, picture, true);
                    break;
                case E_OwnerKind.Ticket:
                    ManagerBundle.GameBundle.GetSpriteAsync(ManagerData.GameData.GetTicket(DataId).IconId, E_BundleKind.Icon_Tickets, picture, true);
                    break;
                default:
                    UIHelper.SetEnum(EnumKindBg, (int)Kind);
                    break;
            }

            UIHelper.SetText(TextName, name);
            UIHelper.SetActive(TextName, UseCase == EUseCase.Full);
            UIHelper.SetText(TextCount, "x" + count);
            UIHelper.SetActive(TextCount, count >= 0);
            bool equip = !unitEquip.IsNullOrEmpty(EquipData);
            UIHelper.SetText(TextLevel, equip ? "Lv." + EquipData.Level : string.Empty);
            UIHelper.SetActive(TextLevel, equip);
        }

        /// <summary>
        /// Data as a T, or T's default when Data holds something else.
        /// </summary>
        public T GetData<T>()
        {
            return Data is T ? (T)Data : default(T);
        }

        /// <summary>
        /// Sorts the icon's particle effects above the canvas of the panel that shows it.
        /// </summary>
        public void ReSort(Canvas inPanelCanvas)
        {
            CanvasControl.ParticleRendererResort(gameObject, inPanelCanvas);
        }
    }
}
