/*
 * Drives sharing to Facebook. A share is gated on a system switch and the login state, then the
 * player sees a confirmation box. If they confirm, a coroutine started on the caller's
 * MonoBehaviour captures the screen as a PNG and adds it to a form. The close callback is kept in
 * a field, so every exit path, whether locked, logged out, declined or shared, can return control
 * to the caller. The serializable types below mirror a friend-list response made of user data,
 * paging cursors and a summary count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine.Events;
using UnityEngine.UI;

namespace Util
{
    public class FaceBookHelpe
    {
        private static FaceBookHelpe instance = null;
        public InputField userInput;
        /// <summary>
        /// Created with new on first access. Because this class is not a MonoBehaviour, coroutines
        /// must run on a component passed in by the caller.
        /// </summary>
        public static FaceBookHelpe Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FaceBookHelpe();
                }
                return instance;
            }
        }

        //是否使用FB登入
        public bool IsFaceBookLogin()
        {
            // The SystemPanel is searched for once and then cached. Login counts as true when that
            // panel reports SystemConnect, or when the saved SignInType is 1.
            if (SystemPanel == null)
            {
                SystemPanel = UGui.CanvasControl.Instance.FindPanel<UGui.SystemPanel>();
            }

            if (SystemPanel != null && SystemPanel.SystemConnect)
                return true;

            return PlayerPrefs.HasKey("SignInType") && PlayerPrefs.GetInt("SignInType", -1) == 1;
        }

        /// <summary>
        /// These fields are shared between FaceBookShare and the coroutine, so a second share call
        /// replaces the message box and callback of the first.
        /// </summary>
        private UGui.MessageBox CurMessageBox;
        private Action ShowEndCallback;
        private UGui.SystemPanel SystemPanel;

        public enum ShareType
        {
            Gacha,
            Battle,
            PetRoom,
        }

        /// <summary>
        /// When sharing is locked or the player is not logged in, the callback runs immediately and
        /// no dialog appears.
        /// </summary>
        public void FaceBookShare(ShareType inType, MonoBehaviour comp, Action inCloseCallback = null)
        {
            ShowEndCallback = inCloseCallback;

            if (SystemSwitchHelper.IsLock(eSystemSwitchType.FacebookShare))
            {
                if (inCloseCallback != null)
                {
                    inCloseCallback.Invoke();
                }
                return;
            }

            //若未登入FB，回復原點
            if (IsFaceBookLogin() == false)
            {
                if (inCloseCallback != null)
                {
                    inCloseCallback.Invoke();
                }
                return;
            }

            //將訊息與截圖一同分享
            string inMessagetString = string.Empty;
            string shareMessageText = string.Empty;

            // An unlisted share type leaves both texts empty.
            switch (inType)
            {
                case ShareType.Gacha:
                    {
                        inMessagetString = LocalizeManager.Instance.GetMessage("FaceBook_ShareGachaMessage");
                        shareMessageText = LocalizeManager.Instance.GetMessage("FaceBook_ShareGacha");
                        break;
                    }
                case ShareType.Battle:
                    inMessagetString = LocalizeManager.Instance.GetMessage("FaceBook_ShareBattleMessage");
                    shareMessageText = LocalizeManager.Instance.GetMessage("FaceBook_ShareBattle");
                    break;
                case ShareType.PetRoom:
                    inMessagetString = LocalizeManager.Instance.GetMessage("FaceBook_SharePetRoomMessage");
                    shareMessageText = LocalizeManager.Instance.GetMessage("FaceBook_SharePetRoom");
                    break;
                default:
                    break;
            }

            // Confirming with publish permission saved as 1 starts the screenshot coroutine on
            // comp. Otherwise it goes to GetPublishPermissions. Declining runs the stored
            // callback.
            CurMessageBox = UGui.MessageBox.ShowConfirmMessage(
                LocalizeManager.Instance.GetMessage("FaceBook_ShareTitle"),
                inMessagetString,
            LocalizeManager.Instance.GetMessage("Button_FaceBookShare"),
            LocalizeManager.Instance.GetMessage("Button_Leave"),
                (result) =>
               {
                   if (result)
                   {
                       //確認FB使用者權限
                       if (IsFaceBookLogin() && PlayerPrefs.GetInt("PublishPermissions", -1) == 1)
                       {
                           comp.StartCoroutine(ShareScreenshot(shareMessageText));
                       }
                       else
                       {
                           GetPublishPermissions(shareMessageText, comp);
                       }
                   }
                   else
                   {
                       if (ShowEndCallback != null)
                       {
                           ShowEndCallback.Invoke();
                       }
                   }
               }
            );
        }

        private void GetPublishPermissions(string inMsg, MonoBehaviour comp)
        {
        }

        /// <summary>
        /// Waits until the confirmation box is no longer active so it is not in the capture, then
        /// waits for the end of the frame so the full frame is rendered before ReadPixels copies
        /// the whole screen into an RGB24 texture.
        /// </summary>
        private IEnumerator ShareScreenshot(string inMsg)
        {
            //顯示提示後，再繼續后續步驟
            while (UGui.UIHelper.GetActive(CurMessageBox))
            {
                yield return true;
            }

            // Depending on your use-case you may want this to happen at a different time
            yield return new WaitForEndOfFrame();

            // Create a texture the size of the screen, RGB24 format
            int width = Screen.width;
            int height = Screen.height;
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

            // Read screen contents into the texture
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            // Encode texture into PNG
            byte[] screenshot = tex.EncodeToPNG();

            var wwwForm = new WWWForm();
            wwwForm.AddBinaryData("image", screenshot, "Screenshot.png");
            wwwForm.AddField("message", inMsg);

            if (ShowEndCallback != null)
            {
                ShowEndCallback.Invoke();
            }
        }

        public void GetMyFriendList(FBResponseFriend inCallback)
        {
        }
    }

    #region //Facebook 反序列化物件定義
    /// <summary>
    /// Field names match the response JSON keys, and unset objects default to null.
    /// </summary>
    [Serializable]
    public class FBResponseFriend
    {
        public List<FBResponseUser> data = null;
        public FBResponsePaging paging = null;
        public FBResponseSummary summary = null;
    }

    [Serializable]
    public class FBResponseUser
    {
        public string id;
        public string name;
        public FBResponsePicture picture = null;
    }

    [Serializable]
    public class FBResponsePicture
    {
        public FBResponseProfilePictureSource data = null;
    }

    [Serializable]
    public class FBResponseProfilePictureSource
    {
        public bool is_silhouette = false;
        public string url;
    }

    [Serializable]
    public class FBResponsePaging
    {
        public FBResponseCursors cursors = null;
    }

    [Serializable]
    public class FBResponseCursors
    {
        public string before = null;
        public string after = null;
    }

    [Serializable]
    public class FBResponseSummary
    {
        public int total_count = 0;
    }
    #endregion

}
