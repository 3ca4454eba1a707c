/*
 * Shows one sprite from a list on the sibling Image, chosen by index or at random. Init runs at
 * most once, from Awake or lazily from SetImage/RandomIcon. If UseForeignSetting is on, it takes
 * its list from a spawned EnumIconSetting clone. The clone is then destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class EnumIcon : MonoBehaviour
{
    #region Data Member

    /// <summary>
    /// Sprite indices of the map hint icon (MapObject), in the order of its sprite list.
    /// </summary>
    public const int Warning = 0, Reciprocation = 1, MissionIntroduction = 2;

    Image _image;
    /// <summary>
    /// 是否如果使用外部設定
    /// </summary>
    [Tooltip("是否如果使用外部設定")]
    public bool UseForeignSetting;

    public EnumIconSetting ForeignSetting;

    public List<Sprite> Sprites;

    /// <summary>
    /// Set on the first Init call so that a SetImage before Awake and the later Awake do not each
    /// instantiate the foreign prefab.
    /// </summary>
    bool bInitialize;

    #endregion

    #region MonoBehavieur

    void Awake()
    {
        Init();
    }

    #endregion

    #region Init

    protected void Init()
    {
        if (bInitialize)
            return;

        bInitialize = true;

        if (!UseForeignSetting || ForeignSetting == null)
            return;

        EnumIconSetting setting = (EnumIconSetting)EnumIconSetting.Instantiate(ForeignSetting);
        Sprites = setting.Sprites;
        UnityEngine.GameObject.Destroy(setting.gameObject);
    }

    #endregion

    #region Properties

    public Image MyImage { get { return _image ??(_image = GetComponent<Image>()); } }

    #endregion

    #region Function

    /// <summary>
    /// Init is called first so the foreign list is in place even when this runs before Awake. An
    /// out-of-range index, e.g. 4 with 3 sprites, shows sprite 0.
    /// </summary>
    public void SetImage(int inIndex)
    {
        Init();

        if (Sprites == null || Sprites.Count == 0)
            return;

        if (inIndex >= Sprites.Count || inIndex < 0)
            inIndex = 0;


        UGui.UIHelper.SetSprite(MyImage, Sprites[inIndex]);
    }

    public void RandomIcon()
    {
        Init();

        if (Sprites == null || Sprites.Count == 0)
            return;

        // The integer Random.Range excludes its upper bound, so the index is 0 to Count-1.
        SetImage(Random.Range(0, Sprites.Count));
    }

    #endregion
}
