// Stand-in for Unity's graphics types (UnityEngine): Color, Sprite and Texture2D; the art is missing, so sprites and textures are blank placeholders.
namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r; this.g = g; this.b = b; this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
	}

	public sealed class Sprite : Object
	{
		public Sprite() { }
	}

	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
		/// <summary>
		/// Unlike Unity's Texture2D, which needs a width and height.
		/// </summary>
		public Texture2D() { }
	}
}
