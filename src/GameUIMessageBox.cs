/*
 * Message box that holds one OK callback; ButtonOK hides the box and then runs that callback at
 * most once.
 */
using UnityEngine;
using System;

public class GameUIMessageBox : UIBase<GameUIMessageBox>
{
    public string text;
    Action okCallback;

    public void ShowMessageBox(string text, Action callback)
    {
        this.text = text;
        okCallback = callback;
        Show();
        Debug.Log(text);
    }

    /// <summary>
    /// 确定按钮
    /// </summary>
    public void ButtonOK()
    {
        ButtonClose();
        Action callback = okCallback;
        // The field is cleared before the call, so a callback that opens a new box keeps that
        // box's callback.
        okCallback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
