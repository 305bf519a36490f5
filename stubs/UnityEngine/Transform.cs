// Plain stand-in for the Unity engine's Transform, not the engine: position, rotation and scale
// composed from the parents, with the members that src/ calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stores local position, rotation and scale, and derives every world value by walking up the
    /// parent chain. Scale composes per axis. SetParent keeps the world pose, and parent itself has
    /// no public setter, unlike Unity's.
    /// </summary>
    public class Transform : Component
    {
        [System.NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>host</summary>
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        /// <summary>host</summary>
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>host</summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        /// <summary>host</summary>
        public Vector3 InverseTransformPoint(Vector3 p) => Vector3.Scale(Quaternion.Inverse(rotation) * (p - position), Inverse(lossyScale));

        static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        /// <summary>Along the object's own axes (its rotation, not its scale) unless in world space.</summary>
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            if (worldPosition != position)
            {
                rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
            }
        }

        /// <summary>Keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform p)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Attach(p);
            position = pos;
            rotation = rot;
            localScale = p == null ? scale : Vector3.Scale(scale, Inverse(p.lossyScale));
        }

        internal void Attach(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }
}
