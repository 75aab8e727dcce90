// Stand-in for the Unity engine's rendering, animation, particles and audio (Renderer, SpriteRenderer,
// MeshRenderer, MeshFilter, Mesh, Sprite, Texture2D, Animator, ParticleSystem, AudioSource,
// AudioClip, AudioListener) and Camera, Canvas, CanvasGroup: they hold their values and draw or
// play nothing. Camera converts between screen and world with plain orthographic math.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);
                Vector2 center = new Vector2((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit);
                return new Bounds(center, size);
            }
        }

        // pivot is given normalised (0..1) as in Unity; Sprite.pivot answers in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>
        /// This is a zero-size box at the transform's position, and MeshRenderer keeps it because
        /// it does not override it; Unity gives the bounds of the renderer's world-space geometry.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = sprite.bounds;
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(local.center), new Vector3(Math.Abs(local.size.x * s.x), Math.Abs(local.size.y * s.y), 0f));
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; private set; }

        /// <summary>
        /// The body is empty, so no normals are computed, unlike Unity.
        /// </summary>
        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

    }

    public sealed class MeshFilter : Component
    {
        private Mesh current;

        public Mesh mesh
        {
            get { return current ??= new Mesh(); }
            set { current = value; }
        }
    }

    // Parameters kept in dictionaries; Play only remembers the state name.
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly HashSet<string> triggers = new HashSet<string>();

        private string state = "";

        public float speed { get; set; } = 1f;

        public void Play(string stateName) => state = stateName;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => ints[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class AudioClip : Object
    {
    }

    // Plays nothing: isPlaying follows Play/Stop.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;

        /// <summary>
        /// The body is empty: no sound plays and isPlaying stays as it was, whereas Unity plays the
        /// clip once.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> all = new List<Camera>();

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float nearClipPlane { get; set; } = 0.3f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        private float Aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] live = all.Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy).ToArray();
                // When no live camera is tagged MainCamera, this falls back to the first live one;
                // Unity returns null in that case.
                return live.FirstOrDefault(c => c.tag == "MainCamera") ?? live.FirstOrDefault();
            }
        }

        // Outside rendering there is no "current" camera in this stand-in; the main one answers.
        public static Camera current => main;

        internal override void OnAttached() => all.Add(this);
        internal override void OnDetached() => all.Remove(this);
        internal static void ResetState() => all.Clear();

        /// <summary>
        /// Camera rotation and the orthographic flag are both ignored, so a perspective camera is
        /// still mapped orthographically, unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float halfH = orthographicSize;
            float halfW = halfH * Aspect;
            return new Vector3(
                p.x + (position.x / pixelWidth - 0.5f) * 2f * halfW,
                p.y + (position.y / pixelHeight - 0.5f) * 2f * halfH,
                p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float halfH = orthographicSize;
            float halfW = halfH * Aspect;
            return new Vector3(
                ((position.x - p.x) / (2f * halfW) + 0.5f) * pixelWidth,
                ((position.y - p.y) / (2f * halfH) + 0.5f) * pixelHeight,
                position.z - p.z);
        }

    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
