// Stand-in for the Unity engine's core object model: Object (with Unity's "fake null"), GameObject,
// Component, Behaviour, MonoBehaviour (messages found by reflection, coroutines), Transform,
// RectTransform, ScriptableObject, the yield instructions, Instantiate/Destroy/Find, and the
// frame loop EngineLoop (stand-in only) that a host calls once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;
        private readonly int instanceId = nextInstanceId++;
        private string objectName = "";
        internal bool destroyed;
        internal bool destroyPending;

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName() => objectName;
        internal virtual void SetObjectName(string value) => objectName = value ?? "";

        public int GetInstanceID() => instanceId;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        private static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && destroyed;
        }

        public override int GetHashCode() => instanceId;

        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return (T)(Object)Cloner.CloneGameObject(go, null, false);
            }
            if (original is Component c)
            {
                GameObject copy = Cloner.CloneGameObject(c.gameObject, null, false);
                int index = c.gameObject.comps.IndexOf(c);
                return (T)(Object)copy.comps[index];
            }
            // Any other Object, such as a ScriptableObject, is copied shallowly here, so list and
            // array fields end up shared by the original and the clone. Unity's Instantiate gives
            // the clone its own copies of serialized fields.
            Object clone = (Object)original.MemberwiseClone();
            typeof(Object).GetField(nameof(instanceId), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(clone, nextInstanceId++);
            clone.name = original.name + "(Clone)";
            return (T)clone;
        }

        // Unity destroys at the end of the frame; the object stays usable until then.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.destroyPending)
            {
                return;
            }
            obj.destroyPending = true;
            Runtime.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.sceneHandle = SceneManager.DontDestroyOnLoadHandle;
            }
        }

        // Active objects only, as Unity's default FindObjectsInactive.Exclude.
        public static T[] FindObjectsByType<T>() where T : Object
        {
            // No sort mode is taken, unlike Unity's FindObjectsByType, which requires one. Results
            // come in the order the GameObjects were created.
            List<T> found = new List<T>();
            foreach (GameObject go in Runtime.gameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                // When T is Object, a GameObject that matches skips its own components, so only
                // GameObjects come back. Unity's FindObjectsByType<Object> lists their components
                // as well.
                if (go is T t)
                {
                    found.Add(t);
                    continue;
                }
                foreach (Component c in go.comps)
                {
                    if (c is T tc && !c.destroyed)
                    {
                        found.Add(tc);
                    }
                }
            }
            return found.ToArray();
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            T[] all = FindObjectsByType<T>();
            return all.Length > 0 ? all[0] : null;
        }

    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal RectTransform rectTransform;
        internal bool selfActive = true;
        internal int sceneHandle;
        // Stand-in objects made for unassigned serialized fields answer GetComponent<T> by adding T, for the
        // engine's own components only (this assembly's): the game's own are there only where the scene put them.
        internal bool autoAnswer;
        internal int standInDepth;
        private string objectTag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            sceneHandle = SceneManager.ActiveHandle;
            // Every object gets a RectTransform here, even one outside any canvas. So transform is
            // always a RectTransform and GetComponent<RectTransform>() never gives null. In Unity
            // a plain GameObject has only a Transform.
            rectTransform = new RectTransform();
            rectTransform.go = this;
            comps.Add(rectTransform);
            Runtime.gameObjects.Add(this);
        }

        public Transform transform => rectTransform;
        public GameObject gameObject => this;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && !destroyed && (rectTransform.parentT == null || rectTransform.parentT.go.activeInHierarchy);
        /// <summary>
        /// Any integer is kept here. Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return objectTag; }
            // Any non-empty string is stored, whether it is a defined tag or not. Unity throws
            // when the tag is not defined in the project's tag list.
            set { objectTag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            selfActive = value;
            bool after = activeInHierarchy;
            if (before != after)
            {
                Runtime.ActiveChanged(this, after);
            }
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform))
            {
                return rectTransform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponentNoAnswer(t) == null)
                    {
                        AddComponent(Runtime.Concrete(t) ?? t);
                    }
                }
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType.Name);
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            comps.Add(c);
            c.OnAttached();
            if (c is MonoBehaviour mb)
            {
                Runtime.behaviours.Add(mb);
                // Stand-ins made while filling fields wake after their owner, as if loaded with the scene.
                bool outer = Runtime.deferredWakes == null;
                if (outer)
                {
                    Runtime.deferredWakes = new List<MonoBehaviour>();
                }
                else
                {
                    Runtime.deferredWakes.Add(mb);
                }
                // Unlike Unity, AddComponent at run time also fills the new behaviour's unassigned
                // serialized fields here. It makes blank child objects for GameObject and
                // component references that Unity would leave null.
                StandIns.FillSerializedFields(mb, standInDepth + 1);
                if (outer)
                {
                    List<MonoBehaviour> deferred = Runtime.deferredWakes;
                    Runtime.deferredWakes = null;
                    if (activeInHierarchy && !mb.destroyed)
                    {
                        Runtime.Wake(mb);
                    }
                    foreach (MonoBehaviour d in deferred)
                    {
                        if (!d.destroyed && d.go.activeInHierarchy)
                        {
                            Runtime.Wake(d);
                        }
                    }
                }
            }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component GetComponentNoAnswer(Type type)
        {
            foreach (Component c in comps)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        private bool Answers(Type type) => autoAnswer && !destroyed && typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly;

        internal Component AnswerStandIn(Type type)
        {
            if (!Answers(type))
            {
                return null;
            }
            // In Unity a text, or a layout of the game's children (the stand-in's own parts stand deeper), holds no button
            // or field unless the scene gives it one.
            if (typeof(UI.Selectable).IsAssignableFrom(type) && (GetComponentNoAnswer(typeof(TMPro.TMP_Text)) != null
                || GetComponentNoAnswer(typeof(UI.Text)) != null || rectTransform.children.Any(child => child.go.standInDepth <= standInDepth)))
            {
                return null;
            }
            Type concrete = Runtime.Concrete(type);
            return concrete == null ? null : AddComponent(concrete);
        }

        // A part of a stand-in object (e.g. an input field's text), made on first use.
        internal T StandInChild<T>(string childName)
        {
            GameObject blank = new GameObject(childName);
            blank.autoAnswer = true;
            blank.standInDepth = standInDepth + 1;
            blank.transform.SetParent(transform, false);
            return blank.GetComponent<T>();
        }

        public Component GetComponent(Type type) => GetComponentNoAnswer(type) ?? AnswerStandIn(type);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();

        internal void Collect<T>(List<T> into, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in comps)
            {
                if (c is T t && !c.destroyed)
                {
                    into.Add(t);
                }
            }
            foreach (Transform child in rectTransform.children.ToArray())
            {
                child.go.Collect(into, includeInactive);
            }
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> all = new List<T>();
            Collect(all, includeInactive || !activeInHierarchy);
            if (all.Count > 0)
            {
                return all[0];
            }
            // A text or image asked from below, as a button's label, is a part below it.
            return typeof(UI.Graphic).IsAssignableFrom(typeof(T)) && Answers(typeof(T)) ? StandInChild<T>(name) : (T)(object)AnswerStandIn(typeof(T));
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> all = new List<T>();
            Collect(all, includeInactive);
            return all.ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = rectTransform; t != null; t = t.parentT)
            {
                if (!includeInactive && !t.go.activeInHierarchy && t != rectTransform)
                {
                    continue;
                }
                foreach (Component c in t.go.comps)
                {
                    if (c is T found && !c.destroyed)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        // Active objects only; a '/' in the name is a path from a root object.
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (name.Contains('/'))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in Runtime.gameObjects.ToArray())
                {
                    if (go.rectTransform.parentT != null || go.name != rootName || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in Runtime.gameObjects.ToArray())
            {
                if (go.name == name && !go.destroyed && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Runtime.gameObjects.ToArray())
            {
                // A tag that is not defined gives null in this stub, unlike Unity, which throws.
                if (go.objectTag == tag && !go.destroyed && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

    }

    public class Component : Object
    {
        internal GameObject go;
        // Lifecycle state lives here so that Instantiate (which copies fields below Component) skips it.
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        internal override string GetObjectName() => go != null ? go.name : base.GetObjectName();

        internal override void SetObjectName(string value)
        {
            if (go != null)
            {
                go.name = value;
            }
            else
            {
                base.SetObjectName(value);
            }
        }

        // Called once the component is on its object, before Awake; engine components register here.
        internal virtual void OnAttached()
        {
        }

        internal virtual void OnDetached()
        {
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool behaviourEnabled = true;

        public bool enabled
        {
            get { return behaviourEnabled; }
            set
            {
                if (behaviourEnabled == value)
                {
                    return;
                }
                behaviourEnabled = value;
                if (this is MonoBehaviour mb && go != null && awoken && !destroyed && go.activeInHierarchy)
                {
                    if (value)
                    {
                        Runtime.Enable(mb);
                    }
                    else
                    {
                        Runtime.Disable(mb);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => behaviourEnabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (go == null || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            Runtime.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Runtime.coroutines)
            {
                if (co.owner == this && co.root == routine)
                {
                    co.done = true;
                }
            }
        }

        public void StopAllCoroutines() => Runtime.StopCoroutinesOf(this);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 lp = Vector3.zero;
        private Quaternion lr = Quaternion.identity;
        private Vector3 ls = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = lp + lr * Vector3.Scale(ls, p);
            return parentT == null ? inParent : parentT.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentT == null ? p : parentT.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(lr) * (inParent - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentT != null)
                {
                    t = t.parentT;
                }
                return t;
            }
        }

        public int childCount => children.Count;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT))
            {
                return;
            }
            if (p is not null && (p == this || p.IsChildOf(this)))
            {
                return;
            }
            bool wasActive = go.activeInHierarchy;
            int sceneOfRoot = root.go.sceneHandle;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            parentT?.children.Remove(this);
            parentT = p is null || p.destroyed ? null : p;
            parentT?.children.Add(this);
            if (parentT == null)
            {
                go.sceneHandle = sceneOfRoot;
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = parentT == null ? Vector3.one : parentT.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive)
            {
                Runtime.ActiveChanged(go, nowActive);
            }
        }

        public Transform GetChild(int index) => children[index];

        // Path of child names separated by '/'; inactive children are found too.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.go.name == part && !c.destroyed)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentT)
            {
                if (ReferenceEquals(t, p))
                {
                    return true;
                }
            }
            return false;
        }

        private List<Transform> Siblings()
        {
            if (parentT != null)
            {
                return parentT.children;
            }
            // For a root object, the siblings are the root objects of every scene together,
            // DontDestroyOnLoad included, in creation order. Unity numbers roots within their own
            // scene only.
            return Runtime.gameObjects.Where(g => g.rectTransform.parentT == null).Select(g => (Transform)g.rectTransform).ToList();
        }

        public int GetSiblingIndex() => Siblings().IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // Reordering a root object does nothing here. Unity moves it among its scene's root
            // objects.
            if (parentT == null)
            {
                return;
            }
            parentT.children.Remove(this);
            parentT.children.Insert(Mathf.Clamp(index, 0, parentT.children.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void Rotate(float xAngle, float yAngle, float zAngle) => lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        private Vector2 size = new Vector2(100f, 100f);

        // A child anchored to a point of this rect (anchorMin = anchorMax) keeps its place from that point as the rect is resized.
        public Vector2 sizeDelta
        {
            get { return size; }
            set
            {
                Vector2 change = value - size;
                size = value;
                foreach (Transform child in children)
                {
                    // Only point-anchored children are moved. For example, a child anchored at x 1
                    // under a pivot of 0.5 moves 20 when the width grows by 40. Children stretched
                    // between different anchors are neither moved nor resized here, while Unity
                    // resizes them with their parent.
                    if (child is RectTransform r && r.anchorMin == r.anchorMax)
                    {
                        r.localPosition += new Vector3((r.anchorMin.x - pivot.x) * change.x, (r.anchorMin.y - pivot.y) * change.y, 0f);
                    }
                }
            }
        }

        internal RectTransform()
        {
        }

        // Plain: the anchored position is the local position's x and y.
        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchor reference point. So it equals the
            // local x and y only when that point is the parent's pivot, as with the default centre
            // anchors and pivot.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// The size is sizeDelta whatever the anchors. In Unity, sizeDelta is the size only for
        /// point anchors; otherwise it is added to the span between the anchors.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A null or short array is ignored silently here. Unity logs an error in that case.
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // With a camera, the screen point is converted by ScreenToWorldPoint at distance 0
            // from the camera, not cast as a ray onto the rect's plane. The result is always true,
            // where Unity returns false when that ray misses the plane.
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f)) : (Vector3)screenPoint;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint;

    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f)
                {
                    until = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < until)
                {
                    return true;
                }
                until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private volatile bool done;

        public bool isDone => done;

        internal void Complete() => done = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            NextFrame,
            Seconds,
            FixedUpdate,
            Operation,
            OtherCoroutine,
        }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal WaitKind kind;
        private int resumeFrame;
        private float resumeTime;
        private AsyncOperation operation;
        private Coroutine other;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            switch (kind)
            {
                case WaitKind.NextFrame:
                    return Time.frameCount >= resumeFrame;
                case WaitKind.Seconds:
                    return Time.time >= resumeTime;
                case WaitKind.Operation:
                    return operation.isDone;
                case WaitKind.OtherCoroutine:
                    return other.done;
                default:
                    return false;
            }
        }

        // Runs the coroutine until its next yield.
        internal void Step()
        {
            while (!done)
            {
                if (stack.Count == 0 || owner.destroyed)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case null:
                        kind = WaitKind.NextFrame;
                        resumeFrame = Time.frameCount + 1;
                        return;
                    case WaitForSeconds w:
                        kind = WaitKind.Seconds;
                        resumeTime = Time.time + w.seconds;
                        return;
                    case WaitForFixedUpdate:
                        kind = WaitKind.FixedUpdate;
                        return;
                    case AsyncOperation op:
                        kind = WaitKind.Operation;
                        operation = op;
                        return;
                    case Coroutine c:
                        kind = WaitKind.OtherCoroutine;
                        other = c;
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    default:
                        kind = WaitKind.NextFrame;
                        resumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }
    }

    // Stand-in only: the frame loop a host drives.
    public static class EngineLoop
    {
        // Set by Application.Quit.
        public static bool QuitRequested { get; set; }

        // Upper bound of fixed steps per frame (Unity's maximum delta time of 1/3 s at 0.02).
        public static int MaxFixedStepsPerFrame { get; set; } = 17;

        private static float fixedAccumulator;

        // One frame, in Unity's order.
        public static void Frame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            Runtime.RunStarts();

            fixedAccumulator += Time.deltaTime;
            int steps = 0;
            while (fixedAccumulator >= Time.fixedDeltaTime && steps < MaxFixedStepsPerFrame)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                steps++;
                Time.BeginFixedStep();
                Runtime.CallAll("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Runtime.RunCoroutines(Coroutine.WaitKind.FixedUpdate);
                Time.EndFixedStep();
                Runtime.RunStarts();
            }
            if (steps == MaxFixedStepsPerFrame)
            {
                fixedAccumulator = 0f;
            }

            Physics2D.SendMouseEvents();
            Runtime.RunStarts();
            Runtime.CallAll("Update");
            Runtime.RunCoroutines(null);
            Runtime.CallAll("LateUpdate");
            Runtime.FlushDestroys();
            SceneManager.ProcessPendingLoad();
        }

        // Forgets every object, scene, input and time state (for tests).
        public static void Reset()
        {
            foreach (GameObject go in Runtime.gameObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.comps)
                {
                    c.destroyed = true;
                }
            }
            Runtime.gameObjects.Clear();
            Runtime.behaviours.Clear();
            Runtime.pendingStart.Clear();
            Runtime.coroutines.Clear();
            Runtime.destroyQueue.Clear();
            Runtime.deferredWakes = null;
            Physics2D.ResetState();
            Camera.ResetState();
            UnityEngine.EventSystems.EventSystem.current = null;
            Time.ResetState();
            Input.ResetState();
            SceneManager.ResetState();
            fixedAccumulator = 0f;
            QuitRequested = false;
        }
    }

    // Engine bookkeeping shared by the stand-ins.
    internal static class Runtime
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static List<MonoBehaviour> deferredWakes;

        private static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();

        // Abstract engine types answered with a concrete one when a stand-in object is asked for them.
        private static readonly Dictionary<Type, Type> concreteFor = new Dictionary<Type, Type>();

        internal static void RegisterConcrete(Type abstractType, Type concreteType) => concreteFor[abstractType] = concreteType;

        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface)
            {
                return t;
            }
            if (concreteFor.Count == 0)
            {
                RegisterConcrete(typeof(Collider2D), typeof(BoxCollider2D));
                RegisterConcrete(typeof(Renderer), typeof(SpriteRenderer));
                RegisterConcrete(typeof(UI.Graphic), typeof(UI.Image));
                RegisterConcrete(typeof(UI.MaskableGraphic), typeof(UI.Image));
                RegisterConcrete(typeof(TMPro.TMP_Text), typeof(TMPro.TextMeshProUGUI));
            }
            if (concreteFor.TryGetValue(t, out Type c))
            {
                return c;
            }
            Type[] types;
            try
            {
                types = t.Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(x => x != null).ToArray();
            }
            Type found = types.Where(x => !x.IsAbstract && t.IsAssignableFrom(x) && typeof(Component).IsAssignableFrom(x)).OrderBy(x => x.FullName).FirstOrDefault();
            concreteFor[t] = found;
            return found;
        }

        // A Unity message: declared anywhere below MonoBehaviour in the type chain, any access; first found wins.
        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            lock (messageCache)
            {
                if (messageCache.TryGetValue(key, out MethodInfo cached))
                {
                    return cached;
                }
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && (m.GetParameters().Length == argCount || (found == null && m.GetParameters().Length == 0)))
                    {
                        found = m;
                        if (m.GetParameters().Length == argCount)
                        {
                            break;
                        }
                    }
                }
            }
            lock (messageCache)
            {
                messageCache[key] = found;
            }
            return found;
        }

        internal static bool HasMessage(MonoBehaviour mb, string name, int argCount = 0) => FindMessage(mb.GetType(), name, argCount) != null;

        // Calls a message; an exception is logged (as Unity does) and the loop goes on.
        internal static void Send(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, arg == null ? 0 : 1);
            if (m == null)
            {
                return;
            }
            object result;
            try
            {
                result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }
            // Any message that returns an IEnumerator runs as a coroutine here, Awake and Update
            // included. Unity runs only some messages, such as Start, as coroutines.
            if (result is IEnumerator routine && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.StartCoroutine(routine);
            }
        }

        // Awake (once), then OnEnable if enabled; Start is queued.
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake", null);
            }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.go.activeInHierarchy)
            {
                Enable(mb);
            }
        }

        internal static void Enable(MonoBehaviour mb)
        {
            mb.enableCalled = true;
            Send(mb, "OnEnable", null);
            if (!mb.started && !pendingStart.Contains(mb))
            {
                pendingStart.Add(mb);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled)
            {
                return;
            }
            mb.enableCalled = false;
            Send(mb, "OnDisable", null);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.comps.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (nowActive && go.activeInHierarchy)
                    {
                        Wake(mb);
                    }
                    else if (!nowActive)
                    {
                        if (mb.awoken)
                        {
                            Disable(mb);
                        }
                        StopCoroutinesOf(mb);
                    }
                }
            }
            foreach (Transform child in go.rectTransform.children.ToArray())
            {
                if (child.go.selfActive)
                {
                    ActiveChanged(child.go, nowActive);
                }
            }
        }

        internal static void StopCoroutinesOf(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (object)mb)
                {
                    co.done = true;
                }
            }
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 10 && pendingStart.Count > 0; pass++)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                bool any = false;
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroyed || mb.started)
                    {
                        pendingStart.Remove(mb);
                        continue;
                    }
                    if (mb.enableCalled && mb.enabled && mb.go.activeInHierarchy)
                    {
                        pendingStart.Remove(mb);
                        mb.started = true;
                        any = true;
                        Send(mb, "Start", null);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        internal static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.started && mb.enableCalled && mb.enabled && mb.go.activeInHierarchy && HasMessage(mb, message))
                {
                    Send(mb, message, null);
                }
            }
        }

        internal static void RunCoroutines(Coroutine.WaitKind? kind)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                bool ready = kind.HasValue ? co.kind == kind.Value : co.Ready();
                if (ready)
                {
                    co.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void FlushDestroys()
        {
            for (int pass = 0; pass < 100 && destroyQueue.Count > 0; pass++)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    ActiveChanged(go, false);
                }
                DestroyHierarchy(go);
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
            }
            else if (o is Transform)
            {
                Debug.LogWarning("Destroying the transform component is not allowed.");
                o.destroyPending = false;
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken)
                    {
                        Disable(mb);
                    }
                    StopCoroutinesOf(mb);
                    if (mb.awoken)
                    {
                        Send(mb, "OnDestroy", null);
                    }
                    behaviours.Remove(mb);
                    pendingStart.Remove(mb);
                }
                c.OnDetached();
                c.destroyed = true;
                c.go?.comps.Remove(c);
            }
            else
            {
                // A ScriptableObject is only marked destroyed here. Its OnDisable and OnDestroy
                // are not called, unlike in Unity.
                o.destroyed = true;
            }
        }

        private static void DestroyHierarchy(GameObject go)
        {
            foreach (Component c in go.comps.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutinesOf(mb);
                    if (mb.awoken && !mb.destroyed)
                    {
                        Send(mb, "OnDestroy", null);
                    }
                    behaviours.Remove(mb);
                    pendingStart.Remove(mb);
                }
                c.OnDetached();
                c.destroyed = true;
            }
            foreach (Transform child in go.rectTransform.children.ToArray())
            {
                DestroyHierarchy(child.go);
            }
            go.destroyed = true;
            gameObjects.Remove(go);
        }
    }

    // Unassigned serialized fields, filled as Unity's loader would, with blank stand-in objects.
    internal static class StandIns
    {
        internal const int MaxDepth = 3;

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static bool IsSerializableClass(Type t)
        {
            if (!t.IsClass || t.IsAbstract || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            string ns = t.Namespace ?? "";
            // Generic classes are never filled or copied here, though Unity serializes fields
            // whose type is a generic Serializable class.
            if (ns.StartsWith("System") || ns.StartsWith("Newtonsoft") || t.IsGenericType)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static IEnumerable<FieldInfo> FieldsBelow(Type type, Type stop)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return f;
                }
            }
        }

        internal static void FillSerializedFields(MonoBehaviour mb, int depth)
        {
            foreach (FieldInfo f in FieldsBelow(mb.GetType(), typeof(MonoBehaviour)))
            {
                // The engine's own components initialise their fields themselves.
                if (f.DeclaringType.Assembly == typeof(Object).Assembly || !IsSerialized(f))
                {
                    continue;
                }
                try
                {
                    FillField(mb, f, mb, depth, 0);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Stand-in for field " + f.Name + ": " + e.Message);
                }
            }
        }

        private static void FillField(object target, FieldInfo f, MonoBehaviour owner, int depth, int nesting)
        {
            object current = f.GetValue(target);
            Type ft = f.FieldType;
            if (current is Object uo && !uo)
            {
                current = null;
            }
            if (current != null)
            {
                // Nested Serializable objects are filled at most five levels deep here, and new
                // ones are created under the same limit. Unity's serializer goes ten levels deep.
                if (nesting < 5 && IsSerializableClass(current.GetType()))
                {
                    FillPlainObject(current, owner, depth, nesting + 1);
                }
                return;
            }
            if (ft == typeof(string))
            {
                f.SetValue(target, "");
            }
            else if (ft.IsArray)
            {
                f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
            }
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                f.SetValue(target, Activator.CreateInstance(ft));
            }
            else if (ft == typeof(GameObject))
            {
                // Unity leaves an unassigned reference field null. Here, up to depth 3, a
                // GameObject field gets a new blank child of the owner, and a component field gets
                // such a child carrying a concrete type of that component.
                if (depth <= MaxDepth)
                {
                    f.SetValue(target, MakeBlank(f.Name, owner, depth));
                }
            }
            else if (typeof(Component).IsAssignableFrom(ft))
            {
                if (depth <= MaxDepth)
                {
                    Type concrete = Runtime.Concrete(ft);
                    if (concrete != null)
                    {
                        f.SetValue(target, MakeBlank(f.Name, owner, depth).AddComponent(concrete));
                    }
                }
            }
            else if (typeof(Events.UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract)
            {
                f.SetValue(target, Activator.CreateInstance(ft));
            }
            else if (nesting < 5 && IsSerializableClass(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object value = Activator.CreateInstance(ft, true);
                f.SetValue(target, value);
                FillPlainObject(value, owner, depth, nesting + 1);
            }
        }

        private static void FillPlainObject(object value, MonoBehaviour owner, int depth, int nesting)
        {
            foreach (FieldInfo f in FieldsBelow(value.GetType(), null))
            {
                if (IsSerialized(f))
                {
                    FillField(value, f, owner, depth, nesting);
                }
            }
        }

        private static GameObject MakeBlank(string fieldName, MonoBehaviour owner, int depth)
        {
            GameObject blank = new GameObject(fieldName);
            blank.autoAnswer = true;
            blank.standInDepth = depth;
            blank.transform.SetParent(owner.transform, false);
            return blank;
        }
    }

    // Instantiate: copies a hierarchy, its components and their fields, with inner references remapped.
    internal static class Cloner
    {
        internal static GameObject CloneGameObject(GameObject original, Transform parent, bool worldStays)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject root = CopyStructure(original, map, pairs);
            root.name = original.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                // Every instance field below Component is copied, private and unserialized ones
                // too. Objects of classes not marked Serializable, such as dictionaries, are
                // shared with the original rather than copied. Unity's clone copies only
                // serialized fields and leaves the rest as the constructor set them.
                foreach (FieldInfo f in StandIns.FieldsBelow(from.GetType(), typeof(Component)))
                {
                    // The hierarchy links were rebuilt by CopyStructure.
                    if (f.DeclaringType == typeof(Transform) && f.FieldType != typeof(Vector3) && f.FieldType != typeof(Quaternion))
                    {
                        continue;
                    }
                    f.SetValue(to, MapValue(f.GetValue(from), map, 0));
                }
            }
            root.transform.position = original.transform.position;
            root.transform.rotation = original.transform.rotation;
            foreach (var (_, to) in pairs)
            {
                if (!(to is Transform))
                {
                    to.OnAttached();
                }
            }
            if (root.activeInHierarchy)
            {
                Runtime.ActiveChanged(root, true);
            }
            return root;
        }

        private static GameObject CopyStructure(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject copy = new GameObject(original.name);
            copy.selfActive = original.selfActive;
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.autoAnswer = original.autoAnswer;
            copy.standInDepth = original.standInDepth;
            map[original] = copy;
            map[original.transform] = copy.transform;
            pairs.Add((original.rectTransform, copy.rectTransform));
            foreach (Component c in original.comps)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                copy.comps.Add(cc);
                if (cc is MonoBehaviour mb)
                {
                    Runtime.behaviours.Add(mb);
                }
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (Transform child in original.rectTransform.children)
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject childCopy = CopyStructure(child.go, map, pairs);
                childCopy.rectTransform.parentT = copy.rectTransform;
                copy.rectTransform.children.Add(childCopy.rectTransform);
            }
            return copy;
        }

        private static object MapValue(object value, Dictionary<Object, Object> map, int nesting)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object uo:
                    return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
                case string:
                    return value;
                // The new instance also drops persistent listeners, which Unity's Instantiate does
                // copy.
                case Events.UnityEventBase ev:
                    // Listeners added from code are not serialized, so a copy starts empty.
                    return Activator.CreateInstance(ev.GetType());
            }
            Type t = value.GetType();
            if (t.IsValueType)
            {
                return value;
            }
            if (nesting > 10)
            {
                return value;
            }
            if (value is Array arr && arr.Rank == 1)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(MapValue(arr.GetValue(i), map, nesting + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(MapValue(item, map, nesting + 1));
                }
                return list;
            }
            if (StandIns.IsSerializableClass(t))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in StandIns.FieldsBelow(t, null))
                {
                    f.SetValue(copy, MapValue(f.GetValue(value), map, nesting + 1));
                }
                return copy;
            }
            return value;
        }
    }
}
