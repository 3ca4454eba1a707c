/*
 * Holds frame-rate display state: a static HudFps value any code can read, a shared FPS record
 * with text and colour, a label reference and an update interval.
 */
using UnityEngine;

public class FPS
{
    public string fps=string.Empty;
    public Color color=Color.white ;
}
public class HUDFPS : MonoBehaviour
{
    #region 
    public bool ShowGUI = false;

    #endregion
    #region 砞コ

    private static float hudFPS = 0.0f;
    public static float HudFps
    {
        get { return hudFPS; }
    }

    [SerializeField]
    private UILabel myUI = null;
    
    public float updateInterval = 0.5f;
    #endregion
    #region TS
    public static FPS _FPS = new FPS();
    #endregion
}
