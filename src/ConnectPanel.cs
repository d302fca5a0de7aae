/*
 * Waiting indicator driven by the network manager's wait pool: it appears when the pool gains an
 * entry and hides when the pool empties, while TimeOut shows it with isTimeOut set and logs the
 * timeout text.
 */
using UnityEngine;

/// <summary>
/// 等待服务器回复的转圈提示
/// </summary>
public class ConnectPanel : UIBase<ConnectPanel>
{
    public const int TEXT_TIMEOUT = -20145;
    public bool isTimeOut;

    protected override void Awake()
    {
        base.Awake();
        ManagerBase<NetWorkManager>.instance.AddEvent(NetWorkManager.EVENT_POOL_HAVE, PoolHave, true);
        ManagerBase<NetWorkManager>.instance.AddEvent(NetWorkManager.EVENT_POOL_NONE, PoolNone, true);
    }

    void PoolHave(params object[] ob)
    {
        isTimeOut = false;
        Show();
    }

    void PoolNone(params object[] ob)
    {
        ButtonClose();
    }

    public void TimeOut()
    {
        isTimeOut = true;
        Show();
        Debug.Log(GameYTools.GetLanguage(TEXT_TIMEOUT));
    }
}
