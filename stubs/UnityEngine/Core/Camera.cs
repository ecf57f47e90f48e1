// Plain stand-in for the game engine's camera and animator (UnityEngine); nothing is drawn or animated, state is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    /// <summary>A perspective camera looking down its forward axis; fieldOfView is vertical, the screen is Screen.width x height.</summary>
    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        private float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        /// <summary>The first enabled camera on an active object, one tagged "MainCamera" first.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in EngineHost.Live<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        private float TanHalfFov { get { return (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary>From the near plane through the pixel.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = 2f * pos.x / Screen.width - 1f, ny = 2f * pos.y / Screen.height - 1f;
            var local = new Vector3(nx * TanHalfFov * aspect, ny * TanHalfFov, 1f);
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * (local * m_NearClipPlane), rot * local);
        }

        /// <summary>Pixels, with z the distance along the camera's forward axis.</summary>
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            if (Math.Abs(local.z) < 1e-6f) return new Vector3(0f, 0f, local.z);
            float nx = local.x / (local.z * TanHalfFov * aspect), ny = local.y / (local.z * TanHalfFov);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
        }

    }

    /// <summary>
    /// Keeps its parameters; nothing plays. An animation event is host data: AddTriggerMessage makes each
    /// SetTrigger(trigger) send methodName to this object after delay seconds of scaled time.
    /// </summary>
    public class Animator : Behaviour
    {
        [Serializable]
        private class Parameter
        {
            public string name;
            public float value;
        }

        [Serializable]
        private class TriggerMessage
        {
            public string trigger;
            public string methodName;
            public float delay;
        }

        [SerializeField] private List<Parameter> m_Parameters = new List<Parameter>();
        [SerializeField] private List<TriggerMessage> m_TriggerMessages = new List<TriggerMessage>();
        [SerializeField] private float m_Speed = 1f;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public void AddTriggerMessage(string trigger, string methodName, float delay)
        {
            m_TriggerMessages.Add(new TriggerMessage { trigger = trigger, methodName = methodName, delay = delay });
        }

        private Parameter Find(string name, bool create)
        {
            Parameter p = m_Parameters.Find(x => x.name == name);
            if (p == null && create)
            {
                p = new Parameter { name = name };
                m_Parameters.Add(p);
            }
            return p;
        }

        public void SetBool(string name, bool value) { Find(name, true).value = value ? 1f : 0f; }

        /// <summary>The trigger stays set until ResetTrigger (there is no state machine to consume it).</summary>
        public void SetTrigger(string name)
        {
            if (!isActiveAndEnabled) return;
            Find(name, true).value = 1f;
            foreach (TriggerMessage m in m_TriggerMessages)
                if (m.trigger == name) EngineHost.AddAnimatorMessage(this, m.methodName, m.delay);
        }

        public void ResetTrigger(string name) { Find(name, true).value = 0f; }
    }
}
