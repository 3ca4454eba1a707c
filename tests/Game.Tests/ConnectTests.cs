using System;
using UGui;
using UnityEngine;
using Xunit;
using ZalviMex.NetworkData;

namespace Game.Tests
{
    /// <summary>
    /// Requests to a local ReplyServer and how their replies and error codes are handled.
    /// </summary>
    public class ConnectTests
    {
        static void StepUntil(Func<bool> inDone)
        {
            DateTime limit = DateTime.Now.AddSeconds(10);
            while (!inDone() && DateTime.Now < limit)
            {
                EngineHost.Step();
                System.Threading.Thread.Sleep(1);
            }
            // Fails the test if the condition is still false after 10 seconds.
            Assert.True(inDone());
        }

        static JSONObject CheckBiscuit()
        {
            JSONObject reply = null;
            bool done = false;
            // The reply comes back through the callback only after the engine is stepped.
            ManagerConnect.Info.DoCheckBiscuit(new JSONObject(), r => { reply = r; done = true; });
            StepUntil(() => done);
            return reply;
        }

        static void Boot(string inServer)
        {
            TestEngine.Fresh();
            EngineHost.ResourcesPath = null; // the game's own Resources
            new GameObject("ManagerMain").AddComponent<ManagerMain>().GameServerIp = inServer;
            ManagerMain.GameMain.Token = "t-1";
            new GameObject("ManagerConnect").AddComponent<ManagerConnect>();
        }

        [Fact]
        public void RepliesAreCheckedByTheirErrorCode()
        {
            using var server = new ReplyServer();
            Boot(server.Url);

            server.Reply = "{\"biscuit\":5,\"error\":{\"code\":\"0\"}}";
            JSONObject reply = CheckBiscuit();
            Assert.Equal("/Info/Info_CheckBiscuit", server.LastPath);
            // The token set in Boot goes with every request.
            Assert.Equal("t-1", server.LastToken);
            Assert.Equal(5, reply.GetIntValue("biscuit"));
            Assert.False(ManagerInfo.CallbackCheck("t", reply)["hasError"].b);
            // A reply without an error shows no message box.
            Assert.Null(CanvasControl.Instance.FindPanel<MessageBox>());

            // A non-zero code counts as an error and brings up a MessageBox.
            server.Reply = "{\"error\":{\"code\":\"1203\"}}";
            Assert.True(ManagerInfo.CallbackCheck("t", CheckBiscuit())["hasError"].b);
            MessageBox box = CanvasControl.Instance.FindPanel<MessageBox>();
            Assert.NotNull(box);
            box.OnButtonConfirmClicked();
            EngineHost.Step();
            // Confirming the box for this code does not open the LoadingPanel.
            Assert.Null(CanvasControl.Instance.FindPanel<LoadingPanel>());
        }

        [Fact]
        public void AReloadCodeSendsThePlayerBackToSignIn()
        {
            using var server = new ReplyServer();
            Boot(server.Url);
            server.Reply = "{\"error\":{\"code\":\"2047\"}}";

            Assert.True(ManagerInfo.CallbackCheck("t", CheckBiscuit())["hasError"].b);
            CanvasControl.Instance.FindPanel<MessageBox>().OnButtonConfirmClicked();
            EngineHost.Step();
            // Unlike 1203, confirming the box for 2047 opens the LoadingPanel.
            Assert.NotNull(CanvasControl.Instance.FindPanel<LoadingPanel>());
        }

        [Fact]
        public void NoReplyIsAnError()
        {
            Boot("http://127.0.0.1:1/");
            JSONObject reply = CheckBiscuit();
            // When no server answers, the callback still runs, with a null reply.
            Assert.True(reply.IsNull);
            Assert.True(ManagerInfo.CallbackCheck("t", reply)["hasError"].b);

            NetworkError error = null;
            // JsonConnectNew reports the failure through a NetworkError instead.
            ManagerConnect.Info.GetComponent<baseConnect>().JsonConnectNew("info/systemMsg", E_ConnectType.Post, new SimpleJson.JsonObject(), (e, r) => error = e, false);
            StepUntil(() => error != null);
            Assert.True(error.IsError);
        }
    }
}
