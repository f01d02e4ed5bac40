// Stand-in for the Unity engine (UnityEngine): renderers, materials, lights and particle systems
// kept as records of what was set; nothing is drawn or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
    }

    public class ProceduralMaterial : Material { }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material own;

        // As in Unity, the first read makes the renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ReferenceEquals(own, sharedMaterial))
                {
                    own = new Material(sharedMaterial);
                    own.name = sharedMaterial.name + " (Instance)";
                    sharedMaterial = own;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, Vector3.forward };

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// The body is empty because this stub keeps no trail points. In Unity, Clear removes the
        /// points already in the trail.
        /// </summary>
        public void Clear() { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        // The modules are views that write through to their system, as in Unity.
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem s) { system = s; }
            public float duration { get => system.m_Duration; set => system.m_Duration = value; }
            public MinMaxCurve startLifetime { get => system.m_StartLifetime; set => system.m_StartLifetime = value; }
            public float simulationSpeed { get => system.m_SimulationSpeed; set => system.m_SimulationSpeed = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem s) { system = s; }
            public bool enabled { get => system.m_EmissionEnabled; set => system.m_EmissionEnabled = value; }
        }

        [SerializeField] float m_Duration = 5;
        [SerializeField] MinMaxCurve m_StartLifetime = 5;
        [SerializeField] float m_SimulationSpeed = 1;
        [SerializeField] bool m_EmissionEnabled = true;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
    }
}
