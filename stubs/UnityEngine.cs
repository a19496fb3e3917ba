// Stand-in for the Unity engine: the members the plug-in and the game call; PNGs hand on to BigGustave.
using BigGustave;

namespace UnityEngine
{
    public record struct Color32(byte r, byte g, byte b, byte a);

    public record struct Rect(float x, float y, float width, float height);

    public record struct Vector2(float x, float y);

    public class Texture2D
    {
        public int width, height;
        private Color32[] pixels;

        public Texture2D(int width, int height) => pixels = new Color32[(this.width = width) * (this.height = height)];

        public Color32[] GetPixels32() => pixels;
        public void SetPixels32(Color32[] colors) => pixels = colors;
        public void Apply() { }

        /// <summary>
        /// Always returns true and stores rows top-down, whereas Unity returns false for data it
        /// cannot decode and orders rows bottom-up.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            Png png = Png.Open(data);
            pixels = Enumerable.Range(0, (width = png.Width) * (height = png.Height)).Select(i => png.GetPixel(i % width, i / width))
                .Select(pixel => new Color32(pixel.R, pixel.G, pixel.B, pixel.A)).ToArray();
            return true;
        }

        public byte[] EncodeToPNG() => PngBuilder.FromBgra32Pixels(pixels.SelectMany(pixel => new[] { pixel.r, pixel.g, pixel.b, pixel.a }).ToArray(), width, height, true).Save();
    }

    public class Sprite
    {
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture };
    }
}
