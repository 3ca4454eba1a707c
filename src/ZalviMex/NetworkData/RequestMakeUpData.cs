using System;

namespace ZalviMex.NetworkData
{
/// <summary>
/// 角色換裝請求
/// </summary>
[Serializable]
public class RequestMakeUpData
{
	/// <summary>
	///  角色編號
	/// </summary>
	public int character_id;
	/// <summary>
	/// 裝扮編號
	/// </summary>
	public int cosplay_id;
}

}
