/*
 * Controls the player's racket and owns the round's ball and life bookkeeping, which other
 * components reach through the static Instance. Lives are a chain of cloned sprites, the first
 * mounted to the racket and each later one to the life before it. BallComponent reports each
 * ball's registration and unregistration to keep an active-ball count. Each tick the left stick
 * sets the racket's velocity, and A launches a ball, at the cost of a life, when none is in play.
 * The round ends in Die, which saves the score and schedules the highscore scene.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace StarterGame2D
{
    [TorqueXmlSchemaType]
    public class RacketBounceBall : TorqueComponent, ITickObject
    {
        public static RacketBounceBall Instance { get { return _Instance; } }
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed racket component.
        /// </summary>
        private static RacketBounceBall _Instance;

        /// <summary>
        /// returns owner as T2DSceneObject
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        /// <summary>
        /// Counts the life sprites still held, so adding or removing one changes it.
        /// </summary>
        public int Life { get { return m_axBallLifes.Count; } }

        public float m_fSpeed = 40.0f;
        public float m_fBallSpeed = 1.0f;

        public T2DSceneObject m_xBallTemplate;
        public T2DSceneObject m_xBallParticleEffect;
        public T2DStaticSprite PressAToFire;
        public T2DSceneObject BallLife;
        public T2DParticleEffect FireParticle;
        public T2DParticleEffect SmokeParticle;

        public int ActiveBalls { get { return m_iActiveBalls; } }
        private int m_iActiveBalls = 0;
        private List<T2DSceneObject> m_axBallLifes = new List<T2DSceneObject>();
        /// <summary>
        /// Applied as MountForce to every life sprite.
        /// </summary>
        private float m_fLifeMountForce = 5;
        private int _playerNumber;

       

        public RacketBounceBall()
        {
            _Instance = this;
        }

        public int PlayerNumber
        {
            get { return _playerNumber; }
            set { _playerNumber = value; }
        }

        public void BallDestroyed()
        {
            m_iActiveBalls--;
            // The game ends only when the last ball leaves and no life is left to launch another.
            if (m_iActiveBalls == 0 && Life == 0)
            {
                Die();
            }
        }

        public void BallCreated()
        {
            m_iActiveBalls++;
        }

        public void TakeDamage()
        {
            Game.Instance.m_xSoundBank.PlayCue("TakeDamage");
            RemoveLife();
        }

        #region ITickObject Members
        public virtual void ProcessTick(Move move, float dt)
        {
            // Once Die has marked the racket, stick and button input are ignored.
            if (!SceneObject.MarkForDelete)
            {
                SceneObject.Physics.VelocityX = (Input.GetState(PlayerNumber).ThumbSticks.Left.X) * m_fSpeed;
                // Stick Y is negated, so pushing up gives a negative Y velocity; at full tilt the
                // default m_fSpeed moves the racket at 40 on each axis.
                SceneObject.Physics.VelocityY = (-Input.GetState(PlayerNumber).ThumbSticks.Left.Y) * m_fSpeed;

                if (Input.GetButtonDown(Buttons.A, PlayerNumber))
                {
                    CreateBall();
                }

                // The prompt shows whenever no ball is in play, including before the first launch.
                if (m_iActiveBalls == 0)
                {
                    PressAToFire.Visible = true;
                }
                else
                {
                    PressAToFire.Visible = false;
                }
            }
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
            if (theirObject.Name == "Ball")
            {
                // The ball leaves along the line from the racket's centre through the ball at
                // m_fBallSpeed; a ball offset by (3, 4) leaves at (0.6, 0.8) times that speed.
                Vector2 newVel = theirObject.Position - ourObject.Position;

                // Skips the change when the centres are within 0.1 of each other, where the
                // direction vector is too short to normalize reliably.
                if (newVel.LengthSquared() > 0.01f)
                {
                    newVel.Normalize();
                    theirObject.Physics.Velocity = newVel * m_fBallSpeed;
                }
            }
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

            SceneObject.Collision.OnCollision = new T2DOnCollisionDelegate(OnCollision);

            // The count restarts at 0 on registration; PlayerNumber comes from
            // Game.PlayerController and selects whose pad ProcessTick reads.
            m_iActiveBalls = 0;
            PlayerNumber = Game.PlayerController;

            // Register for interpolated tick
            ProcessList.Instance.AddTickCallback(Owner, this);

            // Three starting lives; AddLife needs BallLife and the owner in place.
            for (int i = 0; i < 3; i++)
            {
                AddLife();
            }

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

        private void _OnBackButton()
        {
            BackToMain();
        }

        private void BackToMain()
        {
            Game.Instance.Unload("data\\levels\\PlayScene.txscene");
            Game.Instance.Load("data\\levels\\MainMenu.txscene");
        }

        /// <summary>
        /// Scheduled from Die; it swaps the play scene for the highscore scene.
        /// </summary>
        private static void LoadHighscores(object sender, ScheduledEventArguments scheduleEventArguments)
        {
            Game.Instance.Unload("data\\levels\\PlayScene.txscene");
            Game.Instance.Load("data\\levels\\Highscore.txscene");
        }

        private void CreateBall()
        {
            // A launch is allowed only with no ball in play and a life to spend, so starting with
            // 3 lives gives three launches.
            if (m_iActiveBalls == 0 && Life > 0)
            {
                Game.Instance.m_xSoundBank.PlayCue("Shoot");
                Vector2 link;
                float angle;

                SceneObject.LinkPoints.GetLinkPoint("LinkPoint1", out link, out angle);
                // The ball starts 2 units right of the racket's LinkPoint1 offset.
                link.X = link.X + 2;

                T2DSceneObject ball = m_xBallTemplate.Clone() as T2DSceneObject;
                
                ball.Position = SceneObject.Position + link;

                TorqueObjectDatabase.Instance.Register(ball);

                // Spending a life on launch means Life can be 0 while a ball is still in play;
                // BallDestroyed then ends the round.
                RemoveLife();

                T2DSceneObject fire = m_xBallParticleEffect.Clone() as T2DSceneObject;
                TorqueObjectDatabase.Instance.Register(fire);
                fire.Mount(ball, "LinkPoint1", true);
                fire.SnapToMount();

            }
        }

        public void AddLife()
        {
            T2DSceneObject life = BallLife.Clone() as T2DSceneObject;
            TorqueObjectDatabase.Instance.Register(life);
            // The first life hangs on the racket's LinkPoint2 and each later one on the previous
            // life's LinkPoint1, forming a chain.
            if (Life == 0)
            {
                life.Mount(SceneObject, "LinkPoint2", false);
            }
            else
            {
                life.Mount(m_axBallLifes[Life - 1], "LinkPoint1", false);
            }
            life.UseMountForce = true;
            life.MountForce = m_fLifeMountForce;

            m_axBallLifes.Add(life);

            // Read after Add, so the third life gets layer 3.
            life.Layer = Life;
        }

        private void RemoveLife()
        {
            if (Life > 0)
            {
                // Removes the last life in the chain, so the remaining lives stay mounted.
                m_axBallLifes[Life - 1].MarkForDelete = true;
                m_axBallLifes.RemoveAt(Life - 1);
            }
            else
            {
                // Damage with no lives left ends the round at once, even with balls in play.
                Die();
            }
        }

        private void Die()
        {
            if (SceneObject == null)
            {
                return;
            }

            // Stops Die from running twice when both a lost ball and damage call it.
            if (SceneObject.MarkForDelete)
            {
                return;
            }

            Game.Instance.m_xSoundBank.PlayCue("Die");
            // The score comes from SpawnerComponent and is saved before the effects spawn.
            Game.Instance.m_xHighscoreComponent.SetNewScore(HF.FromID(Game.PlayerController), SpawnerComponent.Instance.Score, "");


            T2DParticleEffect fire = FireParticle.Clone() as T2DParticleEffect;
            fire.Position = SceneObject.Position;


            T2DParticleEffect smoke = SmokeParticle.Clone() as T2DParticleEffect;
            smoke.Position = SceneObject.Position;

            TorqueObjectDatabase.Instance.Register(fire);
            TorqueObjectDatabase.Instance.Register(smoke);


            SceneObject.MarkForDelete = true;
            // The scene swap happens later through LoadHighscores, 1000 schedule units after this
            // call.
            Game.Instance.Engine.GameTimeSchedule.Schedule(1000, LoadHighscores);

        }
    }

}
