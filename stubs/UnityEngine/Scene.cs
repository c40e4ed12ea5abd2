// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): LoadScene runs the host's builder for that scene.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// During a frame the load happens at its end; outside a frame (the host), at once.
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
	}
}
