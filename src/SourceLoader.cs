using UnityEngine;

/// <summary>
/// Loads the art of a character or object placed in a scene or panel: for Spine data, the
/// skeleton data named SourcePath (under ManagerInfo.SDataPath) with skin SkinName, onto the
/// SkeletonAnimation of the same object. An object placed with its source loads it on Start;
/// SetLoader loads another source at once.
/// </summary>
public class SourceLoader : MonoBehaviour
{
    public enum E_SourceType
    {
        SpineData,
    }

    public E_SourceType SourceType;
    public string SourcePath;
    public string SkinName;

    /// <summary>
    /// The art is drawn facing right (its data name carries "(R)"), so flips are reversed.
    /// </summary>
    public bool IsReverse;

    /// <summary>
    /// The source is loaded.
    /// </summary>
    public bool IsReady;

    /// <summary>
    /// The skeleton data loaded (null before a Spine source is loaded).
    /// </summary>
    public SkeletonDataAsset MoudleData { get; private set; }

    void Start()
    {
        // Awake of the other components may still change the skin (EventObj's cosplay), so the
        // placed source is loaded here and not in Awake.
        if (!IsReady)
        {
            Load();
        }
    }

    public void SetLoader(E_SourceType inType, string inPath, string inSkinName)
    {
        SourceType = inType;
        SourcePath = inPath;
        SkinName = inSkinName;
        Load();
    }

    /// <summary>
    /// Plays inAnim, looping, on the loaded character.
    /// </summary>
    public void SetLoaderAnim(E_Anim inAnim)
    {
        SkeletonAnimation skeleton = GetComponent<SkeletonAnimation>();
        skeleton.PlayAnim(ManagerInfo.Animation(inAnim), 1f, true);
    }

    private void Load()
    {
        IsReady = false;
        if (string.IsNullOrEmpty(SourcePath))
        {
            return;
        }

        switch (SourceType)
        {
            case E_SourceType.SpineData:
                SkeletonAnimation skeleton = GetComponent<SkeletonAnimation>();
                if (skeleton == null)
                {
                    skeleton = gameObject.AddComponent<SkeletonAnimation>();
                }
                SkeletonDataAsset data = Resources.Load<SkeletonDataAsset>(ManagerInfo.SDataPath + SourcePath);
                if (data == null)
                {
                    Debug.LogWarning("SourceLoader: skeleton data not found: " + SourcePath);
                    return;
                }
                skeleton.skeletonDataAsset = data;
                MoudleData = data;
                IsReverse = SourcePath.Contains("(R)");
                skeleton.ChangeSkin(SkinName);
                break;
        }
        IsReady = true;
    }
}
