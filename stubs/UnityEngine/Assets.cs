/*
 * Stand-in for Unity's assets and the components that play them: Sprite, Texture, Texture2D
 * (pixels kept for Get/SetPixels and ReadPixels, LoadImage through StbImageSharp, EncodeToPNG and
 * EncodeToJPG through StbImageWriteSharp), Material, AudioClip, AudioSource, ParticleSystem and
 * SpriteAtlas. The art is missing: every sprite, clip and atlas entry is a blank asset named after
 * what was asked, and the screen that ReadPixels reads is blank (opaque black).
 */
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        /// <summary>
        /// The format and mip-chain arguments are ignored, so the pixels are always kept as float
        /// Color values with a single level, while Unity stores the texture in the format it is
        /// given.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public int width { get; private set; }

        public int height { get; private set; }

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        /// <summary>
        /// Returns true for any input it gets past the decoder, while Unity's LoadImage returns
        /// false when the bytes cannot be loaded as an image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            Resize(image.Width, image.Height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            }
            return true;
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
            {
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                {
                    pixels[(destY + y) * width + destX + x] = Color.black;
                }
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        /// <summary>
        /// The mip level argument is ignored because only one level exists here; Unity reads the
        /// block from the level that is asked for.
        /// </summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            }
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth);
            }
        }

        /// <summary>
        /// Has an empty body because GetPixels and the encoders read the pixels array directly; in
        /// Unity, Apply is what uploads SetPixels changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(Bytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public byte[] EncodeToJPG()
        {
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(Bytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
            return stream.ToArray();
        }

        /// <summary>Top row first, as image files store them (Unity keeps the bottom row first).</summary>
        private byte[] Bytes()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    data[i] = ToByte(c.r);
                    data[i + 1] = ToByte(c.g);
                    data[i + 2] = ToByte(c.b);
                    data[i + 3] = ToByte(c.a);
                }
            }
            return data;
        }

        private static byte ToByte(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255f);
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public sealed class Material : Object
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] private bool playing;
        [NonSerialized] private float playedAt;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        /// <summary>A blank clip has no samples: a looping source plays until stopped, any other for half a second, as a clip without steps does.</summary>
        public bool isPlaying => playing && (loop || World.Now < playedAt + 0.5f);

        public void Play()
        {
            playing = true;
            playedAt = World.Now;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Play, Stop and Emit have empty bodies here, so no particles ever exist, while Unity's
        /// particle system starts, stops and emits them.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Emit(int count)
        {
        }
    }
}

namespace UnityEngine.U2D
{
    public sealed class SpriteAtlas : Object
    {
        /// <summary>
        /// Every atlas looks its sprites up under the same CharacterAtlas resource path, so two
        /// atlases give the same sprite for one name, while a Unity atlas returns only the sprites
        /// packed into it.
        /// </summary>
        public Sprite GetSprite(string name)
        {
            return (Sprite)World.LoadResource(typeof(Sprite), "CharacterAtlas/" + name);
        }
    }
}
