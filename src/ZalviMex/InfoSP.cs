
/*
 * Gathers shared constants in one class: a scene name, a display limit, resource paths, music and
 * sound-effect names, and key strings, all read by field name elsewhere.
 */
namespace ZalviMex
{
    public class InfoSP
    {
        /// <summary>
        /// Kept as a string scene name, even though its value is numeric.
        /// </summary>
        public static readonly string PvpSceneName = "777";
        public static readonly int MaxDisplayItemCount = 999;
        
        #region
        public static readonly string CrystalToBiscuit = "CrystalToBiscuit";
        public static readonly string CrystalToContinue = "CrystalToContinue";
        #endregion
        #region Stage
        /// <summary>
        /// Resource paths end in a slash, so a file name can be appended directly.
        /// </summary>
        public static readonly string StageSpritePath = "pictures/chapters/";
        #endregion
        #region Emoji

        public static readonly string EmojiSpritePath = "emoji/";
        /// <summary>
        /// The array has ten entries, so valid indices run 0 to 9; reordering it changes which
        /// sprite every existing index refers to.
        /// </summary>
        public static readonly string[] EmojiSpriteName = new string[] { "驚訝", "驚嘆號", "問號", "汗滴", "怒筋", "冒汗", "三條線", "愛心", "小花", "惱" };
        #endregion

        public static readonly string TicketAssetPath = "icons/tickets/";
        public static readonly string DefaultChokoPath = "signin/C11001";
        /// <summary>
        /// A plain name rather than a path, unlike DefaultChokoPath above.
        /// </summary>
        public static readonly string DefaultStage = "DefaultStage";
        public static readonly int TalkTextSize = 32;

        #region 拽跑计

        /// <summary>
        /// Track names such as MusicGameBase are passed to AudioSingleton.PlayBGM, so each value
        /// must match the name the audio system looks up.
        /// </summary>
        public static readonly string MusicEvent = "02Event";
        public static readonly string MusicOpenMap = "02OpenMap_Loud";
        public static readonly string MusicBattleResult = "05BattleResult";
        public static readonly string MusicLogin = "08TeamTunTown_Loud";
        public static readonly string MusicGameBase = "16MainMenu";
        public static readonly string MusicAlertBattle = "17Conspiracy";
        public static readonly string MusicNormalBattle = "61NormalBattle";
        public static readonly string MusicBossBattle = "62BossBattle";
        public static readonly string MusicWinBattle = "63WinBattle";
        public static readonly string MusicLoseBattle = "64LoseBattle";
        public static readonly string MusicPvPBattle = "BattleDrumMusic";
        public static readonly string MusicPvPOpening = "PvpOpening";
        public static readonly string MusicMissionStart = "40new";
        public static readonly string MusicMissionEnd = "40end";
        #endregion

        #region 跑
        /// <summary>
        /// Casing differs between entries, as in SFX_battle_Removedebuff, so names must be copied
        /// exactly.
        /// </summary>
        public static readonly string SfxStartAttack = "SFX_Battle_Start";
        public static readonly string SfxStartSkill = "SFX_Battle_Skill";
        public static readonly string SfxBuff = "SFX_Battle_Buff";
        public static readonly string SfxDebuff = "SFX_Battle_Debuff";
        public static readonly string SfxRemoveDebuff = "SFX_battle_Removedebuff";

        #endregion
        #region 
        public static readonly string SfxBossName = "SFX_UI_Bossname";
        public static readonly string SfxBossBoom = "SFX_UI_Bossboom";
        #endregion
        #region 
        /// <summary>
        /// These keys are const rather than static readonly, so they can serve as switch case
        /// labels and as attribute arguments.
        /// </summary>
        public const string ShowTraningKey = "ShowTraningType";

        public const string PetInteractiveEventFlag = "PetEventFlag";
        public const string PlayerIdKey = "playerId";
        public const string TokenKey = "token";
        public const string SigninTypeKey = "SignInType";
        public const string ServerTimeKey = "server_time";

        #endregion
    }
}
