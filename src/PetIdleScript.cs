using System;
using System.Collections.Generic;
using UnityEngine;

public class PetIdleScript : MonoBehaviour {
	
	[Serializable]
	public class AnimName
	{
		public string animName;
		public string nextAnimName;
		public float animTime;
		public bool isLoop;
	}

	public float idletimeMax = 5.0f;
	public float idletimeMin = 2.0f;

	public List<AnimName> RandomAnimList;
	public List<AnimName> NextAnimList;

	private float idleTimeStamp = 0.1f;
	private SkeletonAnimation _skAnim;
    private AnimName CurAnimName;

    public Action OnChangeAnim;

    private SkeletonAnimation SKAnim { get { return _skAnim ?? (_skAnim = GetComponent<SkeletonAnimation>()); } }
	// Update is called once per frame
	void Update () {
		idleTimeStamp -= Time.deltaTime;
		if (idleTimeStamp <= 0.0f)
		{
			if (CurAnimName != null)
			{
				string nextAnim = CurAnimName.nextAnimName;
                CurAnimName = null;
                if (!string.IsNullOrEmpty(nextAnim))
                {
                    for (int i = 0; i < NextAnimList.Count; ++i)
                    {
                        if (NextAnimList[i].animName.Equals(nextAnim))
                        {
                            CurAnimName = NextAnimList[i];
                            break;
                        }
                    }
                    if (CurAnimName == null)
                    {
                        CurAnimName = new AnimName();
                        CurAnimName.animName = nextAnim;
                    }
                }
			}
            if (CurAnimName == null)
            {
                int randomIndex = UnityEngine.Random.Range(0, RandomAnimList.Count);
                CurAnimName = RandomAnimList[randomIndex];
            }
			if (SKAnim != null
			    && (string.IsNullOrEmpty(SKAnim.AnimationName)
			        || !SKAnim.AnimationName.Equals(CurAnimName.animName)))
			{
				idleTimeStamp = (CurAnimName.animTime == 0.0f) ? UnityEngine.Random.Range(idletimeMin, idletimeMax) : CurAnimName.animTime;
				SKAnim.PlayAnim(CurAnimName.animName, 1.0f, CurAnimName.isLoop);
			    if (OnChangeAnim != null && CurAnimName.animTime == 0.0f)
			    {
			        OnChangeAnim();
			    }
			}
			else
			{
				idleTimeStamp = 0.0f;
			}
		}
	}
}
