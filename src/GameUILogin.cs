/// <summary>
/// ReConnect reopens the socket to GameControl's host and port, then resends SendPackage's saved
/// package when there is one.
/// </summary>
public class GameUILogin : UIBase<GameUILogin>
{
    /// <summary>
    /// 断线重连，并重发保存的包
    /// </summary>
    public void ReConnect()
    {
        ManagerBase<NetWorkManager>.instance.ConnectSocket(GameControl.instance.host, GameControl.instance.port);
        if (SendPackage.saveSend != null)
        {
            SendPackage.saveSend.SendAgain();
        }
    }
}
