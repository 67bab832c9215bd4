// Stand-in for the Torque X engine (GarageGames.Torque.*), which no registry serves: written from this
// game's calls alone. Scene objects move by their velocity and keep to their mounts; nothing is drawn
// and no collision is detected (the host calls OnCollision).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.T2D;

namespace GarageGames.Torque.T2D
{
    public class T2DCollisionInfo
    {
    }

    public class T2DCollisionMaterial
    {
    }

    public delegate void T2DResolveCollisionDelegate(T2DSceneObject ourObject, T2DSceneObject theirObject);

    public delegate void T2DOnCollisionDelegate(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info,
        ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial);

    public class T2DPhysicsComponent
    {
        public Vector2 Velocity;

        public float VelocityX
        {
            get { return Velocity.X; }
            set { Velocity.X = value; }
        }

        public float VelocityY
        {
            get { return Velocity.Y; }
            set { Velocity.Y = value; }
        }
    }

    public class T2DSceneObject : TorqueObject
    {
        public Vector2 Position;
        public bool Visible = true;
        public float VisibilityLevel = 1;
        public int Layer;
        public bool UseMountForce;
        public float MountForce;
        public T2DPhysicsComponent Physics { get; } = new T2DPhysicsComponent();
        public T2DCollisionComponent Collision { get; } = new T2DCollisionComponent();
        public LinkPointList LinkPoints { get; private set; } = new LinkPointList();

        private T2DSceneObject m_xMountParent;
        private string m_sMountLinkPoint;
        private bool m_bOwnedByMount;

        /// <summary>
        /// The world position of a link point: this object's position plus the point's offset.
        /// </summary>
        public Vector2 GetWorldLinkPosition(Vector2 vOffset, float fRotation, Vector2 vUnused)
        {
            return Position + vOffset;
        }

        /// <summary>
        /// Keeps this object on the parent's link point from now on; an owned object goes when its
        /// parent goes.
        /// </summary>
        public void Mount(T2DSceneObject xParent, string sLinkPoint, bool bOwnedByMount)
        {
            m_xMountParent = xParent;
            m_sMountLinkPoint = sLinkPoint;
            m_bOwnedByMount = bOwnedByMount;
        }

        public void SnapToMount()
        {
            if (m_xMountParent != null)
            {
                Vector2 vOffset;
                float fRotation;
                m_xMountParent.LinkPoints.GetLinkPoint(m_sMountLinkPoint, out vOffset, out fRotation);
                Position = m_xMountParent.GetWorldLinkPosition(vOffset, fRotation, Vector2.Zero);
            }
        }

        protected override void CopyTo(TorqueObject xObject)
        {
            base.CopyTo(xObject);
            T2DSceneObject xCopy = (T2DSceneObject)xObject;
            xCopy.Position = Position;
            xCopy.Physics.Velocity = Physics.Velocity;
            xCopy.LinkPoints = LinkPoints;
            xCopy.Visible = Visible;
            xCopy.VisibilityLevel = VisibilityLevel;
            xCopy.Layer = Layer;
        }

        internal protected override void Advance(float fDt)
        {
            if (m_xMountParent != null)
            {
                SnapToMount();
            }
            else
            {
                Position += Physics.Velocity * fDt;
            }
        }

        internal protected override void ParentUnregistered(TorqueObject xParent)
        {
            if (xParent == m_xMountParent && m_bOwnedByMount)
            {
                MarkForDelete = true;
            }
        }
    }

    public class T2DStaticSprite : T2DSceneObject
    {
    }

    public class T2DAnimatedSprite : T2DSceneObject
    {
    }

    public class T2DParticleEffect : T2DSceneObject
    {
    }
}

namespace GarageGames.Torque.SceneGraph
{
    /// <summary>
    /// Named points on an object, as offsets from its position; the host adds them.
    /// </summary>
    public class LinkPointList
    {
        private readonly Dictionary<string, Vector2> m_axPoints = new Dictionary<string, Vector2>();

        public void AddLinkPoint(string sName, Vector2 vOffset)
        {
            m_axPoints[sName] = vOffset;
        }

        /// <summary>
        /// False, with a zero offset, for a name the object does not have.
        /// </summary>
        public bool GetLinkPoint(string sName, out Vector2 vOffset, out float fRotation)
        {
            fRotation = 0;
            return m_axPoints.TryGetValue(sName, out vOffset);
        }
    }
}

namespace GarageGames.Torque.Materials
{
    public class T2DCollisionComponent
    {
        /// <summary>
        /// Called by whoever plays the engine's part when this object touches another.
        /// </summary>
        public T2DOnCollisionDelegate OnCollision;
    }
}
