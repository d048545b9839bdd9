// Stand-in for the Unity engine: UnityEvent and scene loading. Not Unity's code; only what the
// game's scripts call, written from their callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events {
    /// <summary>Holds its calls as a scene file does: a target object, a public method's name and
    /// at most one argument. A copied object's event calls the copies of targets inside it.</summary>
    [Serializable]
    public class UnityEvent {
        [SerializeField] List<PersistentCall> calls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName, object argument = null) {
            calls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public void Invoke() {
            foreach (PersistentCall call in calls.ToArray()) {
                if (call.target == null) continue;
                object[] args = call.argument == null ? new object[0] : new[] { call.argument };
                MethodInfo method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .First(m => m.Name == call.methodName && m.GetParameters().Length == args.Length);
                method.Invoke(call.target, args);
            }
        }

        [Serializable]
        class PersistentCall {
            public Object target;
            public string methodName;
            public object argument;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        /// <summary>Loads at the end of the frame: what DontDestroyOnLoad does not keep goes, and the
        /// host's SceneBuilder builds the new scene.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}

// These namespaces hold nothing the game calls; the placeholders let its using directives resolve.
namespace UnityEngine.UI { class Placeholder { } }
namespace UnityEngine.Audio { class Placeholder { } }
