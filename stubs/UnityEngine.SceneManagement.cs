// A plain stand-in for the Unity engine's UnityEngine.SceneManagement: a scene is built by the code
// that the host registered for its index in Engine.Scenes, as the engine would load it from its file.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Ends the scene's objects and coroutines, builds the scene, then wakes every object (Awake)
        /// before any Start.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.Objects.Clear();
            Engine.Routines.Clear();
            Engine.Touching.Clear();
            Engine.Scenes[sceneBuildIndex]();
            foreach (var b in Engine.Active<MonoBehaviour>()) b.Wake();
        }
    }
}
