// Stand-in for the engine's built-in components (UnityEngine): bodies, colliders, the ray query,
// animation state, sound, textures and the GUI layer. No renderer, solver or audio output: what a
// player would hear or see off-screen is one Debug.Log line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;

        /// <summary>A force over one physics step (the frame's step here).</summary>
        public void AddForce(Vector3 force) { velocity += force / mass * Time.deltaTime; }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class ParticleSystem : Component
    {
        public void Play() { Debug.Log("effect " + name); }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash;
    }

    public class Animator : Behaviour
    {
        int state;

        public void CrossFade(string stateName, float transitionDuration) { CrossFade(StringToHash(stateName), transitionDuration); }
        public void CrossFade(int stateNameHash, float transitionDuration) { state = stateNameHash; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { nameHash = state }; }

        /// <summary>FNV-1a of the name: the same number on every run.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
                h = (h ^ c) * 16777619;
            return (int)h;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, isPlaying;

        public void Play()
        {
            isPlaying = clip != null;
            Debug.Log("bgm " + (clip != null ? clip.name : "(no clip)"));
        }

        public void Pause()
        {
            isPlaying = false;
            Debug.Log("bgm paused");
        }

        public void PlayOneShot(AudioClip shot) { Debug.Log("se " + (shot != null ? shot.name : "(no clip)")); }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat { ARGB32 }

    public class Texture2D : Texture
    {
        Color[] pixels, applied;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        // The upload to the graphics card, here a copy of the pixels as set so far.
        public void Apply() { applied = (Color[])pixels.Clone(); }
    }

    public class Font : Object { }

    public enum TextAlignment { Left, Center, Right }

    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Rect pixelInset;

        /// <summary>pixelInset moved by the position and grown by the scale, both times the screen.</summary>
        public Rect GetScreenRect()
        {
            Vector3 p = transform.position, s = transform.localScale;
            return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y,
                            s.x * Screen.width + pixelInset.width, s.y * Screen.height + pixelInset.height);
        }
    }

    public class GUIText : Behaviour
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public Color color = Color.white;
        public Vector2 pixelOffset;
        public TextAlignment alignment;

        /// <summary>pixelOffset is the top-left corner; the size is a plain measure of the text.</summary>
        public Rect GetScreenRect()
        {
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Math.Max(longest, line.Length);
            float w = longest * fontSize * 0.6f, h = lines.Length * fontSize;
            Vector3 p = transform.position;
            return new Rect(p.x * Screen.width + pixelOffset.x, p.y * Screen.height + pixelOffset.y - h, w, h);
        }
    }

    public static class GUI
    {
        public static int depth;
        public static Color color = Color.white;

        /// <summary>What OnGUI drew in the last frame: where, in which colour, and the label if any.</summary>
        public struct Drawn
        {
            public Rect rect;
            public Color color;
            public string label;
        }

        internal static List<Drawn> drawn = new List<Drawn>();

        // As in the engine, drawing is only allowed inside OnGUI.
        static void Draw(Rect rect, string label)
        {
            if (!EngineHost.inGUI)
                throw new ArgumentException("GUI drawing called outside OnGUI");
            drawn.Add(new Drawn { rect = rect, color = color, label = label });
        }

        public static void Label(Rect position, string text) { Draw(position, text); }
        public static void DrawTexture(Rect position, Texture image) { Draw(position, null); }
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 point;
        public Transform transform;
        public Collider collider;
    }

    public struct ContactPoint
    {
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            return Raycast(origin, direction, out hit, float.PositiveInfinity);
        }

        /// <summary>The nearest enabled, solid box of an active object that the ray meets; a box
        /// the ray starts inside is passed over.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            return Cast(origin, direction, out hit, maxDistance, box => true);
        }

        internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, Func<BoxCollider, bool> accept)
        {
            hit = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>()) {
                if (!box.enabled || box.isTrigger || !accept(box))
                    continue;
                float t = Enter(box, origin, dir);
                if (t > 0f && t <= best) {
                    best = t;
                    hit = new RaycastHit { distance = t, point = origin + dir * t, transform = box.transform, collider = box };
                }
            }
            return hit.collider != null;
        }

        // Distance along dir at which the ray enters the box, or -1 when it misses or starts inside.
        static float Enter(BoxCollider box, Vector3 origin, Vector3 dir)
        {
            Transform t = box.transform;
            Quaternion inv = Quaternion.Inverse(t.rotation);
            Vector3 o = inv * (origin - t.position), d = inv * dir;
            Vector3 s = t.lossyScale;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++) {
                float oi = o[i], di = d[i], ci = box.center[i] * s[i], hi = Math.Abs(box.size[i] * s[i] / 2);
                if (Math.Abs(di) < 1e-7f) {
                    if (oi < ci - hi || oi > ci + hi)
                        return -1f;
                    continue;
                }
                float a = (ci - hi - oi) / di, b = (ci + hi - oi) / di;
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            return near <= far && near > 0f ? near : -1f;
        }
    }
}
