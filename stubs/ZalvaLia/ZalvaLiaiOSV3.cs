// Stand-in for the publisher SDK's iOS agent (global namespace): the local-account SDK of ZalvaLia.BaseGdAgent, answering sign-in, sign-out and enter-game with the iOS SDK's callbacks.
using System.Collections.Generic;

public class ZalvaLiaiOSV3 : ZalvaLia.BaseGdAgent
{
	protected override void SendLoginResult(string inUserId, string inToken, string inSessionId)
	{
		SendToGame("OnGDSdkLoginResult", ToJson(new Dictionary<string, object>
		{
			{ "user", new Dictionary<string, string>
				{
					{ "userId", inUserId },
					{ "token", inToken },
					{ "sessionId", inSessionId },
					{ "fbUserID", string.Empty },
				}
			},
		}));
	}

	protected override void SendLogout()
	{
		SendToGame("OnGDSdkCheckLogout", string.Empty);
	}

	protected override void SendGoGameSuccess(string inInfo)
	{
		SendToGame("OnGDSdkCheckServerResult", inInfo);
	}
}
