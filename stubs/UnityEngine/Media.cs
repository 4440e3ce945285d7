// Plain stand-in for part of Unity's engine: textures, sprites, audio, animation and particles as
// placeholders that keep their settings; nothing is drawn, played or emitted.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// A texture of an image file's bytes: a PNG's own size, 8 x 8 for anything else.
        /// </summary>
        internal Texture2D(byte[] data) : this(8, 8)
        {
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        /// <summary>
        /// A blank sprite; as in the engine, a rect larger than the texture throws.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (rect.width > texture.width || rect.height > texture.height)
            {
                throw new ArgumentException(string.Format("Could not create sprite {0}x{1} from a {2}x{3} texture.",
                    rect.width, rect.height, texture.width, texture.height));
            }
            return new Sprite();
        }
    }

    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    /// <summary>
    /// Keeps clip and volume; no sound is made.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;
        [SerializeField]
        private float m_Volume = 1;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
        }
    }

    /// <summary>
    /// Unlike Unity's, its length can be set, so a clip can be made in code.
    /// </summary>
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AnimationState
    {
        private readonly AnimationClip clip;

        internal AnimationState(AnimationClip clip)
        {
            this.clip = clip;
        }

        public float length { get { return clip.length; } }
    }

    /// <summary>
    /// Holds clips by name; playing does nothing.
    /// </summary>
    public sealed class Animation : Behaviour
    {
        [SerializeField]
        private List<AnimationClip> m_Clips = new List<AnimationClip>();

        public AnimationState this[string name]
        {
            get
            {
                var clip = m_Clips.Find(c => c.name == name);
                return clip == null ? null : new AnimationState(clip);
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips.RemoveAll(c => c.name == newName);
            m_Clips.Add(new AnimationClip { name = newName, length = clip.length });
        }

        public void CrossFade(string animation)
        {
        }
    }

    public sealed class ParticleSystem : Component
    {
        public void Emit(int count)
        {
        }
    }
}
