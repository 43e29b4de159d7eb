// Stand-in for the Unity engine: audio and video devices (UnityEngine.Video), textures, sprites and the
// camera. A camera renders blank pixels; PNG encoding and decoding is real, through BigGustave.
using BigGustave;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        float volumeValue = 1f;
        bool playing;
        double playedAt;
        public AudioClip clip;
        public bool loop;

        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }

        // A clip that is not looped stops after its length.
        public bool isPlaying { get { return playing && (loop || clip == null || Engine.Time - playedAt < clip.length); } }

        public void Play() { playing = true; playedAt = Engine.Time; }
        public void Stop() { playing = false; }
    }

    public class Sprite : Object
    {
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The texture, pivot and pixels per unit are dropped and only the rect is kept,
            // whereas Unity's sprite keeps its texture and pivot.
            return new Sprite { rect = rect, name = "" };
        }
    }

    public enum TextureFormat { RGB24 }

    public class Texture : Object
    {
        public int width, height;
        internal byte[] pixels; // RGB, row by row; null while blank

        internal byte[] Pixels { get { return pixels ?? (pixels = new byte[width * height * 3]); } }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && y + destY < height; y++)
                for (int x = 0; x < (int)source.width && x + destX < width; x++)
                    for (int k = 0; k < 3; k++)
                        Pixels[((y + destY) * width + x + destX) * 3 + k] = RenderTexture.active.Pixels[((y + (int)source.y) * RenderTexture.active.width + x + (int)source.x) * 3 + k];
        }

        public byte[] EncodeToPNG()
        {
            PngBuilder png = PngBuilder.Create(width, height, false);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    png.SetPixel(Pixels[(y * width + x) * 3], Pixels[(y * width + x) * 3 + 1], Pixels[(y * width + x) * 3 + 2], x, y);
            return png.Save();
        }

        public bool LoadImage(byte[] data)
        {
            Png png = Png.Open(data);
            width = png.Width;
            height = png.Height;
            pixels = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, y);
                    pixels[(y * width + x) * 3] = p.R;
                    pixels[(y * width + x) * 3 + 1] = p.G;
                    pixels[(y * width + x) * 3 + 2] = p.B;
                }
            return true;
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        // There is no renderer: the target is filled with blank pixels.
        public void Render()
        {
            if (targetTexture != null) targetTexture.pixels = new byte[targetTexture.width * targetTexture.height * 3];
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        bool playing;
        public VideoClip clip;
        public bool isLooping;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
}

namespace UnityEngine.Audio
{
    // The scripts import this namespace (Unity's audio mixer lives there) but use nothing from it.
    internal static class AudioNamespace { }
}
