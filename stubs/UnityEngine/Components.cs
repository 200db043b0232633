// Stand-in for the Unity engine's built-in components and assets. Nothing is drawn or played: what a
// player would see or hear is kept as state, and a sound, a particle burst or an animation is printed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.objects)
                {
                    if (go.destroyed || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        public bool mute;

        /// <summary>This is the speaker: the clip's name is printed unless the source is muted.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (!mute && clip != null) EngineLoop.Print("Sound: " + clip.name);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

        public Color GetColor(string propertyName)
        {
            Color color;
            return colors.TryGetValue(propertyName, out color) ? color : new Color(0f, 0f, 0f, 0f);
        }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[1];
        bool ownsMaterials;

        public Material sharedMaterial
        {
            get { return shared[0]; }
            set { shared = new[] { value }; ownsMaterials = false; }
        }

        /// <summary>On first use the renderer gets its own copies, so changing them leaves the shared ones alone.</summary>
        public Material[] materials
        {
            get
            {
                if (!ownsMaterials)
                {
                    shared = Array.ConvertAll(shared, m => m == null ? null : new Material(m));
                    ownsMaterials = true;
                }
                return shared;
            }
        }

        internal override void ResetEngineState() { ownsMaterials = false; }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual bool Overlaps(Collider other) { return false; }
    }

    /// <summary>An axis-aligned box from the world position and scale; rotation is not taken into account.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override bool Overlaps(Collider other)
        {
            var box = other as BoxCollider;
            if (box == null) return false;
            Vector3 a = transform.position, b = box.transform.position;
            Vector3 ha = Vector3.Scale(transform.lossyScale, size) * 0.5f, hb = Vector3.Scale(box.transform.lossyScale, box.size) * 0.5f;
            return Math.Abs(a.x - b.x) < Math.Abs(ha.x) + Math.Abs(hb.x)
                && Math.Abs(a.y - b.y) < Math.Abs(ha.y) + Math.Abs(hb.y)
                && Math.Abs(a.z - b.z) < Math.Abs(ha.z) + Math.Abs(hb.z);
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity;
        public bool isKinematic = true;
    }

    public class ConstantForce : Behaviour { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            EngineLoop.Print("Particles: " + name);
        }
    }

    public class Animator : Behaviour
    {
        public string state { get; private set; }

        public void Rebind() { state = null; }

        public void Play(string stateName)
        {
            state = stateName;
            EngineLoop.Print("Animation: " + stateName);
        }
    }
}
