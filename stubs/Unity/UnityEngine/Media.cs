// Stand-in for the Unity engine (UnityEngine): only the members the client scripts call; no rendering.

namespace UnityEngine
{
    /// <summary>A camera: only the state the client sets.</summary>
    public class Camera : Behaviour
    {
        public Rect pixelRect { get; set; }
        public Color backgroundColor { get; set; }
    }

    /// <summary>An image.</summary>
    public class Texture : Object { }

    /// <summary>An image made from encoded bytes.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) { }

        /// <summary>Nothing is decoded here; true when there are bytes.</summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }

    public enum TextureFormat { RGB24 = 3, PVRTC_RGB4 = 32, ETC_RGB4 = 34 }

    /// <summary>A sprite asset.</summary>
    public class Sprite : Object { }

    /// <summary>A sound source: playing is silent here.</summary>
    public class AudioSource : Behaviour
    {
        public void Play() { }
    }

    /// <summary>Legacy animation: clips are editor assets, so nothing plays here.</summary>
    public class Animation : Behaviour
    {
        public bool Play() { return false; }
        public AnimationState PlayQueued(string animation, QueueMode queue) { return null; }
    }

    /// <summary>The state of a playing clip.</summary>
    public sealed class AnimationState { }

    public enum QueueMode { PlayNow = 2 }

    /// <summary>A collider that can be switched on and off.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size;
    }
}
