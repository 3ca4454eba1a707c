/*
 * Plays a scripted conversation as a dialogue scene with a background, up to three avatar seats,
 * mood emojis, audio and typed text. Play resets all state and starts StartPlayDialogue. That
 * coroutine either swaps the background behind a loading panel after preloading sprites and
 * voices, or only preloads voices, then calls ProcessNextTalk. Each step runs PlayNextTalk, which
 * clears exiting avatars, waits out interludes, stages the speaker, starts audio and types the
 * line with a DOTween text tween. When the tween finishes, OnPlayTextComplete advances MyStep and
 * then waits for a click or schedules the next step. The flags IsPlayStory and IsPlayText decide
 * whether a click is ignored, finishes the text or advances.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Obrivel;
using DG.Tweening;

namespace UGui
{    public class TalkNormalUI : MonoBehaviour
    {
        /// <summary>
        /// Shared DOTween id of the typing tween, so PlayTextComplete and ResetText can complete or
        /// kill it by id without keeping a reference to it.
        /// </summary>
        private const string MyDoTextID = "PlayTextComplete";

        public GameObject TalkRoot;
        public Image BackGroundImage;
        public Image BackGroundBlack;

        public Button SkipButton;
        public Button NextButton;
        public Text TextBoxName;
        public Text TextTalk;
        /// <summary>
        /// Receives the concatenated text and names of every talk in the conversation, written by
        /// CreateConversationCache.
        /// </summary>
        public Text TalkCache;
        public GameObject BoxNameObject;
        /// <summary>
        /// Hint shown after a skippable line with text finishes typing, when the talk does not ask
        /// for ShowClickHint.
        /// </summary>
        public GameObject HintSpriteObject;
        /// <summary>
        /// Hint shown after a skippable line finishes typing when the talk sets ShowClickHint.
        /// </summary>
        public GameObject ContinueHint;
        public Image BoxSpriteLeft;
        public Image BoxSpriteRight;

        public Image AvatarSpriteLeft;
        public Image AvatarSpriteRight;
        public Image AvatarSpriteMid;

        public Image FaceOffLeft;
        public Image FaceOffRight;
        public Image FaceOffMid;

        public Image EmojiLeft;
        public Image EmojiRight;
        public Image EmojiMid;

        public Image TalkBoxImage;

        /// <summary>
        /// The left and right position tweens are restarted to slide an avatar in and played
        /// backwards to slide it out. Their duration is also the time PlayNextTalk waits.
        /// </summary>
        public DOTweenAnimation TalkBoxTween;
        public DOTweenAnimation AvatarLeftPosTween;
        public DOTweenAnimation AvatarRightPosTween;
        /// <summary>
        /// Supplies only a duration. SetAvatarAlpha does the actual mid fade with DOFade on the mid
        /// avatar and its face-off.
        /// </summary>
        public DOTweenAnimation AvatarMidFadeTween;

        /// <summary>
        /// Color tweens run in the opposite direction to their flag: SetAvatarColor plays them
        /// backwards for true (the speaking seat) and forwards for false (the other seats).
        /// </summary>
        public DOTweenAnimation AvatarLeftColorTween;
        public DOTweenAnimation AvatarRightColorTween;
        public DOTweenAnimation AvatarMidColorTween;

        public DOTweenAnimation FaceOffLeftColorTween;
        public DOTweenAnimation FaceOffRightColorTween;
        public DOTweenAnimation FaceOffMidColorTween;

        /// <summary>
        /// Used only by the Toilet talk effect in ProcessEffectNoTarget.
        /// </summary>
        public TalkToiletUI MyToiletManager;
        public CanvasGroup StoryCanvasGroup;
        public CanvasGroup TalkBoxCanvasGroup;

        public GameObject ProcessingObj;

        /// <summary>
        /// Duration of the StoryCanvasGroup fade run by PlayTextAlpha at the start and end of a
        /// dialogue.
        /// </summary>
        public float mTextAlphaSpeed = 0.2f;
        /// <summary>
        /// Seconds per character. GetTalkSpeed scales it and PlayText multiplies it by the line
        /// length to get the tween duration.
        /// </summary>
        public float mTextPlaySpeed = 0.05f;

        /// <summary>
        /// Delay before OnTime's scheduled ProcessNextTalk on auto-advancing lines.
        /// </summary>
        public float WaitTextSec = 1.5f;
        /// <summary>
        /// Extra pause in PlayNextTalk when a talk switches to a different background.
        /// </summary>
        public float WaitTimeAfterChangeBg = 2.0f;

        /// <summary>
        /// Index of the talk to play next. OnPlayTextComplete increments it once per finished line
        /// and OnClickSkip moves it past skippable talks.
        /// </summary>
        private int MyStep;
        /// <summary>
        /// True from SetTalkText until OnPlayTextComplete, so a click during typing finishes the
        /// text instead of advancing.
        /// </summary>
        private bool IsPlayText;
        /// <summary>
        /// True while PlayNextTalk is running, so ProcessNextTalk ignores clicks and Invoke calls
        /// during that time.
        /// </summary>
        private bool IsPlayStory;
        private bool IsChangeBG;
        /// <summary>
        /// Set when the talk has an interlude. Only the interlude panel's completion callback
        /// clears it, and PlayNextTalk polls it every frame.
        /// </summary>
        private bool IsWaitInterlude;
        /// <summary>
        /// Set by PlayTalkBGM whenever a talk starts music, so EndDialogue knows to restore the
        /// default track.
        /// </summary>
        private bool EverChangeBgm;

        private E_Seat curSeat;
        /// <summary>
        /// Seat of the last completed step. PlayNextTalk compares it with curSeat to decide which
        /// seats to dim and whether to clear the speaker's old emoji.
        /// </summary>
        private E_Seat preSeat;

        private baseConversation tempConversation;
        private baseTalk tempTalk;
        private StringBuilder MyBuilder;
        private Action OnPlayComplete;
        /// <summary>
        /// Handle to the current PlayNextTalk coroutine, assigned in ProcessNextTalk and stopped by
        /// OnClickSkip.
        /// </summary>
        private Coroutine TempCoroutine;

        /// <summary>
        /// Voice prefabs loaded by ProcessPreloadVoice. PlayVoice finds them by GameObject name.
        /// </summary>
        private List<GameObject> VoiceList;
        /// <summary>
        /// Voice instance currently playing. KillVoice destroys it before each step and at the end.
        /// </summary>
        private AudioScript tempVoice;

        /// <summary>
        /// Drops the references to the builder, callback, coroutine handle, voice list and current
        /// voice.
        /// </summary>
        private void Destroy()
        {
            MyBuilder = null;
            OnPlayComplete = null;
            TempCoroutine = null;
            if (VoiceList != null)
            {
                VoiceList.Clear();
                VoiceList = null;
            }
            tempVoice = null;
        }

        /// <summary>
        /// Puts every flag, seat and view back to its starting state before a new conversation.
        /// </summary>
        private void Reset()
        {
            OnPlayComplete = null;
            TempCoroutine = null;
            MyStep = 0;
            IsPlayText = false;
            IsPlayStory = false;
            IsChangeBG = false;
            IsWaitInterlude = false;
            EverChangeBgm = false;
            curSeat = E_Seat.None;
            preSeat = E_Seat.None;
            // The builder and the voice list are created lazily here. SetTalkText,
            // CreateConversationCache and PlayVoice depend on this having run, which Play
            // guarantees.
            if (MyBuilder == null)
                MyBuilder = new StringBuilder();
            StringHelper.Clear(MyBuilder);
            if (VoiceList == null)
                VoiceList = new List<GameObject>();
            VoiceList.Clear();

            SetHintSpriteObject(false);
            SetContinueObject(false);

            ResetTalkText();
            // Passing true forces the talk box image enabled, whatever the current talk's
            // SwitchDisplayMode says.
            ShowTalkBoxImage(true);

            UIHelper.SetText(TalkCache, string.Empty);

            SetAvatarSpriteLeft(string.Empty);
            SetAvatarSpriteRight(string.Empty);
            SetAvatarSpriteMid(string.Empty);

            SetEmoji(EmojiLeft);
            SetEmoji(EmojiRight);
            SetEmoji(EmojiMid);

            // Side avatars are sent back along their slide tweens and the mid avatar is faded to
            // zero, so each new speaker enters from the tween's start state.
            SetAvatarPos(AvatarLeftPosTween, false);
            SetAvatarPos(AvatarRightPosTween, false);
            SetAvatarAlpha(AvatarMidFadeTween, false);

            // false dims every seat, so the first speaker is the only one highlighted.
            SetAvatarColorLeft(false);
            SetAvatarColorRight(false);
            SetAvatarColorMid(false);

            UIHelper.SetActive(ProcessingObj, false);
        }

        /// <summary>
        /// Talks must hold at least one entry, because StartPlayDialogue reads Talks[0] right away.
        /// TalkRoot stays hidden until the preload in StartPlayDialogue has finished.
        /// </summary>
        public void Play(baseConversation inTalk, Action inCallback)
        {
            Reset();
            tempConversation = inTalk;
            OnPlayComplete = inCallback;
            UIHelper.SetActive(TalkRoot, false);
            StartCoroutine(StartPlayDialogue());
        }

        /// <summary>
        /// Fades the story canvas out, restores the default music if any talk changed it, and stops
        /// the voice. It then finishes at once over a black background, or runs a closing
        /// transition.
        /// </summary>
        IEnumerator EndDialogue()
        {
            PlayTextAlpha(0f);
            if(EverChangeBgm)
                PlayTalkBGM(AudioSingleton.DefaultSymbol);
            KillVoice();
            // With no background sprite there is nothing to transition away from. The black cover
            // is shown and the callback runs immediately.
            if (IsBackgroundEmpty())
            {
                UIHelper.SetActive(BackGroundBlack, true);
                if (OnPlayComplete != null)
                {
                    OnPlayComplete();
                }
            }
            else
            {
                yield return StartCoroutine(PlayInterlude(()=>
                {
                    // The DefaultStage key clears the background image and shows the black cover,
                    // so the callback runs once the screen is covered.
                    SetBackgroundSprite(ZalviMex.InfoSP.DefaultStage);
                    if (OnPlayComplete != null)
                    {
                        OnPlayComplete();
                    }
                }));
            }
        }

        /// <summary>
        /// MyStep is 0 after Reset, so this reads the first talk.
        /// </summary>
        IEnumerator StartPlayDialogue()
        {
            tempTalk = tempConversation.Talks[MyStep];
            // Forced performances hide Skip and disable Next. For other conversations,
            // CheckButtonActive then applies the first talk's CanSkip.
            ShowSkipBtn(!tempConversation.IsForcePerform);
            NextStepInteractive(!tempConversation.IsForcePerform);
            CheckButtonActive();
            ShowTalkBoxImage();
            SetBoxEdgeSprite(E_Seat.None);
            PlayTextAlpha(1f);
            // The first talk's music starts here, which is why PlayNextTalk only plays BGM once
            // MyStep is above 0.
            PlayTalkBGM(tempTalk.BGM);

            // A new background is prepared behind the loading panel: first the bar, then sprite
            // and voice preloads, then the background is set, and the panel leaves last. When the
            // background stays the same, only voices are preloaded, behind ProcessingObj.
            if (!IsTheSameBackground(tempTalk.BackGround))
            {
                yield return StartCoroutine(PlayInterlude(true));

                yield return StartCoroutine(ProcessPreloadAsset());
                yield return StartCoroutine(ProcessPreloadVoice());

                SetBackgroundSprite(tempTalk.BackGround);
                CreateConversationCache(tempConversation);
                UIHelper.SetActive(TalkRoot, true);
                // Hides the box instantly. SetTalkText fades it back in once a line with text
                // begins.
                HideTalkBox();
                yield return StartCoroutine(PlayInterlude(false));
            }
            else
            {
                UIHelper.SetActive(ProcessingObj, true);
                yield return StartCoroutine(ProcessPreloadVoice());
                UIHelper.SetActive(ProcessingObj, false);
                CreateConversationCache(tempConversation);
                UIHelper.SetActive(TalkRoot, true);
            }

            // Both gating flags are false at this point, so this starts step 0.
            ProcessNextTalk();
        }

        /// <summary>
        /// Cancels the running step, finishes any typing, then advances MyStep past every
        /// consecutive CanSkip talk. Example: CanSkip values [true, true, false, true] with MyStep
        /// 0 end at MyStep 2, so talk 2 plays next. When all the remaining talks are skippable, the
        /// dialogue ends.
        /// </summary>
        public void OnClickSkip()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Stopping the step coroutine cancels any pending avatar, interlude or effect waits.
            // IsPlayStory is cleared by hand because that coroutine no longer reaches its end.
            StopCoroutine(TempCoroutine);
            IsPlayStory = false;
            if (IsPlayText)
            {
                // Completing the tween runs OnPlayTextComplete, which increments MyStep for the
                // current line before the skip loop starts.
                PlayTextComplete();
            }

            for (int i = MyStep; i < tempConversation.Talks.Count; i++)
            {
                if (tempConversation.Talks[i].CanSkip)
                {
                    MyStep += 1;
                }
                else
                {
                    break;
                }
            }

            if (MyStep >= tempConversation.Talks.Count)
            {
                StartCoroutine(EndDialogue());
                return;
            }

            ProcessNextTalk();
        }

        public void OnClickNext()
        {
            // Clicks follow the same path as auto-advance, so the gating in ProcessNextTalk
            // applies to both.
            ProcessNextTalk();
        }

        void OnTime()
        {
            // Invoke calls by method name after WaitTextSec of scaled time, so renaming
            // ProcessNextTalk would silently break auto-advance.
            Invoke("ProcessNextTalk", WaitTextSec);
        }

        /// <summary>
        /// A call during a running step does nothing. A call during typing finishes the text.
        /// Otherwise it either ends the dialogue or starts the next step.
        /// </summary>
        void ProcessNextTalk()
        {
            if (IsPlayStory)
                return;

            if (IsPlayText)
            {
                PlayTextComplete();
                return;
            }

            if (!tempConversation.IsForcePerform)
            {
                // tempTalk is still the previous talk here. The MyStep > 0 check keeps the click
                // sound off the first call from StartPlayDialogue.
                if (tempTalk.CanSkip && MyStep > 0)
                    UIAudioHelper.Play(eAudioType.Talk);
            }

            // Random conversations play one randomly chosen talk. After it, MyStep is 1 and the
            // next call ends the dialogue.
            if (MyStep >= tempConversation.Talks.Count || (tempConversation.IsRandomType && MyStep > 0))
            {
                StartCoroutine(EndDialogue());
                return;
            }

            ResetTalkText();
            // Stops the previous line's voice so voices never overlap between steps.
            KillVoice();
            TempCoroutine = StartCoroutine(PlayNextTalk());
        }

        /// <summary>
        /// Clears the name plate and the text, kills the typing tween and empties the builder for
        /// the next line.
        /// </summary>
        void ResetTalkText()
        {
            SetBoxName(string.Empty);
            ResetText();
            StringHelper.Clear(MyBuilder);
        }

        void SetTalkText()
        {
            // Guards against typing the same line twice.
            if (IsPlayText)
                return;

            IsPlayText = true;
            SetBoxName(tempTalk.CharacterID, tempTalk.CharacterName);

            // Empty lines keep the box hidden by PlayNextTalk. Lines with text fade it in.
            if(tempTalk.Text.Length > 0)
                SetTalkBoxAlpha(false);
            
            MyBuilder.Append(tempTalk.Text);
            // Turns the literal backslash-n pairs in the talk data into real line breaks.
            MyBuilder.Replace("\\n", "\n");
            // Puts the player's saved name wherever the placeholder tag appears.
            MyBuilder.Replace("[s]playname[/s]", ManagerSave.Player.PlayerName);
            // The builder was emptied in ResetTalkText, so it holds only this line.
            PlayText(MyBuilder.ToString(), GetTalkSpeed());
        }

        /// <summary>
        /// Runs once per typed line, either from the tween's OnComplete or straight from PlayText
        /// for empty text. Forced performances and non-skippable lines auto-advance after
        /// WaitTextSec. Other lines show a hint and wait for a click.
        /// </summary>
        void OnPlayTextComplete()
        {
            IsPlayText = false;
            MyStep += 1;

            if (tempConversation.IsForcePerform)
            {
                OnTime();
            }
            else
            {
                if (tempTalk.CanSkip)
                {
                    if (tempTalk.ShowClickHint)
                        SetContinueObject(true);
                    else
                    {
                        // A line with no text gets no hint sprite, so nothing is left on screen
                        // for it.
                        if (!string.IsNullOrEmpty(tempTalk.Text))
                            SetHintSpriteObject(true);
                    }
                }
                else
                {
                    OnTime();
                }
            }
        }

        /// <summary>
        /// Runs one step in this order: choose the talk, hide hints, start any interlude, remove
        /// exiting avatars, wait for the background and the interlude, stage the speaker, start
        /// audio, type the text and run the effect. IsPlayStory stays true throughout.
        /// </summary>
        IEnumerator PlayNextTalk()
        {
            IsPlayStory = true;
            if (tempConversation.IsRandomType)
            {
                int tmptotalcount = tempConversation.Talks.Count;
                // The integer overload of Random.Range excludes its maximum, so any index from 0
                // to Count-1 can be picked.
                tempTalk = tempConversation.Talks[UnityEngine.Random.Range(0, tmptotalcount)];
            }
            else
            {
                tempTalk = tempConversation.Talks[MyStep];
            }

            SetHintSpriteObject(false);
            SetContinueObject(false);

            if (tempTalk.Text.Length == 0)
                HideTalkBox();

            // Both flags must be set before ProcessInterlude, which does nothing when neither is
            // set.
            IsChangeBG = !IsTheSameBackground(tempTalk.BackGround);
            IsWaitInterlude = tempTalk.eInterlude != eInterludeType.None;
            ProcessInterlude();

            CheckButtonActive();

            curSeat = tempTalk.Seat;

            // Each exit first waits for the slide-out or fade to finish, so the sprite is cleared
            // only once it is out of view. Both starts the left and right slides together and
            // waits on the right one's duration.
            switch (tempTalk.ExitSeat)
            {
                case E_Seat.Left:
                    yield return new WaitForSeconds(SetAvatarPos(AvatarLeftPosTween, false));
                    SetAvatarSpriteLeft(string.Empty);
                    SetEmoji(EmojiLeft);
                    break;
                case E_Seat.Right:
                    yield return new WaitForSeconds(SetAvatarPos(AvatarRightPosTween, false));
                    SetAvatarSpriteRight(string.Empty);
                    SetEmoji(EmojiRight);
                    break;
                case E_Seat.Both:
                    SetAvatarPos(AvatarLeftPosTween, false);
                    yield return new WaitForSeconds(SetAvatarPos(AvatarRightPosTween, false));
                    SetAvatarSpriteRight(string.Empty);
                    SetEmoji(EmojiRight);
                    SetAvatarSpriteLeft(string.Empty);
                    SetEmoji(EmojiLeft);
                    break;
                case E_Seat.Mid:
                    yield return new WaitForSeconds(SetAvatarAlpha(AvatarMidFadeTween, false));
                    SetAvatarSpriteMid(string.Empty);
                    SetEmoji(EmojiMid);
                    break;
                case E_Seat.None:
                    break;
            }

            // This fixed pause after a background change is separate from the interlude wait
            // below, and the two add together.
            if (IsChangeBG)
            {
                yield return new WaitForSeconds(WaitTimeAfterChangeBg);
                IsChangeBG = false;
            }

            // The interlude panel's completion callback clears IsWaitInterlude. Until then the
            // step holds here, frame by frame.
            while (IsWaitInterlude)
            {
                yield return new WaitForEndOfFrame();
            }

            switch (curSeat)
            {
                // A talk with no seat clears the stage, but only when someone was on it during the
                // previous step.
                case E_Seat.None:
                    if (preSeat != E_Seat.None)
                    {
                        SetAvatarAlpha(AvatarMidFadeTween, false);
                        SetAvatarPos(AvatarRightPosTween, false);
                        yield return new WaitForSeconds(SetAvatarPos(AvatarLeftPosTween, false));
                        SetAvatarSpriteLeft(string.Empty);
                        SetAvatarSpriteRight(string.Empty);
                        SetAvatarSpriteMid(string.Empty);
                        SetEmoji(EmojiLeft);
                        SetEmoji(EmojiRight);
                        SetEmoji(EmojiMid);
                    }
                    break;
                case E_Seat.Left:
                    // When the speaker comes from another seat, the other seats are dimmed and
                    // their emojis cleared.
                    if(preSeat != E_Seat.Left)
                    {
                        SetAvatarColorRight(false);
                        SetAvatarColorMid(false);
                        SetEmoji(EmojiRight);
                        SetEmoji(EmojiMid);
                    }
                    // The same sprite already sits in the seat, so only the highlight, old emoji
                    // and face-off are updated, with no slide.
                    if (IsSameAvatar(AvatarSpriteLeft, tempTalk.Facial))
                    {
                        if (preSeat == E_Seat.Left)
                        {
                            // The same seat keeps speaking, so it is already highlighted and only
                            // its previous emoji is cleared.
                            SetEmoji(EmojiLeft);
                        }
                        else
                        {
                            SetAvatarColorLeft(true);
                        }
                        SetFaceOff(FaceOffLeft, tempTalk.FaceOff, E_Seat.Left);
                    }
                    else
                    {
                        // A different sprite means the old one slides out, is swapped and
                        // highlighted, and then slides back in, with both slides awaited.
                        yield return new WaitForSeconds(SetAvatarPos(AvatarLeftPosTween, false));
                        SetAvatarSpriteLeft(tempTalk.Facial, tempTalk.FaceOff);
                        SetAvatarColorLeft(true);
                        yield return new WaitForSeconds(SetAvatarPos(AvatarLeftPosTween, true));
                    }
                    // The mood emoji is applied after the avatar is in place, using the transform
                    // settings of the talk's character.
                    SetEmoji(EmojiLeft, tempTalk.Mood, E_Seat.Left);
                    break;
                case E_Seat.Right:
                    if (preSeat != E_Seat.Right)
                    {
                        SetAvatarColorLeft(false);
                        SetAvatarColorMid(false);
                        SetEmoji(EmojiLeft);
                        SetEmoji(EmojiMid);
                    }
                    if (IsSameAvatar(AvatarSpriteRight, tempTalk.Facial))
                    {
                        if (preSeat == E_Seat.Right)
                        {
                            SetEmoji(EmojiRight);
                        }
                        else
                        {
                            SetAvatarColorRight(true);
                        }
                        SetFaceOff(FaceOffRight, tempTalk.FaceOff, E_Seat.Right);
                    }
                    else
                    {
                        yield return new WaitForSeconds(SetAvatarPos(AvatarRightPosTween, false));
                        SetAvatarSpriteRight(tempTalk.Facial, tempTalk.FaceOff);
                        SetAvatarColorRight(true);
                        yield return new WaitForSeconds(SetAvatarPos(AvatarRightPosTween, true));
                    }
                    SetEmoji(EmojiRight, tempTalk.Mood, E_Seat.Right);
                    break;
                // The mid seat fades in and out through SetAvatarAlpha instead of sliding.
                case E_Seat.Mid:
                    if (preSeat != E_Seat.Mid)
                    {
                        SetAvatarColorLeft(false);
                        SetAvatarColorRight(false);
                        SetEmoji(EmojiLeft);
                        SetEmoji(EmojiRight);
                    }
                    if (IsSameAvatar(AvatarSpriteMid, tempTalk.Facial))
                    {
                        if (preSeat == E_Seat.Mid)
                        {
                            SetEmoji(EmojiMid);
                        }
                        else
                        {
                            SetAvatarColorMid(true);
                        }
                        SetFaceOff(FaceOffMid, tempTalk.FaceOff, E_Seat.Mid);
                    }
                    else
                    {
                        yield return new WaitForSeconds(SetAvatarAlpha(AvatarMidFadeTween, false));
                        SetAvatarSpriteMid(tempTalk.Facial, tempTalk.FaceOff);
                        SetAvatarColorMid(true);
                        yield return new WaitForSeconds(SetAvatarAlpha(AvatarMidFadeTween, true));
                    }
                    SetEmoji(EmojiMid, tempTalk.Mood, E_Seat.Mid);
                    break;
                case E_Seat.Both:
                    Debug.LogWarning("TalkPanel:PlayNextTalk E_Seat.Both not implement.");
                    break;
            }

            // Sound effect and voice start only once the speaker is staged, so the voice lines up
            // with the visible avatar.
            PlayTalkAudio(tempTalk.AudioPrefab, tempTalk.AudioDelay);
            PlayVoice(tempTalk.VoicePrefab);
            if (MyStep > 0)
                PlayTalkBGM(tempTalk.BGM);

            // The first talk's box image toggle already ran in StartPlayDialogue. This check keeps
            // it from toggling a second time.
            if (MyStep != 0)
                ShowTalkBoxImage();

            // Mid and None show neither edge sprite.
            SetBoxEdgeSprite(curSeat);
            SetTalkText();
            // The effect runs while the text types. Because IsPlayStory is still true, clicks are
            // ignored until the effect's wait ends.
            yield return StartCoroutine(ProcessTalkEffect());

            // The seat is recorded only after the step completes. A step that OnClickSkip stops
            // therefore leaves preSeat unchanged.
            preSeat = curSeat;
            IsPlayStory = false;
            yield return null;
        }

        IEnumerator ProcessTalkEffect()
        {
            if (tempTalk.eEffectType == eTalkEffect.None)
            {
                yield return null;
            }
            
            float duration = 0f;
            // Target effects return their duration to wait. Both starts the effect on both side
            // avatars and waits on the right one. Any other position runs the no-target effects to
            // completion.
            switch (tempTalk.eEffectPos)
            {
                case E_Seat.Left:
                    duration = ProcessEffectTarget(AvatarSpriteLeft);
                    break;
                case E_Seat.Right:
                    duration = ProcessEffectTarget(AvatarSpriteRight);
                    break;
                case E_Seat.Both:
                    ProcessEffectTarget(AvatarSpriteLeft);
                    duration = ProcessEffectTarget(AvatarSpriteRight);
                    break;
                case E_Seat.Mid:
                    duration = ProcessEffectTarget(AvatarSpriteMid);
                    break;
                default:
                    yield return StartCoroutine(ProcessEffectNoTarget());
                    break;
            }

            yield return new WaitForSeconds(duration);
        }

        /// <summary>
        /// Returns the duration of the chosen shake, or 0 for effect types that need no avatar.
        /// </summary>
        float ProcessEffectTarget(Image inSprite)
        {
            float retVal = 0f;
            switch (tempTalk.eEffectType)
            {
                case eTalkEffect.ShakeNormal:
                    retVal = SetAvatarShake(inSprite);
                    break;
                case eTalkEffect.Frighten:
                    retVal = SetAvatarFrighten(inSprite);
                    break;
                default:
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Toilet hides Skip and the hint, waits for the toilet manager's returned play time, then
        /// hides its avatar. If typing has already finished by then, it schedules auto-advance.
        /// </summary>
        IEnumerator ProcessEffectNoTarget()
        {
            switch (tempTalk.eEffectType)
            {
                case eTalkEffect.Toilet:
                    ShowSkipBtn(false);
                    SetHintSpriteObject(false);
                    if (MyToiletManager != null)
                    {
                        yield return new WaitForSeconds(MyToiletManager.Play());
                        MyToiletManager.ShowAvatarObject(false);
                    }
                    if(!IsPlayText)
                        OnTime();
                    break;
                default:
                    break;
            }
            yield return null;
        }

        float SetAvatarShake(Image inSprite)
        {
            float ret = 0f;
            if (inSprite == null)
                return ret;

            // Shakes the position for 0.4 s, 40 units horizontally and 5 vertically, with 10
            // vibrations, 45 randomness and no snapping.
            Vector3 strength = new Vector3(40f, 5f, 0f);
            int vibrato = 10;
            ret = 0.4f;
            inSprite.transform.DOShakePosition(ret, strength, vibrato, 45f, false);
            return ret;
        }

        float SetAvatarFrighten(Image inSprite)
        {
            float ret = 0f;
            if (inSprite == null)
                return ret;

            // Shakes only the vertical scale, by 0.35, for 0.4 s.
            Vector3 strength = new Vector3(0f, 0.35f, 0f);
            int vibrato = 10;
            ret = 0.4f;
            inSprite.transform.DOShakeScale(ret, strength, vibrato, 45f);
            return ret;
        }

        /// <summary>
        /// Restarting plays the slide-in from its beginning, and playing backwards rewinds it to
        /// hide the avatar. The returned duration lets callers wait. An unassigned tween returns 0,
        /// so callers do not wait.
        /// </summary>
        float SetAvatarPos(DOTweenAnimation inTween, bool forward)
        {
            if (inTween == null)
                return 0f;

            if (forward)
            {
                inTween.DORestart();
            }
            else
            {
                inTween.DOPlayBackwards();
            }
            return inTween.duration;
        }

        void SetAvatarColor(DOTweenAnimation inTween, bool forward)
        {
            if (inTween == null)
                return;

            if (!forward)
            {
                inTween.DOPlayForward();
            }
            else
            {
                inTween.DOPlayBackwards();
            }
        }

        /// <summary>
        /// The passed tween only supplies the duration. The fade always targets the mid avatar and
        /// the mid face-off, ending at 1 for true and 0 for false.
        /// </summary>
        float SetAvatarAlpha(DOTweenAnimation inTween, bool forward)
        {
            if (inTween == null)
                return 0f;

            float endvalue = forward ? 1f : 0f;
            AvatarSpriteMid.DOFade(endvalue, inTween.duration).SetEase(Ease.OutSine);
            FaceOffMid.DOFade(endvalue, inTween.duration).SetEase(Ease.OutSine);
            return inTween.duration;
        }

        /// <summary>
        /// Avatar and face-off share the same highlight state, so the overlay never looks brighter
        /// or dimmer than the face under it.
        /// </summary>
        void SetAvatarColorLeft(bool forward)
        {
            SetAvatarColor(AvatarLeftColorTween, forward);
            SetAvatarColor(FaceOffLeftColorTween, forward);
        }

        void SetAvatarColorRight(bool forward)
        {
            SetAvatarColor(AvatarRightColorTween, forward);
            SetAvatarColor(FaceOffRightColorTween, forward);
        }

        void SetAvatarColorMid(bool forward)
        {
            SetAvatarColor(AvatarMidColorTween, forward);
            SetAvatarColor(FaceOffMidColorTween, forward);
        }

        void SetBoxEdgeSprite(E_Seat inType)
        {
            // Both shows both edges, and None or Mid hides both.
            UIHelper.SetEnable(BoxSpriteLeft, inType == E_Seat.Left || inType == E_Seat.Both);
            UIHelper.SetEnable(BoxSpriteRight, inType == E_Seat.Right || inType == E_Seat.Both);
        }

        /// <summary>
        /// Toggles the box image only on talks with SwitchDisplayMode. With bReset, the image is
        /// forced enabled whatever the talk says.
        /// </summary>
        void ShowTalkBoxImage(bool bReset=false)
        {
            bool result = !UIHelper.GetEnable(TalkBoxImage);
            
            if (bReset)
                result = true;

            if (tempTalk.SwitchDisplayMode || bReset)
                UIHelper.SetEnable(TalkBoxImage, result);
        }

        /// <summary>
        /// The flag is inverted: false fades the box to 1 and true fades it to 0, both over 0.2 s.
        /// </summary>
        void SetTalkBoxAlpha(bool forward)
        {
            float endvalue = forward ? 0f : 1f;
            if (TalkBoxCanvasGroup != null)
                TalkBoxCanvasGroup.DOFade(endvalue, 0.2f).SetEase(Ease.OutSine);
        }

        void HideTalkBox()
        {
            // A zero-duration fade sets the alpha to 0 right away, and through a tween, so a later
            // DOFade can bring it back.
            if (TalkBoxCanvasGroup != null)
                TalkBoxCanvasGroup.DOFade(0f, 0f).SetEase(Ease.OutSine);
        }

        void SetHintSpriteObject(bool enable)
        {
            UIHelper.SetActive(HintSpriteObject, enable);
        }

        void SetContinueObject(bool bActive)
        {
            UIHelper.SetActive(ContinueHint, bActive);
        }

        void EnableSkipBtn(bool enable)
        {
            if (SkipButton != null)
                SkipButton.interactable = enable;
        }

        void ShowSkipBtn(bool bShow)
        {
            UIHelper.SetActive(SkipButton, bShow);
        }

        void NextStepInteractive(bool bActive)
        {
            NextButton.interactable = bActive;
        }

        /// <summary>
        /// Applies each talk's CanSkip only for non-forced conversations. Forced ones keep the
        /// locked state set in StartPlayDialogue.
        /// </summary>
        void CheckButtonActive()
        {
            if (!tempConversation.IsForcePerform)
            {
                ShowSkipBtn(tempTalk.CanSkip);
                NextStepInteractive(tempTalk.CanSkip);
            }
        }

        /// <summary>
        /// An explicit name wins unless it is empty or "0". Without a name, ID 0 hides the name
        /// plate and any other ID shows the character's name from game data.
        /// </summary>
        void SetBoxName(int inID, string inName)
        {
            if (!string.IsNullOrEmpty(inName) && inName != "0")
            {
                if (!BoxNameObject.activeSelf)
                    BoxNameObject.SetActive(true);
                SetBoxName(inName);
            }
            else
            {
                if (inID == 0)
                {
                    BoxNameObject.SetActive(false);
                }
                else
                {
                    if (!BoxNameObject.activeSelf)
                        BoxNameObject.SetActive(true);
                    SetBoxName(ManagerData.GameData.GetCharacter(inID).Name);
                }
            }
        }

        void SetBoxName(string inName)
        {
            UIHelper.SetText(TextBoxName, inName);
        }

        void SetBackgroundSprite(string inStr)
        {
            // An empty key shows the black cover and leaves the current image as it is.
            UIHelper.SetActive(BackGroundBlack, string.IsNullOrEmpty(inStr));
            if (BackGroundImage == null || string.IsNullOrEmpty(inStr))
                return;

            // DefaultStage clears the image, which makes IsBackgroundEmpty true and makes any
            // later named background count as different.
            if (inStr == ZalviMex.InfoSP.DefaultStage)
            {
                UIHelper.SetActive(BackGroundBlack, true);
                BackGroundImage.sprite = null;
                BackGroundImage.enabled = false;
            }
            else
            {
                // Loads asynchronously from the Chapters bundle into the image.
                ManagerBundle.GameBundle.GetSpriteAsync(inStr, E_BundleKind.Chapters, BackGroundImage);
                BackGroundImage.enabled = true;
            }
        }

        /// <summary>
        /// True when there is no image component or no sprite on it.
        /// </summary>
        bool IsBackgroundEmpty()
        {
            if (BackGroundImage == null)
                return true;

            if (BackGroundImage.sprite == null)
                return true;

            return false;
        }

        /// <summary>
        /// Empty or "0" means "keep the current background", so it counts as the same and triggers
        /// no change. Otherwise the key must equal the current sprite's name.
        /// </summary>
        bool IsTheSameBackground(string inStr)
        {
            if (BackGroundImage == null || string.IsNullOrEmpty(inStr) || inStr == "0")
                return true;

            if (BackGroundImage.sprite == null || BackGroundImage.sprite.name != inStr)
                return false;

            return true;
        }

        /// <summary>
        /// Slow settings multiply the per-character time and fast ones divide it. With the default
        /// 0.05: Slow gives 0.2, SuperSlow 0.3, Slow2x 0.1, Fast 0.0125, Fast2x 0.025 and SuperFast
        /// about 0.0083.
        /// </summary>
        float GetTalkSpeed()
        {
            float retVal = mTextPlaySpeed;
            switch (tempTalk.eSpeed)
            {
                case ePlayTextSpeed.Slow:
                    retVal *= 4f;
                    break;
                case ePlayTextSpeed.Fast:
                    retVal /= 4f;
                    break;
                case ePlayTextSpeed.SuperSlow:
                    retVal *= 6f;
                    break;
                case ePlayTextSpeed.SuperFast:
                    retVal /= 6f;
                    break;
                case ePlayTextSpeed.Slow2x:
                    retVal *= 2f;
                    break;
                case ePlayTextSpeed.Fast2x:
                    retVal /= 2f;
                    break;
                default:
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Shows the full-screen panel for 0.3 s, passes inAction as the panel's first callback,
        /// and waits until its second callback clears bWaiting. Without a panel, the coroutine ends
        /// at once and inAction is not invoked.
        /// </summary>
        IEnumerator PlayInterlude(Action inAction)
        {
            bool bWaiting = true;
            float duration = 0.3f;
            FullScreenPanel panel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
            if (panel != null)
            {
                panel.Play(duration, () => {
                    if (inAction != null)
                    {
                        inAction();
                    }
                }, () => {
                    bWaiting = false;
                });
            }
            else
            {
                bWaiting = false;
            }

            while (bWaiting)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// true shows the loading panel in leave mode with a one-step bar and an empty description.
        /// false plays the wave enter. Both wait a fixed second. ProcessPreloadAsset later resets
        /// the bar to the real asset count.
        /// </summary>
        IEnumerator PlayInterlude(bool bFaded)
        {
            LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
            if (bFaded)
            {
                panel.Refresh(LoadingParam.LeaveLoadingBarParam);
                panel.ReSetBar(1, eLoadingPercent.OneByOne);
                panel.SetDescription(string.Empty);
                yield return new WaitForSeconds(1f);
            }
            else
            {
                panel.Refresh(LoadingParam.WaveEnterParam);
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Compares the current sprite's name with the requested facial key, so the avatar is the
        /// same only when the names match exactly.
        /// </summary>
        bool IsSameAvatar(Image targetSprite, string inFacial)
        {
            if (targetSprite == null || targetSprite.sprite == null)
                return false;

            if (targetSprite.sprite.name != inFacial)
                return false;

            return true;
        }

        /// <summary>
        /// An empty facial clears and disables both the avatar and its face-off. Otherwise both are
        /// loaded for this seat.
        /// </summary>
        void SetAvatarSpriteLeft(string inFacial, string inFaceoff="")
        {
            if (string.IsNullOrEmpty(inFacial))
            {
                AvatarSpriteLeft.sprite = null;
                FaceOffLeft.sprite = null;
                AvatarSpriteLeft.enabled = false;
                FaceOffLeft.enabled = false;
            }
            else
            {
                SetSprite(AvatarSpriteLeft, inFacial, E_Seat.Left);
                SetFaceOff(FaceOffLeft, inFaceoff, E_Seat.Left);
            }
        }

        void SetAvatarSpriteRight(string inFacial, string inFaceoff="")
        {
            if (string.IsNullOrEmpty(inFacial))
            {
                AvatarSpriteRight.sprite = null;
                FaceOffRight.sprite = null;
                AvatarSpriteRight.enabled = false;
                FaceOffRight.enabled = false;
            }
            else
            {
                SetSprite(AvatarSpriteRight, inFacial, E_Seat.Right);
                SetFaceOff(FaceOffRight, inFaceoff, E_Seat.Right);
            }
        }

        void SetAvatarSpriteMid(string inFacial, string inFaceoff="")
        {
            if (string.IsNullOrEmpty(inFacial))
            {
                AvatarSpriteMid.sprite = null;
                FaceOffMid.sprite = null;
                AvatarSpriteMid.enabled = false;
                FaceOffMid.enabled = false;
            }
            else
            {
                SetSprite(AvatarSpriteMid, inFacial, E_Seat.Mid);
                SetFaceOff(FaceOffMid, inFaceoff, E_Seat.Mid);
            }
        }

        /// <summary>
        /// Loads the sprite from the Characters bundle. For a real character on a side seat, it
        /// applies PictureDelta (0 for left, 1 for right), TalkScale and a 180° Y mirror from
        /// PictureMirror. The mid seat and ID 0 go back to the origin with no rotation.
        /// </summary>
        void SetSprite(Image targetSprite, string inFacial, E_Seat inSeat = E_Seat.None)
        {
            if (string.IsNullOrEmpty(inFacial))
            {
                targetSprite.sprite = null;
                targetSprite.enabled = false;
            }
            else
            {
                targetSprite.enabled = true;
                ManagerBundle.GameBundle.GetSpriteAsync(inFacial, E_BundleKind.Characters, targetSprite);
                // The character is looked up from tempTalk, so this must run while tempTalk is the
                // talk being staged.
                baseCharacter chara = ManagerData.GameData.GetCharacter(tempTalk.CharacterID);
                Transform tran = targetSprite.transform;
                if (chara.ID != 0 && inSeat != E_Seat.Mid)
                {
                    tran.localPosition = inSeat == E_Seat.Right ? chara.PictureDelta[1] : chara.PictureDelta[0];
                    tran.localScale = new Vector3(chara.TalkScale, chara.TalkScale, 1f);
                    switch (inSeat)
                    {
                        case E_Seat.Left:
                            tran.localEulerAngles = chara.PictureMirror[0] ? new Vector3(0f, 180f, 0f) : Vector3.zero;
                            break;
                        case E_Seat.Right:
                            tran.localEulerAngles = chara.PictureMirror[1] ? new Vector3(0f, 180f, 0f) : Vector3.zero;
                            break;
                        default:
                            tran.localEulerAngles = Vector3.zero;
                            break;
                    }
                }
                else
                {
                    tran.localPosition = Vector3.zero;
                    tran.localEulerAngles = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Empty or "0" hides the overlay. Otherwise it is loaded from the Characters bundle and
        /// placed at the character's FaceOffDelta[1], or at the origin for ID 0.
        /// </summary>
        private void SetFaceOff(Image faceoffSprite, string inFaceoff, E_Seat inSeat = E_Seat.None)
        {
            if (string.IsNullOrEmpty(inFaceoff) || inFaceoff.Equals("0"))
            {
                faceoffSprite.sprite = null;
                faceoffSprite.enabled = false;
            }
            else
            {
                faceoffSprite.enabled = true;
                ManagerBundle.GameBundle.GetSpriteAsync(inFaceoff, E_BundleKind.Characters, faceoffSprite);
                baseCharacter chara = ManagerData.GameData.GetCharacter(tempTalk.CharacterID);
                if (chara.ID != 0)
                {
                    faceoffSprite.transform.localPosition = chara.FaceOffDelta[1];
                }
                else
                {
                    faceoffSprite.transform.localPosition = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// A null image is ignored. The None mood kills the image's tweens and hides it. Any other
        /// mood needs a real character: ID 0 returns without changing the emoji.
        /// </summary>
        void SetEmoji(Image inMoodSprite = null, E_Mood inMood = E_Mood.None, E_Seat inSeat = E_Seat.None)
        {
            if (inMoodSprite == null)
                return;

            if (inMood == E_Mood.None)
            {
                DOTween.Kill(inMoodSprite);
                inMoodSprite.sprite = null;
                inMoodSprite.enabled = false;
                return;
            }

            baseCharacter chara = ManagerData.GameData.GetCharacter(tempTalk.CharacterID);
            if (chara.ID == 0)
                return;

            // The index is the mood's numeric value minus one, so the same index selects
            // EmojiSpriteName, MoodOffsetPos, MoodOffsetScale and MoodOffsetRot. For example, a
            // mood whose value is 3 uses entry 2 of each.
            int index = (int)inMood - 1;
            // Fixed at 1, so the scaled x offset and the Flower move distance stay unchanged.
            float faceSpeedScale = 1f;

            // Emoji sprites come from Resources, not from the asset bundles. A missing sprite
            // hides the emoji.
            Sprite tmpSprite = Resources.Load<Sprite>(ZalviMex.InfoSP.EmojiSpritePath + ZalviMex.InfoSP.EmojiSpriteName[index]);
            if (tmpSprite == null)
            {
                inMoodSprite.sprite = null;
                inMoodSprite.enabled = false;
                return;
            }

            Transform emojiTransform = inMoodSprite.transform;
            inMoodSprite.enabled = true;
            inMoodSprite.sprite = tmpSprite;
            // Set back to opaque white because several moods fade the alpha to 0.
            inMoodSprite.color = Color.white;
            emojiTransform.localPosition = new Vector3(chara.MoodOffsetPos[index].x * faceSpeedScale, chara.MoodOffsetPos[index].y);
            emojiTransform.localScale = new Vector3(chara.MoodOffsetScale[index].x, chara.MoodOffsetScale[index].y, 1f);
            // The mirror follows the talk's own seat, with MoodOffsetRot x used as X rotation and
            // y as Z rotation.
            switch (tempTalk.Seat)
            {
                case E_Seat.Left:
                    emojiTransform.localEulerAngles = chara.PictureMirror[0] ? new Vector3(chara.MoodOffsetRot[index].x, 180f, chara.MoodOffsetRot[index].y) : new Vector3(chara.MoodOffsetRot[index].x, 0f, chara.MoodOffsetRot[index].y);
                    break;
                case E_Seat.Right:
                    emojiTransform.localEulerAngles = chara.PictureMirror[1] ? new Vector3(chara.MoodOffsetRot[index].x, 180f, chara.MoodOffsetRot[index].y) : new Vector3(chara.MoodOffsetRot[index].x, 0f, chara.MoodOffsetRot[index].y);
                    break;
                default:
                    emojiTransform.localEulerAngles = new Vector3(chara.MoodOffsetRot[index].x, 0f, chara.MoodOffsetRot[index].y);
                    break;
            }

            // Kills the transform's earlier tweens so relative moves and scales do not stack when
            // the emoji is reused.
            DOTween.Kill(emojiTransform);
            switch (inMood)
            {
                case E_Mood.Love:
                    // Grows by 0.4 over 0.4 s and yoyos 4 times. An even loop count ends back at
                    // the starting scale.
                    emojiTransform.DOScale(new Vector3(0.4f, 0.4f, 0f), 0.4f).SetRelative().SetLoops(4, LoopType.Yoyo);
                    break;
                case E_Mood.Exclamation:
                    emojiTransform.DOPunchRotation(new Vector3(0f, 0f, -25f), 1f, 5);
                    break;
                case E_Mood.Question:
                    emojiTransform.DOPunchRotation(new Vector3(0f, 0f, -25f), 1f, 5);
                    break;
                case E_Mood.Sweat:
                    emojiTransform.DOLocalMoveY(-60f, 1f).SetRelative();
                    DOTween.ToAlpha(() => inMoodSprite.color, x => inMoodSprite.color = x, 0f, 1f);
                    break;
                case E_Mood.Angry:
                    emojiTransform.DOScale(new Vector3(0.4f, 0.4f, 0f), 0.4f).SetRelative().SetLoops(4, LoopType.Yoyo);
                    break;
                case E_Mood.Flower:
                    float num = faceSpeedScale;
                    emojiTransform.DOLocalMove(new Vector3(num * -30f, num * -30f, 0f), 1f, false).SetRelative();
                    DOTween.ToAlpha(() => inMoodSprite.color, x => inMoodSprite.color = x, 0f, 1f);
                    break;
                case E_Mood.Speechless:
                    emojiTransform.DOLocalMoveY(-20f, 1f, false).SetRelative();
                    emojiTransform.DOScaleY(1.5f, 1f);
                    break;
                case E_Mood.Upset:
                    emojiTransform.DOLocalMove(new Vector3(0f, 30f, 0f), 1f).SetRelative();
                    DOTween.ToAlpha(() => inMoodSprite.color, x => inMoodSprite.color = x, 0f, 1f);
                    break;
                default:
                    // The fallback bobs 25 units up and down forever, until the next SetEmoji
                    // kills it.
                    emojiTransform.DOLocalMoveY(25f, 0.5f, false).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuad);
                    break;
            }
        }

        void PlayTalkAudio(string inAudio, float inDelay)
        {
            if (string.IsNullOrEmpty(inAudio))
                return;

            AudioSingleton.Instance.Play(inAudio, inDelay);
        }

        /// <summary>
        /// An empty key keeps the current music. Any other key switches it and flags EverChangeBgm.
        /// </summary>
        void PlayTalkBGM(string inBGM)
        {
            if (string.IsNullOrEmpty(inBGM))
                return;

            EverChangeBgm = true;
            AudioSingleton.Instance.PlayBGM(inBGM, false);
        }

        /// <summary>
        /// Needs the same voice-enabled and unmuted conditions as ProcessPreloadVoice. Only prefabs
        /// preloaded into VoiceList under a matching name can play.
        /// </summary>
        void PlayVoice(string inVoice)
        {
            if (string.IsNullOrEmpty(inVoice))
                return;

            if (ManagerBundle.NowVoiceKind == eVoiceKind.None || AudioSingleton.Instance.IsAudioMuted)
                return;

            GameObject tempObj = VoiceList.Find(x => x.name == inVoice);
            if (tempObj == null)
                return;

            tempVoice = AudioSingleton.Instance.PlayAudio(tempObj);
        }

        void KillVoice()
        {
            if (tempVoice != null)
            {
                tempVoice.DestroyMe();
                tempVoice = null;
            }
        }

        /// <summary>
        /// Collects the distinct facial and face-off keys and the stage keys (skipping empty, "0"
        /// and DefaultStage). It then sizes the loading bar to their total and loads each one in
        /// turn. Example: 3 distinct sprites and 1 stage give a four-step bar.
        /// </summary>
        IEnumerator ProcessPreloadAsset()
        {
            float startTime = Time.realtimeSinceStartup;
            bool bOK = false;
            List<string> spriteList = new List<string>();
            List<string> stageList = new List<string>();
            int i;
            string strFacial;
            string strFace;
            string strStage;
            for (i = 0; i < tempConversation.Talks.Count; i++)
            {
                strFacial = tempConversation.Talks[i].Facial;
                if (!string.IsNullOrEmpty(strFacial) && !strFacial.Equals("0") && !spriteList.Exists(x => x == strFacial))
                    spriteList.Add(strFacial);

                strFace = tempConversation.Talks[i].FaceOff;
                if (!string.IsNullOrEmpty(strFace) && !strFace.Equals("0") && !spriteList.Exists(x => x == strFace))
                    spriteList.Add(strFace);

                strStage = tempConversation.Talks[i].BackGround;
                if (!string.IsNullOrEmpty(strStage) && !strStage.Equals("0") && !strStage.Equals(ZalviMex.InfoSP.DefaultStage) && !stageList.Exists(x => x == strStage))
                    stageList.Add(strStage);
            }

            LoadingPanel panel = CanvasControl.Instance.FindPanel<LoadingPanel>();
            if(panel != null)
                panel.ReSetBar(spriteList.Count + stageList.Count, eLoadingPercent.OneByOne);
            for (i=0; i<spriteList.Count; i++)
            {
                bOK = false;
                // The flag is reset before every load and set in its callback. The wait loop
                // covers a callback that arrives after the load coroutine itself has returned.
                yield return StartCoroutine(ManagerBundle.GameBundle.BundleSetSprite(spriteList[i], E_BundleKind.Characters, (Sprite outSprite) => {
                    bOK = true;
                    if(panel != null)
                        panel.UpdateBar();
                }));
                while (!bOK)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            for (i = 0; i < stageList.Count; i++)
            {
                bOK = false;
                yield return StartCoroutine(ManagerBundle.GameBundle.BundleSetSprite(stageList[i], E_BundleKind.Chapters, (Sprite outSprite) => {
                    bOK = true;
                    if (panel != null)
                        panel.UpdateBar();
                }));
                while (!bOK)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            spriteList.Clear();
            stageList.Clear();
            yield return new WaitForEndOfFrame();
            Debug.Log("Dialogue preload time: " + (Time.realtimeSinceStartup - startTime));
        }

        /// <summary>
        /// Loads the distinct voice prefab keys from the conversation's BundleKind one at a time.
        /// When voice is off or muted, nothing is collected.
        /// </summary>
        IEnumerator ProcessPreloadVoice()
        {
            float startTime = Time.realtimeSinceStartup;
            bool bOK = false;
            List<string> voiceList = new List<string>();
            bool includeVoice = ManagerBundle.NowVoiceKind != eVoiceKind.None && !AudioSingleton.Instance.IsAudioMuted;

            int i;
            string strVoice;
            for (i = 0; i < tempConversation.Talks.Count; i++)
            {
                if (includeVoice)
                {
                    strVoice = tempConversation.Talks[i].VoicePrefab;
                    if (!string.IsNullOrEmpty(strVoice) && !strVoice.Equals("0") && !voiceList.Exists(x => x == strVoice))
                        voiceList.Add(strVoice);
                }
            }
            
            for (i = 0; i < voiceList.Count; i++)
            {
                bOK = false;
                ManagerBundle.GameBundle.LoadPrefabAsync(tempConversation.BundleKind, voiceList[i], (GameObject callback) =>
                {
                    if (callback != null)
                    {
                        // Null results are not added to the list, but they still count as
                        // finished, so the loop moves on.
                        VoiceList.Add(callback);
                    }
                    bOK = true;
                });
                while (!bOK)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            voiceList.Clear();
            Debug.Log("Voice preload time: " + (Time.realtimeSinceStartup - startTime));
        }

        void PlayTextAlpha(float inAlpha)
        {
            if (StoryCanvasGroup != null)
                StoryCanvasGroup.DOFade(inAlpha, this.mTextAlphaSpeed);
        }

        /// <summary>
        /// Jumps the typing tween to its end, which runs OnPlayTextComplete.
        /// </summary>
        public void PlayTextComplete()
        {
            DOTween.Complete(MyDoTextID);
        }

        public void PlayTextFill(string inStr)
        {
            if (TextTalk == null)
                return;

            TextTalk.text = inStr;
        }

        public void ResetText()
        {
            UIHelper.SetText(TextTalk, string.Empty);
            // Killing the tween does not run OnComplete, so clearing a line never advances MyStep.
            DOTween.Kill(MyDoTextID);
        }

        void PlayText(string inStr, float playSpeed)
        {
            if (TextTalk == null)
                return;

            // Empty text has no tween to wait for, so the completion handler runs directly to keep
            // the flow moving.
            if (string.IsNullOrEmpty(inStr))
            {
                OnPlayTextComplete();
                return;
            }

            // Duration is length times speed: 30 characters at 0.05 s take 1.5 s. AutoKill is off,
            // so the tween stays alive until ResetText kills it by id.
            Tween mytween = TextTalk.DOText(inStr, inStr.Length * playSpeed).SetAutoKill(false).OnComplete(OnPlayTextComplete).SetId(MyDoTextID).SetEase(Ease.Linear);
        }

        public void StringRequestIntexture(string inStr)
        {
            if (TalkCache != null)
                TalkCache.text = inStr;
        }

        /// <summary>
        /// Uses the raw talk text, before newline and player-name replacement. The builder is
        /// cleared afterwards so SetTalkText starts from empty.
        /// </summary>
        public void CreateConversationCache(baseConversation inTalk)
        {
            for (int i = 0; i < inTalk.Talks.Count; i++)
            {
                MyBuilder.Append(inTalk.Talks[i].Text);
                MyBuilder.Append(inTalk.Talks[i].CharacterName);
            }
            StringRequestIntexture(MyBuilder.ToString());
            Obrivel.StringHelper.Clear(MyBuilder);
        }

        /// <summary>
        /// Does nothing when there is neither an interlude nor a background change. Each branch's
        /// first callback swaps the background if needed and hides the box and its edges. The
        /// second clears IsWaitInterlude. Durations: VelnefenChoko 0.3 s, patterned transitions 0.5
        /// s, ScreenFade 1 s, everything else 0.3 s.
        /// </summary>
        void ProcessInterlude()
        {
            if (!IsWaitInterlude && !IsChangeBG)
                return;

            FullScreenPanel panel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
            switch (tempTalk.eInterlude)
            {
                case eInterludeType.VelnefenChoko:
                    panel.PlayVelnefenChoko(0.3f, () => {
                        if (IsChangeBG)
                            SetBackgroundSprite(tempTalk.BackGround);
                        HideTalkBox();
                        SetBoxEdgeSprite(E_Seat.None);
                    }, () => {
                        IsWaitInterlude = false;
                    });
                    break;
                case eInterludeType.BlackParticle:
                case eInterludeType.TopDown:
                case eInterludeType.LeftRightLine:
                case eInterludeType.Chrysanthemum:
                case eInterludeType.Whirlpool:
                case eInterludeType.Simple:
                    panel.PlayTransition(0.5f, TransferPattern(tempTalk.eInterlude), () => {
                        if (IsChangeBG)
                            SetBackgroundSprite(tempTalk.BackGround);
                        HideTalkBox();
                        SetBoxEdgeSprite(E_Seat.None);
                    },
                    () => {
                        IsWaitInterlude = false;
                    });
                    break;
                case eInterludeType.ScreenFade:
                case eInterludeType.None:
                default:
                    panel.Play(tempTalk.eInterlude == eInterludeType.ScreenFade?1f:0.3f, () => {
                        if (IsChangeBG)
                            SetBackgroundSprite(tempTalk.BackGround);
                        HideTalkBox();
                        SetBoxEdgeSprite(E_Seat.None);
                    }, () => {
                        IsWaitInterlude = false;
                    });
                    break;
            }
        }

        /// <summary>
        /// Maps an interlude type to a full-screen pattern. Simple and every type without its own
        /// pattern map to None.
        /// </summary>
        public static FullScreenPanel.eFullScreenPattern TransferPattern(eInterludeType inType)
        {
            switch (inType)
            {
                case eInterludeType.Whirlpool:
                    return FullScreenPanel.eFullScreenPattern.Whirlpool;
                case eInterludeType.BlackParticle:
                    return FullScreenPanel.eFullScreenPattern.BlackParticle;
                case eInterludeType.TopDown:
                    return FullScreenPanel.eFullScreenPattern.TopBottom;
                case eInterludeType.LeftRightLine:
                    return FullScreenPanel.eFullScreenPattern.LeftRightLine;
                case eInterludeType.Simple:
                    return FullScreenPanel.eFullScreenPattern.None;
                case eInterludeType.Chrysanthemum:
                    return FullScreenPanel.eFullScreenPattern.Chrysanthemum;
                case eInterludeType.None:
                case eInterludeType.ScreenFade:
                case eInterludeType.VelnefenChoko:
                default:
                    return FullScreenPanel.eFullScreenPattern.None;
            }
        }
    }
}
