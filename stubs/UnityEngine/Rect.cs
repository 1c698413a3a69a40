// Stand-in for UnityEngine.Rect: only its width is read (of an atlas sprite's outer rectangle).
namespace UnityEngine
{
    public struct Rect
    {
        public float width { get; }
    }
}
