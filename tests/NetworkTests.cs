/*
 * Exercises NetWorkManager through a Scene whose peer is the server end of the connection. The
 * tests cover framed send and receive with the wait pool, server errors, heartbeats, a server-side
 * close, a lost connection with resend, a connect failure and HTTP posts. Each test writes or
 * reads raw packets on the peer, then runs frames with Until or Frames until the expected
 * callbacks have happened.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    [Fact]
    public void SendAndReceiveWithTheWaitPool()
    {
        using (Scene scene = new Scene())
        {
            object[] got = null;
            SendPackage send = new SendPackage(1201);
            send.addByte(7);
            send.addShort(-2);
            send.addInt(123456);
            // A string goes out as a 2-byte byte count followed by UTF-8, so "hé" takes 3 bytes.
            send.addString("hé");
            send.Send(1201, ob =>
            {
                ReceiveParse r = scene.Net.GetReceive();
                got = new object[] { r.getByte(), r.getShort(), r.getInt(), r.getLong(), r.getString() };
            }, true);
            Assert.True(UIBase<ConnectPanel>.instance.IsShow());
            // The header is body length 12, protocol 1201 as 4,177, then two zero bytes. The body
            // is 7, -2 as 255,254, 123456 as 0,1,226,64, then 0,3 and "hé".
            Assert.Equal(new byte[] { 0, 0, 0, 12, 4, 177, 0, 0, 7, 255, 254, 0, 1, 226, 64, 0, 3, 104, 195, 169 }, scene.Read());

            byte[] answer = Scene.Packet(1201, (byte)9, (short)-300, 70000, 1234567890123L, "ok");
            // Only 3 bytes go first, so the receiver must hold a partial header across frames
            // until the rest arrives.
            scene.peer.Send(answer, 0, 3, SocketFlags.None);
            scene.Frames(3);
            scene.peer.Send(answer, 3, answer.Length - 3, SocketFlags.None);
            scene.Until(() => got != null);
            Assert.Equal(new object[] { (byte)9, (short)-300, 70000, 1234567890123L, "ok" }, got);
            // The answer empties the wait pool, which hides the panel again.
            Assert.Empty(scene.Net.waitPool);
            Assert.False(UIBase<ConnectPanel>.instance.IsShow());
        }
    }

    [Fact]
    public void ServerErrorShowsItsTextDropsTheHandlerAndEndsTheWaitWrong()
    {
        using (Scene scene = new Scene())
        {
            int failedCalls = 0, nextCalls = 0, right = 0, wrong = 0;
            new SendPackage(1202).Send(1202, ob => failedCalls++);
            scene.Net.AddPool(ob => right++, ob => wrong++, 1202);
            scene.Net.AddEvent(1203, ob => nextCalls++);
            // An SM_PROTOCOL packet carries error text id 1101 and the failing protocol 1202, and
            // it ends that wait through its wrong callback.
            scene.peer.Send(Scene.Packet(NetWorkManager.SM_PROTOCOL, (short)1101, (short)1202));
            scene.Until(() => wrong == 1);
            Assert.Contains("Not enough gold.", scene.Log);
            Assert.Equal(0, right);
            Assert.False(UIBase<ConnectPanel>.instance.IsShow());

            scene.peer.Send(Scene.Packet(1202));
            // 1203 is sent after 1202, so once its handler has run, the 1202 packet has been
            // handled and failedCalls can be checked.
            scene.peer.Send(Scene.Packet(1203));
            scene.Until(() => nextCalls == 1);
            Assert.Equal(0, failedCalls);
        }
    }

    [Fact]
    public void HeartbeatEveryThirtySecondsAndTheReceiveThreadEndsWhenTheServerCloses()
    {
        using (Scene scene = new Scene())
        {
            // One 31-second frame passes the 30-second heartbeat interval, so the next packet read
            // is protocol 101.
            Engine.Step(31);
            Assert.Equal(101, new ReceiveParse(scene.Read()).protocolID);

            // A server that closes the connection cleanly ends the receive thread.
            Thread receive = (Thread)typeof(NetWorkManager).GetField("receiveThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene.Net);
            scene.peer.Close();
            // Waits up to two seconds for the thread to exit.
            Assert.True(receive.Join(2000));
        }
    }

    [Fact]
    public void ServerCloseShowsSignedInElsewhereThenGoesToLogin()
    {
        using (Scene scene = new Scene())
        {
            // Any state other than Login, so the return to Login after OK can be seen.
            GameData.gameState = (GameY.GameState)1;
            scene.peer.Send(Scene.Packet(NetWorkManager.SM_SERVER_CLOSE));
            scene.Until(() => UIBase<GameUIMessageBox>.instance.IsShow());
            Assert.Equal("Your account signed in elsewhere.", UIBase<GameUIMessageBox>.instance.text);
            Assert.Null(scene.Net.client);
            Assert.False(NetData.Connected);
            UIBase<GameUIMessageBox>.instance.ButtonOK();
            Assert.Equal(GameY.GameState.Login, GameData.gameState);
            Assert.False(UIBase<GameUIMessageBox>.instance.IsShow());
        }
    }

    [Fact]
    public void LostConnectionReconnectsAndSendsTheSavedPackageAgain()
    {
        using (Scene scene = new Scene())
        {
            GameData.gameState = (GameY.GameState)1;
            LoseConnection(scene);
            int answers = 0;
            // The send has the wait flag set and goes out on a dead connection; the test expects
            // this package to be resent after reconnecting.
            new SendPackage(1205).Send(1205, ob => answers++, true);
            Assert.Equal("The connection was lost.", UIBase<GameUIMessageBox>.instance.text);
            Assert.Null(scene.Net.client);

            // OK reconnects; the test then accepts the new connection and expects the saved 1205
            // package first.
            UIBase<GameUIMessageBox>.instance.ButtonOK();
            scene.peer = scene.server.AcceptSocket();
            scene.peer.ReceiveTimeout = 5000;
            Assert.Equal(1205, new ReceiveParse(scene.Read()).protocolID);
            Assert.True(UIBase<ConnectPanel>.instance.IsShow());
            scene.peer.Send(Scene.Packet(1205));
            scene.Until(() => answers == 1);
            Assert.False(UIBase<ConnectPanel>.instance.IsShow());

            // At the login screen the box only goes back to Login.
            GameData.gameState = GameY.GameState.Login;
            LoseConnection(scene);
            new SendPackage(1206).Send();
            UIBase<GameUIMessageBox>.instance.ButtonOK();
            scene.Frames(5);
            // No connection is pending after five frames, which shows that OK at Login does not
            // reconnect.
            Assert.False(scene.server.Pending());
            Assert.Null(scene.Net.client);
        }
    }

    static void LoseConnection(Scene scene)
    {
        // Linger on with a zero timeout makes Close reset the connection instead of closing it
        // gracefully.
        scene.peer.LingerState = new LingerOption(true, 0);
        scene.peer.Close();
        // Gives the client time to notice the reset before the next send.
        Thread.Sleep(200);
    }

    [Fact]
    public void ConnectFailureTimesOutAndReports()
    {
        using (Scene scene = new Scene(false))
        {
            Assert.Null(scene.Net.client);
            Assert.True(UIBase<ConnectPanel>.instance.IsShow());
            Assert.True(UIBase<ConnectPanel>.instance.isTimeOut);
            Assert.Contains("Connecting timed out.", scene.Log);
            Assert.Contains("DCAgent.reportError", scene.Log);
        }
    }

    [Fact]
    public void HttpPostRaisesTheBodyOrNull()
    {
        int port = TemplateTests.FreePort();
        // A one-shot HTTP listener on a free local port records the posted form and answers
        // "welcome".
        HttpListener http = new HttpListener();
        http.Prefixes.Add("http://127.0.0.1:" + port + "/");
        http.Start();
        string form = null;
        new Thread(() =>
        {
            HttpListenerContext context = http.GetContext();
            form = new StreamReader(context.Request.InputStream).ReadToEnd();
            byte[] body = Encoding.UTF8.GetBytes("welcome");
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }) { IsBackground = true }.Start();
        using (Scene scene = new Scene())
        {
            List<object[]> received = new List<object[]>();
            scene.Net.AddEvent(NetWorkManager.EVENT_HTTPRECEIVE, ob => received.Add(ob));
            // The expected body encodes the space as "+" and keeps the field order.
            scene.Net.SendHttp("http://127.0.0.1:" + port + "/login", new Dictionary<string, string> { { "user", "a b" }, { "zone", "1" } });
            scene.Until(() => received.Count == 1);
            Assert.Equal("welcome", received[0][0]);
            Assert.Equal("user=a+b&zone=1", form);

            // Nothing listens on this second free port, so the request fails and the handler
            // receives null instead of an argument array.
            scene.Net.SendHttp("http://127.0.0.1:" + TemplateTests.FreePort() + "/", null);
            scene.Until(() => received.Count == 2);
            Assert.Null(received[1]);
        }
        http.Stop();
    }
}
