using System;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 網路請求錯誤結構
	/// </summary>
	[Serializable]
	public class NetworkError
	{
		/// <summary>
		/// 錯誤代碼
		/// </summary>
		public string code;
		/// <summary>
		/// 錯誤描述
		/// </summary>
		public string description;

		/// <summary>
		/// Gets or sets the code.
		/// </summary>
		/// <value>The code.</value>
		public int Code
		{
			// A null or non-numeric code reads as 0.
			get
			{
				int Result = 0;
				int.TryParse(code, out Result);
				return Result;
			}
			set
			{
				code = value.ToString();
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is an error.
		/// </summary>
		/// <value><c>true</c> if this instance is an error; otherwise, <c>false</c>.</value>
		public bool IsError
		{
			// Only positive codes count as errors. Zero, negative or unparseable codes are treated
			// as success.
			get { return Code > 0; }
		}

		public override string ToString()
		{
			return "Network rqeust error:[" + Code + "][" + description + "]";
		}
	}
	/// <summary>
	/// 道具結構
	/// </summary>
	[Serializable]
	public class Take
	{
		/// <summary>
		/// 類別(0:角色1:裝備2:道具)
		/// </summary>
		public int kind;
		/// <summary>
		/// UUID
		/// </summary>
		public string uuid;
		/// <summary>
		/// 剩餘數量
		/// </summary>
		public int surplusNum;
		/// <summary>
		/// 類別編號
		/// </summary>
		public int id;
		/// <summary>
		/// 前個等級的需要數量
		/// </summary>
		public int bef_cost;

		/// <summary>
		/// Gets the kind of the owner.
		/// </summary>
		/// <value>The kind of the owner.</value>
		public E_OwnerKind OwnerKind
		{
			// Raw kind cast without a range check: 0 character, 1 equipment, 2 item.
			get { return (E_OwnerKind)kind; }
		}
	}
}
