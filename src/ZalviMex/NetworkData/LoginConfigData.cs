using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 伺服器Config
	/// </summary>
	[Serializable]
	public class LoginConfigData
	{
		/// <summary>
		/// 語系
		/// </summary>
		public List<int> language;
		/// <summary>
		/// AssetBundle版本
		/// </summary>
		public string version;
		/// <summary>
		/// 遊戲伺服器
		/// </summary>
		public ServerIpData server_game;
		/// <summary>
		/// 驗證伺服器
		/// </summary>
		public ServerIpData server_verify;

		/// <summary>
		/// Ios updata link
		/// </summary>
		public string update_app_link_ios;

		/// <summary>
		/// Android updata link
		/// </summary>
		public string update_app_link_android;
		
		/// <summary>
		/// Other updata link
		/// </summary>
		public string update_app_link_other;

		/// <summary>
		/// Gets the language setting.
		/// </summary>
		/// <value>The language setting.</value>
		public List<int> LanguageSetting
		{
			// A missing language list defaults to the single entry 0, and that default is kept on
			// the instance.
			get
			{
				if (language != null)
				{
					return language;
				}

				language = new List<int>();
				language.Add(0);

				return language;
			}
		}
	}

	/// <summary>
	///  各伺服器資訊結構
	/// </summary>
	[Serializable]
	public class ServerIpData
	{
		/// <summary>
		/// 伺服器Domain.Ip
		/// </summary>
		public string account_ip;
		/// <summary>
		/// AssetBundle檔案伺服器IP
		/// </summary>
		public string asset_bundle_ip;
	}
}
