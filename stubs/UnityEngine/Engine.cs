// Stand-in for the Unity engine: the scene's objects, their components and the frame loop.
// Only the members that the game's code calls, plus Engine.Step (one frame) and Engine.Quit
// (the application quitting), which the start and the tests use to do the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public Transform transform;
        internal List<MonoBehaviour> components = new List<MonoBehaviour>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform(this);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent, unlike Unity.
            active = value;
        }

        // As the engine does, the new component wakes at once.
        public T AddComponent<T>() where T : MonoBehaviour
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            // Awake runs even on an inactive object, unlike Unity, which waits until the object is
            // active.
            Engine.Call(component, "Awake");
            return component;
        }
    }

    public class Transform
    {
        readonly GameObject owner;
        /// <summary>
        /// A plain field: setting it records no child, unlike Unity, where the parent also lists
        /// the new child.
        /// </summary>
        public Transform parent;

        internal Transform(GameObject owner)
        {
            this.owner = owner;
        }

        public string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }
    }

    public class MonoBehaviour
    {
        class Invoke
        {
            public string method;
            public float next;
            public float rate;
        }

        internal bool started;
        readonly List<Invoke> invokes = new List<Invoke>();
        readonly List<IEnumerator> routines = new List<IEnumerator>();

        public GameObject gameObject { get; internal set; }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(new Invoke { method = methodName, next = Engine.time + time, rate = repeatRate });
        }

        public bool IsInvoking(string methodName)
        {
            return invokes.Exists(i => i.method == methodName);
        }

        public void CancelInvoke(string methodName)
        {
            invokes.RemoveAll(i => i.method == methodName);
        }

        // The routine runs to its first yield at once, then a step each frame.
        public void StartCoroutine(IEnumerator routine)
        {
            // Returns no Coroutine handle, unlike Unity.
            if (routine.MoveNext())
            {
                routines.Add(routine);
            }
        }

        internal void StepInvokes()
        {
            foreach (Invoke i in invokes.ToArray())
            {
                if (invokes.Contains(i) && Engine.time >= i.next)
                {
                    i.next += i.rate;
                    Engine.Call(this, i.method);
                }
            }
        }

        internal void StepRoutines()
        {
            foreach (IEnumerator routine in routines.ToArray())
            {
                WWW www = routine.Current as WWW;
                // Only a WWW is waited for; any other yielded value, such as WaitForSeconds,
                // resumes on the next frame, unlike Unity.
                if (www != null && !www.isDone)
                {
                    continue;
                }
                if (!routine.MoveNext())
                {
                    routines.Remove(routine);
                }
            }
        }
    }

    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static float time;

        // One frame: each live component's Start once, its Update, due invokes, then coroutines.
        public static void Step(float seconds)
        {
            time += seconds;
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeSelf)
                {
                    // Components of an inactive object get no frame, so their coroutines pause and
                    // resume if it is reactivated; Unity stops coroutines when an object is
                    // deactivated.
                    live.AddRange(go.components);
                }
            }
            foreach (MonoBehaviour c in live)
            {
                if (!c.started)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            foreach (MonoBehaviour c in live)
            {
                Call(c, "Update");
            }
            foreach (MonoBehaviour c in live)
            {
                c.StepInvokes();
            }
            foreach (MonoBehaviour c in live)
            {
                c.StepRoutines();
            }
        }

        // The application quits: every component hears OnApplicationQuit, then OnDestroy.
        public static void Quit()
        {
            List<MonoBehaviour> all = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                all.AddRange(go.components);
            }
            foreach (MonoBehaviour c in all)
            {
                Call(c, "OnApplicationQuit");
            }
            foreach (MonoBehaviour c in all)
            {
                Call(c, "OnDestroy");
            }
            objects.Clear();
        }

        // Calls a message by name, private too; an exception is logged, as the engine does.
        internal static void Call(MonoBehaviour c, string method)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        m.Invoke(c, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.Log(e.InnerException);
                    }
                    return;
                }
            }
        }
    }
}
