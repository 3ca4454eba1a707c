using System;
using UnityEngine;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// Account data binary data.
	/// </summary>
	[Serializable]
	public class AccountData
	{
		/// <summary>
		/// The account ID.
		/// </summary>
		public string AccountID;
		/// <summary>
		/// The account password.
		/// </summary>
		public string AccountPassword;
		/// <summary>
		/// The zalvalia token.
		/// </summary>
		public string ZalvaLiaToken;
		/// <summary>
		/// The zalvalia session.
		/// </summary>
		public string ZalvaLiaSession;
		public string FacebookId;

		public eAccountType AccountType;

		/// <summary>
		/// Gets or sets the type of the account.
		/// </summary>
		/// <value>The type of the account.</value>
		public int AccountTypeIdx
		{
			get
			{
				return (int)AccountType;
			}
			set
			{
				AccountType = (eAccountType)value;
			}
		}


		/// <summary>
		/// 重設
		/// </summary>
		public void Reset()
		{
			this.AccountID = string.Empty;
			this.AccountPassword = string.Empty;
			this.AccountType = eAccountType.None;
			this.ZalvaLiaToken = string.Empty;
			this.ZalvaLiaSession = string.Empty;
			this.FacebookId = string.Empty;
		}

		/// <summary>
		/// Clone instance.
		/// </summary>
		/// <returns></returns>
		public AccountData Clone()
		{
			return MemberwiseClone() as AccountData;
		}


		public AccountData()
		{
			this.Reset();
		}

		/// <summary>
		/// The password is left out of this text.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Account: Type{0}\tToken: {1}\tSession: {2}\tFB: {3}", this.AccountType, this.ZalvaLiaToken, this.ZalvaLiaSession, this.FacebookId);
		}
	}

	/// <summary>
	/// Login data helper.
	/// </summary>
	public class AccountHelper
	{
		public const string AccountKey = "AccountData";
		/// <summary>
		/// Save current login data binary.
		/// </summary>
		public static void Save(AccountData inData)
		{
			string buffer = buhoCryptography.ObjectToBinary(inData);
			PlayerPrefs.SetString(AccountKey, buffer);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Load login data by storge.
		/// </summary>
		/// <returns>The load.</returns>
		public static AccountData Load()
		{
			// With nothing stored, a reset, all-empty instance is returned.
			AccountData result = new AccountData();
			string buffer = PlayerPrefs.GetString(AccountKey, string.Empty);
			if (string.IsNullOrEmpty(buffer)) {
				return result;
			}
			result = (AccountData)buhoCryptography.BinaryToObject (buffer);
			return result;
		}

		/// <summary>
		/// Clears the account data.
		/// </summary>
		public static void Clear()
		{
			PlayerPrefs.DeleteKey(AccountKey);
		}

		/// <summary>
		/// Gets a value indicating whether stored account data exists.
		/// </summary>
		/// <value><c>true</c> if have account; otherwise, <c>false</c>.</value>
		public static bool HaveAccount {
			// Checks only that the key exists, not that the stored data can be read back.
			get {
				return PlayerPrefs.HasKey(AccountKey);	
			}
		}

	}
}
