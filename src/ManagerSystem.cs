using UnityEngine;

public class ManagerSystem : MonoBehaviour
{
    //To adjust FrameRate. It is usefull for debugging
    public int targetFrameRate = 60;
    /// <summary>
    /// Set in the inspector but not read here.
    /// </summary>
    public bool UseDebugGUIMenu = true;

    //Singleton
    public static ManagerSystem manager = null;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        //設定成單例模式
        if (manager != null)
            return;
        manager = this;
    }

    // Use this for initialization
    void Start()
    {
        //設定遊戲桯式每秒讀取幾個FRAME
        Application.targetFrameRate = targetFrameRate;

        //取消自動睡眠
        Screen.sleepTimeout = SleepTimeout.NeverSleep;


    }
}
