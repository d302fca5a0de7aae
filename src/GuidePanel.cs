/*
 * Runs a guide script. AnalysisGuide splits it, sets GuideManager.isGuide and shows the panel and
 * the first step. Each Next advances one step; past the last step it clears the flag, hides the
 * panel and raises GuideManager's finish event. Talk steps log the language text of the next
 * content id, Save steps store progress and advance at once, and other widgets log their
 * parameter.
 */
using UnityEngine;

/// <summary>
/// 新手引导面板：按步骤显示对话和操作提示，点击面板进入下一步
/// </summary>
public class GuidePanel : UIBase<GuidePanel>
{
    string[] steps;
    string[] contents;
    int stepIndex;
    int contentIndex;

    /// <summary>
    /// step为"控件类型[,参数]|…"，content为对话步骤依次使用的多语言id，逗号分隔
    /// </summary>
    public void AnalysisGuide(string step, string content)
    {
        steps = step.Split('|');
        contents = content != null ? content.Split(',') : new string[0];
        stepIndex = 0;
        contentIndex = 0;
        GuideManager.isGuide = true;
        Show();
        ShowStep();
    }

    void ShowStep()
    {
        // The limit of 2 keeps later commas in the parameter, so "4,a,b" gives widget 4 and
        // parameter "a,b".
        string[] spl = steps[stepIndex].Split(new char[] { ',' }, 2);
        GuideManager.GuideWidget widget = (GuideManager.GuideWidget)int.Parse(spl[0]);
        if (widget == GuideManager.GuideWidget.LeftTalk || widget == GuideManager.GuideWidget.RightTalk)
        {
            Debug.Log(widget + ": " + GameYTools.GetLanguage(int.Parse(contents[contentIndex++])));
        }
        else if (widget == GuideManager.GuideWidget.Save)
        {
            ManagerBase<GuideManager>.instance.SaveGuide();
            Next();
        }
        else
        {
            Debug.Log(widget + (spl.Length > 1 ? ": " + spl[1] : string.Empty));
        }
    }

    /// <summary>
    /// 点击面板
    /// </summary>
    public void Next()
    {
        stepIndex++;
        if (stepIndex < steps.Length)
        {
            ShowStep();
        }
        else
        {
            GuideManager.isGuide = false;
            ButtonClose();
            ManagerBase<GuideManager>.instance.DoEvent(GuideManager.EVENT_FINISH);
        }
    }
}
