// Stands in for Unity's rendering parts (renderers, materials, shaders, textures, cameras, lights, particles): they hold their values, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        public Material material
        {
            get { if (sharedMaterial == null) sharedMaterial = new Material((Shader)null); return sharedMaterial; }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "Default-Material" : shader.name; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _values = new Dictionary<string, object>(source._values);
        }

        internal Material() : this((Shader)null) { }

        public Shader shader { get; set; }

        public Color color { get { object v; return _values.TryGetValue("_Color", out v) ? (Color)v : new Color(1f, 1f, 1f, 1f); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { object v; return _values.TryGetValue("_MainTex", out v) ? (Texture)v : null; } set { SetTexture("_MainTex", value); } }

        public void SetColor(string propertyName, Color color) { _values[propertyName] = color; }
        public void SetTexture(string propertyName, Texture texture) { _values[propertyName] = texture; }
    }

    public class Texture : Object
    {
        internal int _width = 2, _height = 2;
        public virtual int width { get { return _width; } }
        public virtual int height { get { return _height; } }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }

        public Texture2D(int width, int height) { _width = width; _height = height; format = TextureFormat.RGBA32; }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

        public TextureFormat format { get; private set; }

        // reads the image's size from a PNG or JPEG file; the pixels themselves are not kept
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                _width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                _height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) return false;
                    int marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        _height = (data[i + 5] << 8) | data[i + 6];
                        _width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    // A camera with a simple real projection onto the 720x1280 screen.
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // the first enabled camera tagged MainCamera
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.Objects.ToArray())
                    if (go.activeInHierarchy && go.tag == "MainCamera")
                        foreach (Component c in go.ComponentList)
                            if (c is Camera && ((Camera)c).enabled && !c._destroyed) return (Camera)c;
                return null;
            }
        }

        public static Camera mainCamera { get { return main; } }

        // half sizes of the view at that distance (perspective) or of the view (orthographic)
        Vector2 HalfView(float distance)
        {
            float h = orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView(local.z);
            float x = half.x == 0f ? 0f : local.x / half.x, y = half.y == 0f ? 0f : local.y / half.y;
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : (near - transform.position).normalized;
            return new Ray(near, direction);
        }
    }

    // Play state only: a non-looping system stops by itself after its duration (game time).
    public class ParticleSystem : Component
    {
        bool _playing;
        float _start;

        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public bool isPlaying { get { return _playing && (loop || Time.time - _start < duration); } }

        public void Play() { _playing = true; _start = Time.time; }
        public void Stop() { _playing = false; }
    }
}
