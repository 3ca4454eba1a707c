/*
 * Maps an integer index to one of several sprite sets and applies it to the sibling Button. The
 * image sprite goes on the button's image, and the highlighted, pressed and disabled sprites go
 * into its SpriteState. On Awake, if UseForeignSetting is on, the inspector list is replaced by
 * the list from a spawned EnumButtonSpritesSetting prefab.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

[System.Serializable]
public class ButtonSprites
{
    public Sprite ImageSprite;
    public Sprite HighlightedSprite;
    public Sprite PressedSprite;
    public Sprite DisabledSprite;
}

public class EnumButtonSprites : MonoBehaviour
{

    #region Data Member

    Button _button;

    /// <summary>
    /// 是否如果使用外部設定
    /// </summary>
    [Tooltip("是否如果使用外部設定")]
    public bool UseForeignSetting;


    public EnumButtonSpritesSetting ForeignSetting;


    public List<ButtonSprites> Sprites;

    #endregion

    #region MonoBehavieur

    void Awake()
    {
        Init();
    }

    #endregion

    #region Init

    /// <summary>
    /// Instantiates the prefab, keeps a reference to the clone's Sprites list and destroys the
    /// clone's GameObject. There is no run-once guard, so this only runs from Awake.
    /// </summary>
    protected void Init()
    {
        if (!UseForeignSetting || ForeignSetting == null)
            return;

        EnumButtonSpritesSetting setting = (EnumButtonSpritesSetting)EnumButtonSpritesSetting.Instantiate(ForeignSetting);
        Sprites = setting.Sprites;
        UnityEngine.GameObject.Destroy(setting.gameObject);
    }

    #endregion


    #region Properties

    public Button MyButton { get { return _button ?? (_button =GetComponent<Button>()); } }

    #endregion


    #region Function

    public void SetSprites(int inIndex)
    {
        if (Sprites == null || Sprites.Count == 0 || MyButton == null)
            return;

        // An index past either end falls back to the first entry. With 3 sets, index 5 or -1 both
        // show set 0.
        if (inIndex >= Sprites.Count || inIndex < 0)
            inIndex = 0;

        ButtonSprites val = Sprites[inIndex];

        MyButton.image.sprite = val.ImageSprite;

        SpriteState state = new SpriteState()
        {
            highlightedSprite = val.HighlightedSprite,
            pressedSprite = val.PressedSprite,
            disabledSprite = val.DisabledSprite,
        };

        MyButton.spriteState = state;
    }

    #endregion
}
