// Stand-in for the Unity engine (UnityEngine): textures with real pixels, text assets, materials, shaders, sound,
// animation and particles (state only: nothing is played or drawn).
using System;
using BigGustave;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		protected int mWidth;
		protected int mHeight;

		public virtual int width
		{
			get { return mWidth; }
			set { mWidth = value; }
		}

		public virtual int height
		{
			get { return mHeight; }
			set { mHeight = value; }
		}
	}

	/// <summary>A texture holding its pixels, rows from the bottom up as in the engine.</summary>
	public class Texture2D : Texture
	{
		Color[] mPixels;
		TextureFormat mFormat;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mWidth = width;
			mHeight = height;
			mFormat = format;
			mPixels = new Color[width * height];
		}

		public TextureFormat format
		{
			get { return mFormat; }
		}

		public Color[] GetPixels()
		{
			return (Color[])mPixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
			{
				Array.Copy(mPixels, (y + row) * mWidth + x, block, row * blockWidth, blockWidth);
			}
			return block;
		}

		public Color GetPixel(int x, int y)
		{
			return mPixels[Mathf.Clamp(y, 0, mHeight - 1) * mWidth + Mathf.Clamp(x, 0, mWidth - 1)];
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, mPixels, Math.Min(colors.Length, mPixels.Length));
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int row = 0; row < blockHeight; row++)
			{
				Array.Copy(colors, row * blockWidth, mPixels, (y + row) * mWidth + x, blockWidth);
			}
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		/// <summary>
		/// Does nothing: the pixels stay in the array, and unlike Unity, makeNoLongerReadable
		/// leaves GetPixels working.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public bool Resize(int width, int height)
		{
			mWidth = width;
			mHeight = height;
			mPixels = new Color[width * height];
			return true;
		}

		/// <summary>
		/// Reads a PNG into the texture, resizing it and making it ARGB32 as the engine does; answers false for data
		/// it cannot read, leaving the texture as it was.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			Png png;
			try
			{
				png = Png.Open(data);
			}
			catch (Exception)
			{
				return false;
			}
			mFormat = TextureFormat.ARGB32;
			mWidth = png.Width;
			mHeight = png.Height;
			mPixels = new Color[mWidth * mHeight];
			for (int y = 0; y < mHeight; y++)
			{
				for (int x = 0; x < mWidth; x++)
				{
					Pixel p = png.GetPixel(x, mHeight - 1 - y);
					mPixels[y * mWidth + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
				}
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			PngBuilder builder = PngBuilder.Create(mWidth, mHeight, true);
			for (int y = 0; y < mHeight; y++)
			{
				for (int x = 0; x < mWidth; x++)
				{
					Color c = mPixels[y * mWidth + x];
					builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, mHeight - 1 - y);
				}
			}
			return builder.Save();
		}

		static byte ToByte(float value)
		{
			return (byte)Math.Round(Mathf.Clamp01(value) * 255f);
		}
	}

	public class TextAsset : Object
	{
		readonly string mText;

		public TextAsset(string text)
		{
			mText = text;
		}

		public string text
		{
			get { return mText; }
		}
	}

	public class Shader : Object
	{
		public bool isSupported
		{
			// Always false, whereas Unity answers true for a shader the hardware can run.
			get { return false; }
		}

		public static Shader Find(string name)
		{
			// Returns a new shader for any name, unlike Unity, which gives null for a shader it
			// cannot find.
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}
	}

	public class AudioClip : Object
	{
		public float length
		{
			// Always one second, whatever the clip.
			get { return 1f; }
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			// Stays true until Stop, unlike Unity, where it turns false when the clip ends.
			isPlaying = clip != null;
			PlayOneShot(clip);
		}

		public void Stop()
		{
			isPlaying = false;
		}

		/// <summary>Nothing is heard: the clip's name is logged.</summary>
		public void PlayOneShot(AudioClip clip)
		{
			Debug.Log("Sound: " + (clip != null ? clip.name : "none"));
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			PlayOneShot(clip);
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class Animation : Behaviour
	{
		public bool isPlaying
		{
			get { return false; }
		}
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		public float minSize = 0.1f;
		public float maxSize = 0.1f;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}
}
