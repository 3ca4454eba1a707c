using System;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 更改角色名稱請求
	/// </summary>
	[Serializable]
	public class RequestChangeName
	{
		/// <summary>
		/// 角色ID
		/// </summary>
		public int id;
		/// <summary>
		/// 角色名稱
		/// </summary>
		public string name;
	}

}
