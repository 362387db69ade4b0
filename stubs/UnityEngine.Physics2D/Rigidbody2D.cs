// Stand-in for the Unity engine's Rigidbody2D: a body moved by Physics2D's fixed step (velocity,
// forces, impulses and gravity for dynamic bodies; velocity alone for kinematic ones; constraints).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints2D { FreezePositionY = 2, FreezeRotation = 4 }

    public class Rigidbody2D : Component
    {
        float m_Mass = 1f;
        [NonSerialized] Vector2 m_Force;
        [NonSerialized] Vector2? m_MoveTarget;

        public Rigidbody2D() { Physics2D.s_Bodies.Add(this); }

        public Vector2 linearVelocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool simulated { get; set; } = true;
        public float mass { get => m_Mass; set => m_Mass = Math.Max(0.0001f, value); }
        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
            set => constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation;
        }
        public Vector2 position => transform.position;

        internal bool IsDynamic => bodyType == RigidbodyType2D.Dynamic;
        internal bool FreezeY => (constraints & RigidbodyConstraints2D.FreezePositionY) != 0;
        internal float InverseMass => IsDynamic ? 1f / m_Mass : 0f;

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (!IsDynamic) return;
            if (mode == ForceMode2D.Impulse) linearVelocity += force / m_Mass;
            else m_Force += force;
        }

        /// <summary>Moves the body to the position during the next fixed step.</summary>
        public void MovePosition(Vector2 position) => m_MoveTarget = position;

        public void SetRotation(float angle)
        {
            Vector3 e = transform.eulerAngles;
            transform.eulerAngles = new Vector3(e.x, e.y, angle);
        }

        /// <summary>Applies gravity and the forces gathered since the last step to the velocity.</summary>
        internal void Accelerate(float dt)
        {
            if (IsDynamic) linearVelocity += (Physics2D.s_Gravity * gravityScale + m_Force / m_Mass) * dt;
            m_Force = Vector2.zero;
            if (FreezeY) linearVelocity = new Vector2(linearVelocity.x, 0f);
        }

        /// <summary>How far the body goes in a substep of dt with `remaining` substeps left (a pending MovePosition walks evenly to its target).</summary>
        internal Vector2 Displacement(float dt, int remaining) => m_MoveTarget.HasValue ? (m_MoveTarget.Value - position) / remaining : linearVelocity * dt;

        internal void Translate(Vector2 delta)
        {
            if (FreezeY && !m_MoveTarget.HasValue) delta.y = 0f;
            if (delta.x == 0f && delta.y == 0f) return;
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + delta.x, p.y + delta.y, p.z);
        }

        internal void ChangeVelocity(Vector2 delta)
        {
            Vector2 v = linearVelocity + delta;
            linearVelocity = FreezeY ? new Vector2(v.x, 0f) : v;
        }

        internal void EndStep() => m_MoveTarget = null;
    }
}
