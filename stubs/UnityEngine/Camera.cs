// Stand-in for Unity's Camera (UnityEngine): orthographic 5.4, 16:9, 1920x1080 screen; Camera.main is the scene's "Main Camera".
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private static Camera fallback;

		public float orthographicSize { get; set; } = 5.4f;
		public float aspect { get; set; } = 16f / 9f;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// The active object tagged "MainCamera" or named "Main Camera"; else a default camera at (0, 0, -10) in no scene.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.AllObjects())
				{
					if (go.destroyed || go.IsAsset || !go.activeInHierarchy) continue;
					if (go.tag == "MainCamera" || go.name == "Main Camera") return go.GetComponent<Camera>();
				}
				if (fallback == null)
				{
					GameObject go = new GameObject("Main Camera", false);
					go.tag = "MainCamera";
					go.transform.position = new Vector3(0f, 0f, -10f);
					fallback = (Camera)go.AddComponent(typeof(Camera));
				}
				return fallback;
			}
		}

		internal static void ResetDefault() { fallback = null; }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = orthographicSize * aspect;
			return new Vector3(c.x + (position.x / pixelWidth * 2f - 1f) * w, c.y + (position.y / pixelHeight * 2f - 1f) * h, c.z + position.z);
		}

	}
}
