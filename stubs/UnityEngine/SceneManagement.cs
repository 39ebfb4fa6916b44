// Stand-in for UnityEngine.SceneManagement: scenes are built in code. The start registers a
// build action per scene name (Register, stand-in only); loading a scene destroys the current
// scene's objects (except DontDestroyOnLoad ones) and runs the new scene's build action.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;

        public string name { get { return m_Name; } }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static string s_ActiveScene;

        /// <summary>
        /// Registers (or replaces) the action that builds the scene's objects.
        /// </summary>
        public static void Register(string name, Action build)
        {
            s_Builders[name] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { m_Name = s_ActiveScene };
        }

        /// <summary>
        /// Unloads the current scene and builds the named one now.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Action build = Builder(sceneName);
            foreach (GameObject go in EngineLoop.s_Objects.ToArray())
            {
                if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
                {
                    EngineLoop.DestroyNow(go);
                }
            }
            s_ActiveScene = sceneName;
            build();
        }

        /// <summary>
        /// Loads the named scene at the start of the next frame (later if allowSceneActivation is
        /// false); the operation is done once the scene is built.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Builder(sceneName);
            AsyncOperation operation = new AsyncOperation();
            EngineLoop.Post(() => Activate(operation, sceneName));
            return operation;
        }

        private static void Activate(AsyncOperation operation, string sceneName)
        {
            if (!operation.allowSceneActivation)
            {
                operation.SetProgress(0.9f);
                EngineLoop.Post(() => Activate(operation, sceneName));
                return;
            }
            LoadScene(sceneName);
            operation.Complete();
        }

        private static Action Builder(string sceneName)
        {
            Action build;
            if (!s_Builders.TryGetValue(sceneName, out build))
            {
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
            }
            return build;
        }

        internal static void ResetState()
        {
            s_ActiveScene = null;
        }
    }
}
