// Stand-in for UnityEngine (not the engine): renderers, particles, animator and audio that keep their state and draw or sound nothing.
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        [NonSerialized] Material instance;
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public Material sharedMaterial { get => shared; set { shared = value; instance = null; } }

        // The first read makes this renderer's own copy of the shared material.
        public Material material
        {
            get
            {
                if (instance == null) shared = instance = shared == null ? new Material() : new Material(shared) { name = shared.name + " (Instance)" };
                return instance;
            }
            set => shared = instance = value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[3];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        [field: NonSerialized] public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] AnimatorStateInfo current;
        public float speed { get; set; } = 1f;
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => current = new AnimatorStateInfo { state = stateName, normalizedTime = normalizedTime };
        /// <summary>
        /// The layer index is ignored and normalizedTime keeps the value Play set, unlike Unity,
        /// where it advances as the state plays.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => current;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        [field: NonSerialized] public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop in this stub, unlike Unity, where it turns false once a
        /// non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }
}
