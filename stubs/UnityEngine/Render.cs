// Stand-in for the Unity engine's renderer, art and sound, written for this project (not Unity's
// code): nothing is drawn or played; what a person would hear or see animate is printed.
using System;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		public Material[] materials = new Material[0];

		public Material material { get { return materials[0]; } }

		internal override void Cloned() {
			materials = Array.ConvertAll(materials, m => new Material(m));
		}
	}

	public class Material : Object {
		public Color color = new Color(1f, 1f, 1f);
		public Texture mainTexture;

		public Material(string name) {
			this.name = name;
		}

		public Material(Material source) {
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}
	}

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture {
		private Color[] _pixels;

		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
			_pixels = new Color[width * height];
		}

		/// <summary>
		/// A block of pixels, row by row from its bottom left.
		/// </summary>
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(_pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors) {
			Array.Copy(colors, _pixels, _pixels.Length);
		}

		public void Apply() {
			// Nothing to upload: there is no graphics card here.
		}
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect textureRect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect) {
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.textureRect = rect;
			return sprite;
		}
	}

	public class AudioClip : Object {
		public AudioClip(string name) {
			this.name = name;
		}
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop;

		public void Play() {
			PlayOneShot(clip);
		}

		public void PlayOneShot(AudioClip clip) {
			Debug.Log("sound: " + clip.name);
		}
	}

	public class Animator : Component {
		public string LastTrigger;

		public void SetTrigger(string name) {
			LastTrigger = name;
			Debug.Log(gameObject.name + ": " + name);
		}
	}
}
