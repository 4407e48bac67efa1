// Stand-in for UnityEngine.SceneManagement: LoadScene records the scene name, readable back through GetActiveScene.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;
        public string name => m_Name ?? "";
        public string path => "Assets/Scenes/" + name + ".unity";
    }

    // The host builds each scene's objects in code: loading only changes the active scene name at once;
    // the objects of the previous scene are not unloaded.
    public static class SceneManager
    {
        static string s_ActiveScene = "";

        public static Scene GetActiveScene() => new Scene { m_Name = s_ActiveScene };
        public static void LoadScene(string sceneName) => s_ActiveScene = sceneName;
        public static void LoadScene(int sceneBuildIndex) => LoadScene("Scene" + sceneBuildIndex);

        internal static void Reset()
        {
            s_ActiveScene = "";
        }
    }
}
