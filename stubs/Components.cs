// Stand-in for the Unity engine: physics, terrain and the components that only hold values here
// (no renderer, no sound, no integrator). It is not the engine.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Nothing moves by itself: the host sets position and velocity. Forces add up for
    /// one physics step, and the totals of the last step stay readable.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float drag, maxAngularVelocity = 7f;
        public Vector3 force, torque;

        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        public void AddForceAtPosition(Vector3 f, Vector3 position)
        {
            force += f;
            torque += Vector3.Cross(position - worldCenterOfMass, f);
        }

        public void AddTorque(Vector3 t) => torque += t;
        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
    }

    public class Joint : Component { }

    public class HingeJoint : Joint
    {
        public float angle;
        public JointMotor motor;
        public JointSpring spring;
        public JointLimits limits;
        public bool useLimits, useMotor, useSpring;
    }

    public class SpringJoint : Joint
    {
        public float spring;
    }

    public struct JointMotor { public float targetVelocity, force; }
    public struct JointSpring { public float spring, damper, targetPosition; }
    public struct JointLimits { public float min, max; }

    public class Collider : Component { }
    public class SphereCollider : Collider { }
    public class MeshCollider : Collider { }
    public class WheelCollider : Collider { }

    /// <summary>Heights come from the host's function of x and z relative to the terrain's position.</summary>
    public class Terrain : Component
    {
        public float detailObjectDensity = 1f;
        public Func<float, float, float> height;

        public float SampleHeight(Vector3 worldPosition)
        {
            var p = transform.position;
            return height == null ? 0f : height(worldPosition.x - p.x, worldPosition.z - p.z);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f;
    }

    /// <summary>A blank placeholder of a model's art: its bounds only.</summary>
    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isEmitting { get; private set; }
        public MainModule main => new MainModule { system = this };
        internal float startSpeed;

        public void Play() => isEmitting = true;
        public void Stop() => isEmitting = false;

        /// <summary>Writes through to its particle system, as the engine's module does.</summary>
        public struct MainModule
        {
            internal ParticleSystem system;
            public float startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f, pitch = 1f;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Linear between keys, the end values outside them.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys.OrderBy(k => k.time).ToArray();

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        event UnityAction<T0> listeners;
        public void AddListener(UnityAction<T0> call) => listeners += call;
        public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Color color = new Color(1, 1, 1);
    }

    public class Slider : Behaviour
    {
        float sliderValue;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>A change calls the onValueChanged listeners.</summary>
        public float value
        {
            get => sliderValue;
            set
            {
                if (sliderValue == value) return;
                sliderValue = value;
                onValueChanged.Invoke(value);
            }
        }

        public class SliderEvent : Events.UnityEvent<float> { }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>The scripts import this namespace but use nothing from it.</summary>
    internal static class Unused { }
}
