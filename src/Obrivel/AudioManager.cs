/*
 * Plays audio prefabs loaded from Resources: AudioSingleton instantiates them and attaches an
 * AudioScript, which runs a single AudioSource with an optional start delay, removal after the
 * clip ends and volume fades. Sound effects go through Play, PlayAudio or the pooled PlayPool,
 * which throttles repeats of the same prefab name. Background music goes through PlayBGM, which
 * fades out the current track while fading in the new one. Mute settings are read from PlayerPrefs
 * once in the constructor and cached in fields, and the mute setters update both the field and
 * PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obrivel
{
    public class AudioScript : MonoBehaviour
    {
        private AudioSource mySource;
        private AudioClip myClip;
        private float myDelay;
        /// <summary>
        /// Only IsAutoKill gets the initializer, so by default a clip removes itself after playing,
        /// while IsDestroyMe and IsPoolObj start false.
        /// </summary>
        private bool IsDestroyMe, IsPoolObj, IsAutoKill = true;
        private bool IsStarted;
        /// <summary>
        /// StartTime holds the elapsed fade time, counted up from 0 by ProcessUpdateVolume, and
        /// TargetTime holds the fade length, both in seconds.
        /// </summary>
        private float StartVolume, TargetVolume, StartTime, TargetTime;

        private void OnDestroy()
        {
            mySource = null;
            myClip = null;
        }

        /// <summary>
        /// Objects without an AudioSource or without a clip remove themselves right away.
        /// </summary>
        private void Awake()
        {
            mySource = GetComponent<AudioSource>();
            if (mySource == null)
            {
                DestroyMe();
                return;
            }

            myClip = mySource.clip;
            if (myClip == null)
            {
                Debug.LogWarning("Missing audio clip: " + gameObject.name);
                DestroyMe();
                return;
            }
        }

        /// <summary>
        /// Start is a coroutine: it waits myDelay seconds, plays, and then, unless auto-kill is
        /// off, waits the clip length and removes the object. Start runs after the code that added
        /// the component, so an InitClip call made right after AddComponent is in place before
        /// playback begins.
        /// </summary>
        private IEnumerator Start()
        {
            IsStarted = true;
            if (myDelay > 0f)
            {
                yield return new WaitForSeconds(myDelay);
            }

            if (mySource != null)
            {
                mySource.Play();
            }

            if (!IsAutoKill)
            {
                yield break;
            }

            yield return new WaitForSeconds(myClip.length);
            DestroyMe();

        }

        // Init by script
        public void InitClip(float inDelay, bool inAutoKill = true, bool inPoolObj = false, bool inMute = false, float inPitch = 1f)
        {
            myDelay = inDelay;
            IsAutoKill = inAutoKill;
            IsPoolObj = inPoolObj;
            mySource.mute = inMute;
            mySource.pitch = inPitch;
            // If Start has already run, the playback sequence is started again so the new delay
            // and auto-kill settings take effect.
            if (IsStarted)
            {
                StartCoroutine(Start());
            }
        }

        public void DestroyMe()
        {
            // Pooled objects go back through ObjectPoolManager instead of being destroyed.
            if (IsPoolObj)
            {
                ObjectPoolManager.DestroyPooled(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        // 淡出
        public void DestroyMeSmoothly(float inDeadSec = 2f)
        {
            // Fades from the current volume down to 0 over inDeadSec seconds, then removes the
            // object.
            StartVolume = mySource.volume;
            TargetVolume = 0f;
            StartTime = 0f;
            TargetTime = inDeadSec;
            IsDestroyMe = true;
            StartCoroutine(ProcessUpdateVolume());
        }

        // 淡入
        public void UpdateMeSmoothly(float inSec = 2f)
        {
            StartVolume = 0f;
            // Fades in from 0 up to the volume the source had when this was called.
            TargetVolume = mySource.volume;
            StartTime = 0f;
            TargetTime = inSec;
            IsDestroyMe = false;
            StartCoroutine(ProcessUpdateVolume());
        }

        private IEnumerator ProcessUpdateVolume()
        {
            // Volume follows elapsed time linearly: with TargetTime 2, after 1 second InverseLerp
            // gives 0.5 and the volume is halfway. A TargetTime of 0 skips the loop and leaves the
            // volume as it was, and a fade-out then removes the object at once.
            while (StartTime < TargetTime)
            {
                StartTime += Time.deltaTime;
                mySource.volume = Mathf.Lerp(StartVolume, TargetVolume, Mathf.InverseLerp(0f, TargetTime, StartTime));
                yield return new WaitForFixedUpdate();
            }

            if (IsDestroyMe)
            {
                DestroyMe();
            }

        }

    }

    public class AudioSingleton : Singleton<AudioSingleton>
    {
        public const string KeyBgmMuted = "BgmMuted";
        public const string KeyAudioMuted = "AudioMuted";
        public AudioScript MyBGM;
        public string DefaultBGM;
        private bool bAudioMuted, bBgmMuted, bInitState;

        public static readonly string AudioAssetPath = "AudioPrefab/";
        public static readonly string MusicAssetPath = "MusicPrefab/";
        public static readonly string DefaultSymbol = "DefaultMusic";
        /// <summary>
        /// Minimum gap in real seconds between two accepted PlayPool calls for the same prefab
        /// name.
        /// </summary>
        public static float CreateLimitTime = 0.1f;

        /// <summary>
        /// Maps a prefab name to the realtimeSinceStartup of its last accepted PlayPool call.
        /// </summary>
        protected Dictionary<string, float> AudioCreateMap = new Dictionary<string, float>();


        /// <summary>
        /// Caches the PlayerPrefs mute values once, so changes made later through the properties
        /// alone do not reach the cached fields.
        /// </summary>
        protected AudioSingleton()
        {
            bBgmMuted = IsBgmMuted;
            bAudioMuted = IsAudioMuted;
        }

        public bool IsAudioMuted
        {
            get { return PlayerPrefs.GetInt(KeyAudioMuted, 0) > 0; }
            set { PlayerPrefs.SetInt(KeyAudioMuted, value ? 1 : 0); }
        }

        public bool IsBgmMuted
        {
            get { return PlayerPrefs.GetInt(KeyBgmMuted, 0) > 0; }
            set { PlayerPrefs.SetInt(KeyBgmMuted, value ? 1 : 0); }
        }

        // 音效播放 World Space 聲音大小
        public void Play(string inPath, float inDelay = 0f, float inPitch = 1f)
        {
            //靜音則不播放
            if (bAudioMuted)
                return;
            // The path is relative to AudioAssetPath, e.g. "Click" loads "AudioPrefab/Click".
            GameObject asset = Resources.Load<GameObject>(AudioAssetPath + inPath);
            if (asset == null)
            {
                Debug.LogWarning("AudioSingleton Play() path not found:\n" + inPath);
                return;
            }
            Play(asset, inDelay, inPitch);
        }

        /// <summary>
        /// Unlike the string overload, this one does not skip playback when muted; it plays with
        /// the source muted instead.
        /// </summary>
        public void Play(GameObject inObj, float inDelay = 0f, float inPitch = 1f)
        {
            GameObject go = Instantiate(inObj) as GameObject;
            if (go == null)
            {
                return;
            }
            var script = go.AddComponent<AudioScript>();
            if (script == null)
            {
                return;
            }
            script.InitClip(inDelay, true, false, bAudioMuted, inPitch);
        }

        /// <summary>
        /// Returns the AudioScript so the caller can fade or stop the sound; unlike PlayPool, there
        /// is no repeat throttle.
        /// </summary>
        public AudioScript PlayAudio(GameObject inObj)
        {
            GameObject go = Instantiate(inObj) as GameObject;
            if (go == null)
            {
                return null;
            }
            var script = go.AddComponent<AudioScript>();
            if (script == null)
            {
                return null;
            }
            script.InitClip(0, true, false, bAudioMuted);
            return script;
        }

        // From Pool
        public void PlayPool(string inPath, float inDelay = 0f, float inPitch = 1f)
        {
            if (bAudioMuted) //靜音則不播放
                return;

            GameObject asset = Resources.Load<GameObject>(AudioAssetPath + inPath);
            if (asset == null)
            {
                Debug.LogWarning("AudioSingleton PlayPool() path not found:\n" + inPath);
                return;
            }
            PlayPool(asset, inDelay, inPitch);
        }

        // From Pool
        public void PlayPool(GameObject inObj, float inDelay = 0f, float inPitch = 1f)
        {
            //靜音則不播放
            if (bAudioMuted)
                return;

            if (inObj == null || !CheckCreateTime(inObj.name))
            {
                return;
            }
            GameObject go = ObjectPoolManager.CreatePooled(inObj, Vector3.zero, Quaternion.identity);
            if (go == null)
            {
                return;
            }
            AudioScript script = go.GetComponent<AudioScript>();
            if (script == null)
            {
                script = go.AddComponent<AudioScript>();
            }
            // The mute flag here comes from SetInitState, not from the audio mute setting.
            script.InitClip(inDelay, true, true, bInitState, inPitch);
        }



        // BGM 播放 World Space 聲音大小
        // inPath : 路徑, bDefault : 是否必須首先進入BGM, bLoop : 是否重複播放, inTime : 淡出時間
        public void PlayBGM(string inPath, bool bDefault = false, bool bLoop = true, float inTime = 2f)
        {
            // The "DefaultMusic" symbol replays DefaultBGM with the default arguments, so the
            // bDefault, bLoop and inTime given here are not used.
            if (DefaultSymbol == inPath)
            {
                PlayBGM(DefaultBGM);
                return;
            }
            GameObject asset = Resources.Load<GameObject>(MusicAssetPath + inPath);
            if (asset == null)
            {
                Debug.LogWarning("AudioSingleton PlayBGM() path not found:\n" + inPath);
                return;
            }
            //相同BGM不重新播放
            if (bDefault)
            {
                // Only default requests check for a repeat: if the current BGM's clip name equals
                // inPath, the call does nothing and DefaultBGM is kept.
                if (MyBGM != null && MyBGM.GetComponent<AudioSource>().clip.name == inPath)
                    return;

                DefaultBGM = inPath;
            }

            PlayBGM(asset, bDefault, bLoop, inTime);
        }

        public void PlayBGM(GameObject inObj, bool bDefault = false, bool bLoop = true, float inTime = 2f)
        {
            if (inObj == null)
            {
                return;
            }
            // The old track fades out over the same inTime while the new one fades in, giving a
            // crossfade; MyBGM is cleared first.
            BGMKill(inTime);
            GameObject go = Instantiate(inObj, Vector3.zero, Quaternion.identity) as GameObject;
            if (go == null)
            {
                Debug.LogWarning("AudioSingleton PlayBGM spawn failed by given obj: ", inObj);
                return;
            }
            AudioSource source = go.GetComponent<AudioSource>();
            if (source != null)
            {
                source.mute = bBgmMuted;
                source.loop = bLoop;
            }
            else
            {
                // A music prefab without an AudioSource is discarded, and MyBGM stays null.
                Destroy(go);
                return;
            }
            MyBGM = go.AddComponent<AudioScript>();
            // Auto-kill is off, so the track stays until BGMKill fades it out, which PlayBGM does
            // before starting the next one.
            MyBGM.InitClip(0, false, false, bBgmMuted);
            MyBGM.UpdateMeSmoothly(inTime);
        }

        //確認是否是相同的BGM
        public bool IsSameBgm(string inBgm)
        {
            // Instantiate names clones with a "(Clone)" suffix, so "Title" matches an object named
            // "Title(Clone)".
            if (MyBGM != null && MyBGM.name == inBgm + "(Clone)")
            {
                return true;
            }
            return false;
        }

        //靜音設定
        public void SetAudioMuted(bool inMuted)
        {
            // Only effects started later are affected; sounds already playing keep their mute
            // state.
            bAudioMuted = inMuted;
            IsAudioMuted = inMuted;
        }

        //BGM靜音設定
        public void SetBgmMuted(bool inMuted)
        {
            bBgmMuted = inMuted;
            IsBgmMuted = inMuted;
            if (inMuted)
                BGMPause();
            else
                BGMPlay();
        }

        public void BGMPause()
        {
            if (MyBGM == null)
                return;

            AudioSource source = MyBGM.GetComponent<AudioSource>();
            if (source != null)
            {
                source.Pause();
            }
        }

        public void BGMPlay()
        {
            if (MyBGM == null)
                return;

            AudioSource source = MyBGM.GetComponent<AudioSource>();
            if (source != null)
            {
                source.Play();
                source.mute = bBgmMuted;
            }
        }

        public void BGMKill(float inTime = 2f)
        {
            if (MyBGM != null)
            {
                MyBGM.DestroyMeSmoothly(inTime);
            }
            // MyBGM is cleared at once, even though the old object keeps playing until its fade
            // finishes.
            MyBGM = null;
        }

        public void SetInitState(bool bInit)
        {
            bInitState = bInit;
        }

        //檢查目前音效是否有反應時間
        private bool CheckCreateTime(string inName)
        {
            // Example with CreateLimitTime 0.1: after a call accepted at 5.00 s, a call at 5.05 s
            // fails because 5.10 is not below 5.05, while a call at 5.11 s passes and stores 5.11.
            // Rejected calls leave the stored time unchanged.
            if (!AudioCreateMap.ContainsKey(inName))
            {
                AudioCreateMap.Add(inName, Time.realtimeSinceStartup);
                return true;
            }
            else if (AudioCreateMap[inName] + CreateLimitTime < Time.realtimeSinceStartup)
            {
                AudioCreateMap[inName] = Time.realtimeSinceStartup;
                return true;
            }

            return false;

        }

        //清除時間
        public void ClearAudioMap()
        {
            // Clearing the map lets the next PlayPool of every prefab pass the throttle.
            if (AudioCreateMap != null)
            {
                AudioCreateMap.Clear();
            }
        }
    }
}
