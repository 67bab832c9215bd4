/*
 * Handles an enemy's death when an object named "Ball" or "Racket" touches it; the enemy has no
 * per-tick behaviour. A ball hit scores Points times that ball's Multiplier through
 * SpawnerComponent, and a racket hit costs the racket a life. Both paths go through Die, which
 * plays a cue, spawns a type-specific death animation and a smoke effect at the enemy's position,
 * and marks the enemy for deletion.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;

namespace StarterGame2D
{
    [TorqueXmlSchemaType]
    public class EnemyComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// With the default of 3 and a ball whose multiplier is 7, a ball hit adds 21 points.
        /// </summary>
        public int Points = 3;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #region ITickObject Members

        public virtual void ProcessTick(Move move, float dt)
        {
        }

        public virtual void InterpolateTick(float k)
        {
        }
        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        /// <summary>
        /// Selects the death animation; values 0 and 1 map to the SpawnerComponent templates.
        /// </summary>
        public int EnemyType;

        private void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info,
            ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            if (theirObject.Name == "Ball")
            {
                // Assumes every object named "Ball" carries a BallComponent.
                BallComponent xComp = theirObject.Components.FindComponent<BallComponent>();

                SpawnerComponent.Instance.AddPoints(Points * xComp.Multiplier);
                Die();
            }
            else if (theirObject.Name == "Racket")
            {
                // Die runs first, so the enemy is already marked for deletion when the racket
                // loses its life.
                Die();
                RacketBounceBall.Instance.TakeDamage();
            }
        }

        private T2DSceneObject GetDieAnimation()
        {
            if (EnemyType == 0)
            {
                return SpawnerComponent.Instance.Enemy0DieAnimation.Clone() as T2DSceneObject;
            }
            else if (EnemyType == 1)
            {
                return SpawnerComponent.Instance.Enemy1DieAnimation.Clone() as T2DSceneObject;
            }


            // Any EnemyType other than 0 or 1 gets no animation here.
            return null;
        }

        private void Die()
        {
            Game.Instance.m_xSoundBank.PlayCue("EnemyDie");

            T2DSceneObject xDieAnim = GetDieAnimation();
            // Effects are cloned templates placed at the enemy's current position and registered
            // so they appear in the scene.
            xDieAnim.Position = SceneObject.Position;
            TorqueObjectDatabase.Instance.Register(xDieAnim);

            T2DSceneObject xSmokeAnim = SpawnerComponent.Instance.Smoke.Clone() as T2DSceneObject;
            xSmokeAnim.Position = SceneObject.Position;
            TorqueObjectDatabase.Instance.Register(xSmokeAnim);


            SceneObject.MarkForDelete = true;
        }

        /// <summary>
        /// _OnRegister
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }

            if (!(owner is T2DSceneObject))
            {
                return false;
            }

            // Only the collision hook is installed; this class does not add itself to the tick
            // list.
            SceneObject.Collision.OnCollision = new T2DOnCollisionDelegate(OnCollision);

            return true;
        }

        /// <summary>
        /// _OnUnregister
        /// </summary>
        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        /// <summary>
        /// _RegisterInterfaces
        /// </summary>
        /// <param name="owner"></param>
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
