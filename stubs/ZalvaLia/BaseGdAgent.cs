// Stand-in for the publisher SDK's agents (namespace ZalvaLia): no publisher service is reached; it signs in as a local account kept on this machine, lets every game start, and answers every payment as failed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace ZalvaLia
{
	/// <summary>
	/// The SDK's side of the game: each request is answered the way the native SDK answers, by a
	/// message (method name and text) to the game's receiver object, delivered on a later frame.
	/// </summary>
	public abstract class BaseGdAgent
	{
		/// <summary>The object the SDK's answers go to: the game's ZalvaLiaFramework (its object is named after the class).</summary>
		public const string ReceiverObjectName = "ZalviMex.ZalvaLiaFramework";
		/// <summary>File under Application.persistentDataPath that keeps this machine's account id.</summary>
		public const string AccountFileName = "zalvalia_account.txt";

		private static readonly Queue<KeyValuePair<string, string>> answers = new Queue<KeyValuePair<string, string>>();
		private static bool hooked;

		/// <summary>Account id of this machine (set by InitializeHandler).</summary>
		protected string AccountId { get; private set; }
		/// <summary>Session of the current sign-in; empty when signed out.</summary>
		protected string SessionId { get; private set; }

		/// <summary>Reads (or makes, on the first run) the local account; the SDK is then ready.</summary>
		public void InitializeHandler(Action<bool> inCallback)
		{
			bool ok;
			try
			{
				AccountId = LoadAccountId();
				SessionId = string.Empty;
				ok = true;
			}
			catch (Exception e)
			{
				Debug.LogWarning("ZalvaLia SDK: cannot keep the local account: " + e.Message);
				ok = false;
			}
			if (inCallback != null)
				inCallback(ok);
		}

		/// <summary>Signs in as the local account with a new session.</summary>
		public void LoginGame()
		{
			if (string.IsNullOrEmpty(AccountId))
			{
				SendLoginFailed("SDK not initialized");
				return;
			}
			SessionId = Guid.NewGuid().ToString("N");
			SendLoginResult(AccountId, AccountId, SessionId);
		}

		/// <summary>Ends the session; the SDK then tells the game that the player signed out.</summary>
		public void Logout()
		{
			SessionId = string.Empty;
			SendLogout();
		}

		/// <summary>Report of a new character: the stand-in only logs it.</summary>
		public void NewRole(string inRoleName, string inRoleId)
		{
			Debug.Log(string.Format("ZalvaLia SDK: new role {0} ({1})", inRoleName, inRoleId));
		}

		/// <summary>Asks whether the signed-in player may enter the server: always allowed.</summary>
		public void GoGame(string inRoleName, string inRoleId, string inLevel, string inServerId, Action<bool, string> inCallback)
		{
			string info = ToJson(new Dictionary<string, object>
			{
				{ "roleId", inRoleId ?? string.Empty },
				{ "serverId", inServerId ?? string.Empty },
			});
			SendGoGameSuccess(info);
			if (inCallback != null)
				inCallback(true, info);
		}

		/// <summary>The store: there is no payment service, so the purchase fails.</summary>
		public void Pay()
		{
			SendStoreFailed(false, "payment is not available");
		}

		/// <summary>Buying one product: there is no payment service, so the purchase fails.</summary>
		public void SinglePay(string inProductId)
		{
			SendStoreFailed(true, "payment is not available: " + inProductId);
		}

		/// <summary>Resends unfinished purchases: no purchase was ever made.</summary>
		public void CheckPurchase()
		{
			Debug.Log("ZalvaLia SDK: no unfinished purchases");
		}

		public void MemberCenter()
		{
			Debug.Log("ZalvaLia SDK: member center is not available");
		}

		public void ZalvaliaCs()
		{
			Debug.Log("ZalvaLia SDK: customer service is not available");
		}

		/// <summary>No Facebook sign-in here: sharing does not happen.</summary>
		public void FacebookShare(string inTitle, string inDes, string inImgUrl, string inLinkUrl, Action<bool> isCallback)
		{
			Debug.Log("ZalvaLia SDK: Facebook share is not available");
			if (isCallback != null)
				isCallback(false);
		}

		public void FacebookInviteWithFriends(string inTitle, string inDes)
		{
			Debug.Log("ZalvaLia SDK: Facebook invite is not available");
		}

		public void FacebookInviteWithApp(string inDes, string inImgUrl, string inLinkUrl, string inCode)
		{
			Debug.Log("ZalvaLia SDK: Facebook invite is not available");
		}

		public void LineShare(string inDes)
		{
			Debug.Log("ZalvaLia SDK: LINE share is not available");
		}

		/// <summary>A log record that the native SDK passes up: logged.</summary>
		public void OnSDKResult(string inJsonResult)
		{
			Debug.Log("ZalvaLia SDK: " + inJsonResult);
		}

		// How each platform's SDK words its sign-in, sign-out and enter-game answers.
		protected abstract void SendLoginResult(string inUserId, string inToken, string inSessionId);
		protected abstract void SendLogout();
		protected abstract void SendGoGameSuccess(string inInfo);

		private void SendLoginFailed(string inMessage)
		{
			SendToGame("ReceiveLoginFailed", inMessage);
		}

		private void SendStoreFailed(bool bSingleProduct, string inMessage)
		{
			SendToGame(bSingleProduct ? "ReceiveStoreByIdFailed" : "ReceiveStoreFailed", inMessage);
		}

		private static string LoadAccountId()
		{
			string folder = Application.persistentDataPath;
			string path = Path.Combine(folder, AccountFileName);
			if (File.Exists(path))
			{
				string saved = File.ReadAllText(path).Trim();
				if (saved.Length > 0)
					return saved;
			}
			Directory.CreateDirectory(folder);
			string id = "local-" + Guid.NewGuid().ToString("N");
			File.WriteAllText(path, id);
			return id;
		}

		protected static string ToJson(object value)
		{
			return JsonSerializer.Serialize(value, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
		}

		/// <summary>Queues an answer (the receiver's method name and its text) for the next frame, as the native SDK's UnitySendMessage does.</summary>
		protected static void SendToGame(string inMethod, string inMessage)
		{
			if (!hooked)
			{
				hooked = true;
				EngineHost.OnFrame += Deliver;
				EngineHost.OnReset += answers.Clear;
			}
			answers.Enqueue(new KeyValuePair<string, string>(inMethod, inMessage));
		}

		private static void Deliver()
		{
			while (answers.Count > 0)
			{
				KeyValuePair<string, string> answer = answers.Dequeue();
				GameObject receiver = GameObject.Find(ReceiverObjectName);
				if (receiver == null)
				{
					Debug.LogWarning("ZalvaLia SDK: no receiver object for " + answer.Key);
					continue;
				}
				foreach (MonoBehaviour component in receiver.GetComponentsInChildren<MonoBehaviour>(true))
				{
					if (component.gameObject != receiver)
						continue;
					MethodInfo method = component.GetType().GetMethod(answer.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
					if (method != null)
						method.Invoke(component, new object[] { answer.Value });
					else if ((method = component.GetType().GetMethod(answer.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)) != null)
						method.Invoke(component, null);
				}
			}
		}
	}

	/// <summary>The Android SDK's answers (also used in the Windows editor).</summary>
	public class ZalvaLiaAndroid : BaseGdAgent
	{
		protected override void SendLoginResult(string inUserId, string inToken, string inSessionId)
		{
			SendToGame("ReceiveLoginCallback", ToJson(new Dictionary<string, string>
			{
				{ "userid", inUserId },
				{ "token", inToken },
				{ "sessionid", inSessionId },
				{ "fbUserID", string.Empty },
			}));
		}

		protected override void SendLogout()
		{
			SendToGame("ReceiveRelogin", string.Empty);
		}

		protected override void SendGoGameSuccess(string inInfo)
		{
			SendToGame("ReceiveGoGameSuccess", inInfo);
		}
	}

	/// <summary>Platforms without a native SDK: the SDK's answers come as on Android.</summary>
	public class DefaultGdAgent : ZalvaLiaAndroid
	{
	}

	/// <summary>What the iOS SDK reports after a sign-in.</summary>
	[Serializable]
	public class ZalvaLiaResultLogin
	{
		public ZalvaLiaLoginUser user;
	}

	[Serializable]
	public class ZalvaLiaLoginUser
	{
		public string userId;
		public string token;
		public string sessionId;
		public string fbUserID;
	}
}
