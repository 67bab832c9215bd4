/*
 * Drives a ball's game logic through collision callbacks rather than per-tick work. Registration
 * names the owner "Ball", the name that EnemyComponent and RacketBounceBall match on, counts it
 * with RacketBounceBall and hooks OnCollision. Unregistration removes it from that count, which
 * may end the game. Every collision raises a counter that enemies read through Multiplier to scale
 * their points, and certain counts spawn extra balls or add a life.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;

namespace StarterGame2D
{
    [TorqueXmlSchemaType]
    public class BallComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// returns owner as T2DSceneObject
        /// </summary>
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

        private void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, 
            ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            // Hitting "EndWall" removes the ball, but the counter below still advances for that
            // hit.
            if (theirObject.Name == "EndWall")
            {
                SceneObject.MarkForDelete = true;
            }
            else
            {
                Game.Instance.m_xSoundBank.PlayCue("Bounce");
            }
            // The counter starts at 1, so it reaches 50 after 49 collisions; at 100 both the
            // multi-ball branch and the extra-life branch fire.
            m_iMultiplier++;

            // The ten-ball limit is checked once, before all five clones are made.
            if (m_iMultiplier % 100 == 0 && RacketBounceBall.Instance.ActiveBalls < 10)
            {
                Game.Instance.m_xSoundBank.PlayCue("Multi Ball");

                for (int i = 0; i < 5; i++)
                {
                    T2DSceneObject ball = RacketBounceBall.Instance.m_xBallTemplate.Clone() as T2DSceneObject;
                    // Clones start at the origin, not at this ball; registering each clone counts
                    // it through its own BallComponent registration.
                    ball.Position = Vector2.Zero;

                    TorqueObjectDatabase.Instance.Register(ball);


                    T2DSceneObject fire = RacketBounceBall.Instance.m_xBallParticleEffect.Clone() as T2DSceneObject;
                    TorqueObjectDatabase.Instance.Register(fire);

                    // The trail effect is mounted to the new ball's LinkPoint1 and snapped there
                    // at once.
                    fire.Mount(ball, "LinkPoint1", true);
                    fire.SnapToMount();
                }
            }

            if (m_iMultiplier % 50 == 0)
            {
                Game.Instance.m_xSoundBank.PlayCue("Extra Ball");
                RacketBounceBall.Instance.AddLife();
            }
        }

        private int m_iMultiplier = 1;

        public int Multiplier
        {
            get { return m_iMultiplier; }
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

            // The counter is reset on each registration, so every ball, clone or not, starts its
            // count at 1.
            m_iMultiplier = 1;

            SceneObject.Name = "Ball";
            RacketBounceBall.Instance.BallCreated();

            SceneObject.Collision.OnCollision = new T2DOnCollisionDelegate(OnCollision);


            // Register for interpolated tick
            ProcessList.Instance.AddTickCallback(Owner, this);


            return true;
        }

        /// <summary>
        /// _OnUnregister
        /// </summary>
        protected override void _OnUnregister()
        {
            // This is reported before base unregistration; RacketBounceBall ends the game when it
            // leaves no active balls and no lives.
            RacketBounceBall.Instance.BallDestroyed();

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
