// Stands in for the Unity engine's Texture2D: loads PNG and other image files through
// StbImageSharp, with only the members the project calls.
using StbImageSharp;

namespace UnityEngine
{
    public class Texture2D
    {
        private byte[] rgba;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            rgba = new byte[width * height * 4];
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>Replaces the texture with the decoded image, taking its size.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            width = image.Width;
            height = image.Height;
            rgba = image.Data;
            return true;
        }

        /// <summary>y = 0 is the bottom row, as in Unity.</summary>
        public Color GetPixel(int x, int y)
        {
            int i = ((height - 1 - y) * width + x) * 4;
            return new Color(rgba[i] / 255f, rgba[i + 1] / 255f, rgba[i + 2] / 255f, rgba[i + 3] / 255f);
        }
    }
}
