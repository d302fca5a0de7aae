/*
 * Singleton panel base: Awake stores the object as its subclass's static instance, OnDestroy
 * clears it, and Show or ButtonClose toggle the object's active flag.
 */
using UnityEngine;

public class UIBase<T> : MonoBehaviour where T : UIBase<T>
{
    public static T instance;

    protected virtual void Awake()
    {
        instance = (T)this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void ButtonClose()
    {
        gameObject.SetActive(false);
    }
}
