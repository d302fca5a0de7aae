/*
 * Manager whose only work is dressing models with parts; Init does nothing.
 */
using UnityEngine;

public class InstanceManager : ManagerBase<InstanceManager>, ManagerInterface
{
    public void Init()
    {
    }

    /// <summary>
    /// 给模型挂上武器、身体、翅膀部件，id为0的不挂；美术资源缺失，部件为以id命名的空物体
    /// </summary>
    public void Avatar(Transform mod, int weaponID, int bodyID, int wingID)
    {
        // Parts attach in weapon, body, wing order, so (5, 0, 7) adds children named "5" and then
        // "7".
        foreach (int id in new int[] { weaponID, bodyID, wingID })
        {
            if (id != 0)
            {
                new GameObject(id.ToString()).transform.parent = mod;
            }
        }
    }
}
