// Stands in for Unity's rendering parts (renderers, materials, shaders, textures, cameras, particles): they hold their values, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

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

        public Shader shader { get; set; }

        public void SetTexture(string propertyName, Texture texture) { _values[propertyName] = texture; }
    }

    public class Texture : Object
    {
        internal int _width = 2, _height = 2;
        public int width { get { return _width; } }
        public int height { get { return _height; } }
    }

    public class Texture2D : Texture
    {
        // the format is not kept: there are no pixels
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { _width = width; _height = height; }
    }

    // A camera: the scenes' cameras are found through it; nothing is drawn.
    public class Camera : Behaviour
    {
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
    }

    // Nothing is drawn, so playing shows nothing.
    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }
}
