// Stand-in for the Unity engine's built-in components and assets, its UI, TextMeshPro, volumes, rigs and the audio mixer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>Hit as a sphere of radius around its transform.</summary>
    public class Collider : Behaviour
    {
        public float radius = 0.5f;
    }

    public class MeshCollider : Collider { }

    public class CharacterController : Collider
    {
        public float height = 2;
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            var p = transform.position + motion;
            // Any point at or below y = 0 counts as ground, and the move is clipped there. No
            // other collider ever blocks the move, unlike Unity's controller, which collides with
            // the scene's colliders.
            isGrounded = p.y <= 0;
            if (isGrounded) p.y = 0;
            transform.position = p;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            var d = direction.normalized;
            foreach (var c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
            {
                var oc = origin - c.transform.position;
                float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - c.radius * c.radius, disc = b * b - cc;
                if (cc < 0 || disc < 0) continue;
                var t = -b - MathF.Sqrt(disc);
                if (t >= 0 && t <= maxDistance && (hitInfo.collider == null || t < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = t, point = origin + d * t };
            }
            return hitInfo.collider != null;
        }
    }

    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    public class Sprite : Object { }

    public class Renderer : Behaviour
    {
        public Material[] sharedMaterials = new Material[1];
        /// <summary>
        /// The getter gives the shared material itself, unlike Unity, where reading material makes
        /// a copy for this renderer. materials here clones the array but not the materials in it.
        /// </summary>
        public Material material { get => sharedMaterials[0]; set => sharedMaterials[0] = value; }
        public Material[] materials { get => (Material[])sharedMaterials.Clone(); set => sharedMaterials = (Material[])value.Clone(); }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        /// <summary>
        /// A trigger stays true here until something sets it again, since nothing consumes it. In
        /// Unity, a transition that uses the trigger resets it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
    }

    public class Camera : Behaviour { }
    public class AudioListener : Behaviour { }

    public class ParticleSystem : Component
    {
        public Color startColor;
    }

    public class Terrain : Behaviour
    {
        public float detailObjectDensity = 1;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> calls = new List<Action>();
        public void AddListener(Action call) => calls.Add(call);
        public void Invoke() => calls.ForEach(c => c());
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> calls = new List<Action<T>>();
        public void AddListener(Action<T> call) => calls.Add(call);
        public void Invoke(T arg) => calls.ForEach(c => c(arg));
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public void Select() { }
    }

    public class Image : Behaviour
    {
        public Color color;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>A control whose value fires onValueChanged when it changes.</summary>
    public class ValueControl<T> : Selectable
    {
        T current;
        public UnityEvent<T> onValueChanged = new UnityEvent<T>();

        protected T Value
        {
            get => current;
            set
            {
                if (EqualityComparer<T>.Default.Equals(current, value)) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : ValueControl<float>
    {
        /// <summary>
        /// There is no range clamp here, unlike Unity's Slider, which keeps value between minValue
        /// and maxValue.
        /// </summary>
        public float value { get => Value; set => Value = value; }
    }

    public class Toggle : ValueControl<bool>
    {
        public bool isOn { get => Value; set => Value = value; }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        string shown = "";

        public string text
        {
            get => shown;
            set
            {
                if (shown == value) return;
                shown = value;
                Console.WriteLine("[" + name + "] " + value?.TrimEnd());
            }
        }
    }

    public class TMP_Dropdown : UnityEngine.UI.ValueControl<int>
    {
        public List<string> options = new List<string>();
        public int value { get => Value; set => Value = Math.Clamp(value, 0, Math.Max(0, options.Count - 1)); }
        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> newOptions) => options.AddRange(newOptions);
        public void RefreshShownValue() { }
    }

    public class TMP_InputField : UnityEngine.UI.ValueControl<string>
    {
        public string text { get => Value ?? ""; set => Value = value; }
        public void ActivateInputField() { }
        public void DeactivateInputField() { }
    }
}

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        public float weight;
    }
}

namespace UnityEngine.Animations.Rigging
{
    public class Rig : Behaviour
    {
        public float weight;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
