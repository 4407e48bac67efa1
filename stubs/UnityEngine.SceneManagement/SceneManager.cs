// Stand-in for UnityEngine.SceneManagement: LoadScene records the scene name, readable back through GetActiveScene.
using System;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        public string name => m_Name ?? "";
        public bool isLoaded => true;
        public bool IsValid() => true;
        public int buildIndex => -1;
        public string path => "Assets/Scenes/" + name + ".unity";
        public GameObject[] GetRootGameObjects() =>
            EngineHost.AllGameObjects().FindAll(g => g.transform.parent == null).ToArray();
    }

    // The host builds each scene's objects in code: loading only changes the active scene name at once
    // and raises sceneLoaded; the objects of the previous scene are not unloaded.
    public static class SceneManager
    {
        static string s_ActiveScene = "";

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCount => 1;

        public static Scene GetActiveScene() => new Scene { m_Name = s_ActiveScene };
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_ActiveScene = sceneName;
            sceneLoaded?.Invoke(GetActiveScene(), mode);
        }
        public static void LoadScene(int sceneBuildIndex) => LoadScene("Scene" + sceneBuildIndex);

        internal static void Reset()
        {
            s_ActiveScene = "";
            sceneLoaded = null;
        }
    }
}
