/*
 * Boots the game from the scene's object. Awake publishes the instance; Start initialises the
 * managers, creates four hidden panels and connects to host and port. LoadScene stores the new
 * game state and clears the events of each manager in managerList.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The start: the engine wakes it on the scene's object. Its public fields are the scene's values.
/// </summary>
public class GameControl : MonoBehaviour
{
    public static GameControl instance;
    public static List<ManagerInterface> managerList = new List<ManagerInterface>();

    public string host;//游戏服务器地址
    public int port;//游戏服务器端口
    public string resourceUrl;//资源下载地址

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ManagerBase<NetWorkManager>.instance.Init();
        ManagerBase<GuideManager>.instance.Init();
        ManagerBase<DownloadManager>.instance.Init();
        ManagerBase<InstanceManager>.instance.Init();
        //表格最后加载，加载完成事件才能通知到已注册的管理器
        ManagerBase<XmlManager>.instance.Init();

        CreatePanel<GuidePanel>();
        CreatePanel<ConnectPanel>();
        CreatePanel<GameUIMessageBox>();
        CreatePanel<GameUILogin>();

        ManagerBase<NetWorkManager>.instance.ConnectSocket(host, port);
    }

    void CreatePanel<T>() where T : UIBase<T>
    {
        GameObject panel = new GameObject(typeof(T).Name);
        panel.AddComponent<T>();
        // Awake has already run inside AddComponent, so the panel's static instance exists while
        // the panel starts hidden.
        panel.SetActive(false);
    }

    /// <summary>
    /// 切换场景
    /// </summary>
    public void LoadScene(GameY.GameState state)
    {
        GameData.gameState = state;
        foreach (ManagerInterface manager in managerList)
        {
            manager.ClearEvent();
        }
    }

    void OnDestroy()
    {
        instance = null;
        // The list is static, so it is emptied here rather than carried over to a later
        // GameControl.
        managerList.Clear();
    }
}
