// Stand-in for the Unity engine: sprites, the animator, sound and the camera. Not Unity's code;
// only what the game's scripts call, written from their callers. Nothing is drawn or heard here:
// the host draws the sprites, and each sound that starts is written to the log.
using System.Collections.Generic;

namespace UnityEngine {
    public class Texture2D : Object {
        public readonly int width, height;
        Color[] pixels;

        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public void Apply() { }
    }

    public class Sprite : Object {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class SpriteRenderer : Behaviour {
        public Sprite sprite;
        public int sortingOrder;
    }

    /// <summary>Keeps its parameters. In place of a controller's clips, it shows the sprite of the
    /// first listed bool that is on, else its idle sprite, while it is enabled.</summary>
    public class Animator : Behaviour {
        public Sprite idleSprite;
        public string[] stateBools = new string[0];
        public Sprite[] stateSprites = new Sprite[0];
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out bool value) && value; }

        internal void Show() {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (!enabled || idleSprite == null || sr == null) return;
            sr.sprite = idleSprite;
            for (int i = stateBools.Length - 1; i >= 0; i--)
                if (GetBool(stateBools[i])) sr.sprite = stateSprites[i];
        }
    }

    public class AudioClip : Object {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool loop;
        double endsAt = double.MinValue;
        bool looping;

        public bool isPlaying { get { return looping || Time.now < endsAt; } }

        public void Play() {
            Begin(clip);
            looping = loop && clip != null;
        }

        public void PlayOneShot(AudioClip sound, float volume = 1) { Begin(sound); }

        void Begin(AudioClip sound) {
            if (sound == null) return;
            Debug.Log("[sound] " + sound.name);
            endsAt = Time.now + sound.length;
        }
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5;

        public static Camera main {
            get { GameObject go = GameObject.FindGameObjectWithTag("MainCamera"); return go != null ? go.GetComponent<Camera>() : null; }
        }

        /// <summary>Screen coordinates (0, 0 at the bottom left) to the world, for an orthographic camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen) {
            double height = orthographicSize * 2, width = height * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((float)(c.x + ((double)screen.x / Screen.width - 0.5) * width), (float)(c.y + ((double)screen.y / Screen.height - 0.5) * height), 0);
        }
    }
}
