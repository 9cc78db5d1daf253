// Stand-in for the Unity engine (UnityEngine): only the members the client scripts call; no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, scale and parent of a GameObject. World positions follow the parents' positions and
    /// scales; rotation is kept but not applied.
    /// </summary>
    public class Transform : Component
    {
        Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; }
        public Vector3 localEulerAngles { get; set; }

        public Transform() { localScale = new Vector3(1, 1, 1); }

        public Transform parent { get { return mParent; } }

        /// <summary>World-space position.</summary>
        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.position + Vector3.Scale(mParent.lossyScale, localPosition); }
            set
            {
                if (mParent == null) { localPosition = value; return; }
                Vector3 s = mParent.lossyScale, d = value - mParent.position;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        internal Vector3 lossyScale
        {
            get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        /// <summary>
        /// Moves under another parent (null for the root), keeping the world position or the local
        /// values. Behaviours get OnEnable or OnDisable when the move changes whether they are active.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (mParent != null) mParent.children.Remove(this);
            mParent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) position = world;
            if (was != gameObject.activeInHierarchy) gameObject.Propagate(!was);
        }
    }
}
