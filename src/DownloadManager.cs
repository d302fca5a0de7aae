/*
 * Downloads the resource files a skill lists from resourceUrl and writes each one into
 * persistentDataPath, running one coroutine per name not seen before.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class DownloadManager : ManagerBase<DownloadManager>, ManagerInterface
{
    HashSet<string> requested = new HashSet<string>();//已请求过的资源

    public void Init()
    {
    }

    /// <summary>
    /// 下载技能用到的资源，每个资源只下载一次
    /// </summary>
    public void DownLoadSkill(SkillData skill)
    {
        foreach (string name in skill.downloadList)
        {
            // The name is marked before its download starts, so a download that fails is not tried
            // again.
            if (requested.Add(name))
            {
                StartCoroutine(DownLoad(name));
            }
        }
    }

    IEnumerator DownLoad(string name)
    {
        // The URL is plain concatenation, so resourceUrl needs its own trailing slash.
        WWW www = new WWW(GameControl.instance.resourceUrl + name);
        yield return www;
        if (www.error == null)
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, name), www.bytes);
        }
        else
        {
            Debug.Log(name + " " + www.error);
        }
    }
}
