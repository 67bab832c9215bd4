/*
 * Drives a timed enemy wave. On registration, SpawnerComponent builds a seeded random list of
 * SpawnObject entries sorted by time, shows a score label and swaps the music cue. Each tick it
 * adds the elapsed time, clones and registers every template whose time has passed at the owner's
 * X, and refreshes the label from points added through AddPoints. Unregistering removes the label
 * and restores the previous music. EnemyChangeSpeedComponent gives an enemy a fixed sequence of
 * timed velocity changes and cancels them when it is unregistered.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace StarterGame2D
{
    /// <summary>
    /// One scheduled spawn: the template to clone, the accumulated tick time after which it
    /// appears, and the Y coordinate it is placed at.
    /// </summary>
    public struct SpawnObject
    {
        public T2DSceneObject m_xSceneObject;
        public float m_fTime;
        public float m_fPosY;

        public SpawnObject(T2DSceneObject xSceneObject, float fTime, float fPosY)
        {
            m_xSceneObject = xSceneObject;
            m_fTime = fTime;
            m_fPosY = fPosY;
        }
    }

    [TorqueXmlSchemaType]
    public class SpawnerComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Set by every constructor call, so Instance returns the most recently constructed
        /// spawner.
        /// </summary>
        private static SpawnerComponent _Instance;
        public SpawnerComponent() 
        {
            _Instance = this;
        }
        public static SpawnerComponent Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// CreateLevel puts this list in ascending m_fTime order, and Spawn relies on that because
        /// it only ever checks the first entry.
        /// </summary>
        List<SpawnObject> m_axSpawns = new List<SpawnObject>();

        public T2DSceneObject Enemy0 = null;
        public T2DSceneObject Enemy1 = null;
        public T2DAnimatedSprite Enemy0DieAnimation = null;
        public T2DAnimatedSprite Enemy1DieAnimation = null;
        public T2DParticleEffect Smoke = null;
        /// <summary>
        /// Sum of every dt passed to ProcessTick; spawn times are compared against it.
        /// </summary>
        private float m_fTotalTime = 0;

        private GUIControl m_xRoot;
        private int m_iPoints = 0;


        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }


        #region ITickObject Members

        public virtual void ProcessTick(Move move, float dt)
        {

            m_fTotalTime += dt;

            Spawn();

            // Rewritten every tick so points added through AddPoints show on the label; it uses
            // the m_xScore that AddGUI created in _OnRegister.
            m_xScore.Text = "Score: "+m_iPoints.ToString();

        }

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        public void AddPoints(int iPoints)
        {
            m_iPoints += iPoints;
        }

        public int Score
        {
            get
            {
                return m_iPoints;
            }
        }

        private void Spawn()
        {
            // Strict greater-than: an entry at time 0 spawns on the first tick whose dt is above
            // zero.
            if (m_axSpawns.Count > 0 && m_fTotalTime > m_axSpawns[0].m_fTime)
            {
                T2DSceneObject sceneObj = (m_axSpawns[0].m_xSceneObject.Clone() as T2DSceneObject);
                // The clone takes the spawner's current X and the entry's scheduled Y.
                sceneObj.Position = new Vector2(SceneObject.Position.X,  m_axSpawns[0].m_fPosY);
                TorqueObjectDatabase.Instance.Register(sceneObj);
                // Removing the handled entry before recursing makes the next call see the new
                // first entry, so all entries already due spawn in one tick, for example three 0.1
                // steps covered by one long dt.
                m_axSpawns.RemoveAt(0);

                //recursive spawning
                Spawn();
            }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            //Process List
            ProcessList.Instance.AddTickCallback(Owner, this);

            // Fills and sorts the spawn list; AddGUI then creates the score label that ProcessTick
            // writes to.
            CreateLevel();

            AddGUI();

            // Stops the reggae cue at once, then fetches and plays a new space music cue;
            // _OnUnregister reverses this swap.
            Game.Instance.m_xSpaceReggae.Stop(AudioStopOptions.Immediate);
            Game.Instance.m_xSpaceMusic = Game.Instance.m_xSoundBank.GetCue("Space Music");
            Game.Instance.m_xSpaceMusic.Play();

            return true;
        }

        GUIText m_xScore;

        private void AddGUI()
        {
            GUIStyle xRoot = new GUIStyle();
            xRoot.IsOpaque = false;

            m_xRoot = new GUIControl();
            m_xRoot.Style = xRoot;

            GUITextStyle xTextStyle = new GUITextStyle();

            xTextStyle.FontType = "data/fonts/Font1";
            xTextStyle.TextColor[CustomColor.ColorBase] = Color.White;

            xTextStyle.SizeToText = true;

            m_xScore = new GUIText();
            m_xScore.Style = xTextStyle;
            // Replaced on each tick by ProcessTick.
            m_xScore.Text = "Score: 410000";
            m_xScore.Folder = m_xRoot;
            m_xScore.Position = new Vector2(150, 75);

            // The same m_xRoot is popped in _OnUnregister.
            GUICanvas.Instance.PushDialogControl(m_xRoot, 0);


        }

        private void AddEnemies()
        {
            // Fixed seed 0 makes the generated wave identical on every run for a given difficulty.
            Random xRand = new Random(0);

            // Wave length is 1200 by default, 600 at difficulty 1 and 300 at difficulty 2; any
            // other difficulty value keeps 1200.
            float fEndTime = 1200;

            if (Game.Instance.m_iDifficulty == 1)
                fEndTime = 600;
            else if (Game.Instance.m_iDifficulty == 2)
                fEndTime = 300;

            for (float fTime = 0; fTime < fEndTime; fTime += 0.1f)
            {
                float fPos = (float)xRand.NextDouble();

                fPos -= 0.5f;
                fPos *= 2f;
                // Maps NextDouble's [0,1) to [-11,11): 0.75 becomes 0.25, then 0.5, then 5.5.
                fPos *= 11;

                // k rises from 0 toward 1 across the wave, and comparing it with a fresh uniform
                // draw gives each 0.1 step a spawn chance of about k, so enemies get denser over
                // time; with fEndTime 300, a step at time 150 spawns about half the time.
                float k = fTime / fEndTime;
                float v = (float)xRand.NextDouble();

                if (k > v)
                {
                    // Even split between the two templates.
                    if (xRand.NextDouble() > 0.5)
                    {
                        m_axSpawns.Add(new SpawnObject(Enemy0, fTime, fPos));
                    }
                    else
                    {
                        m_axSpawns.Add(new SpawnObject(Enemy1, fTime, fPos));
                    }
                }
            }
        }



        
        private void CreateLevel()
        {
            AddEnemies();
            m_axSpawns.Sort((SpawnObject p1, SpawnObject p2) => p1.m_fTime.CompareTo(p2.m_fTime));
        }

        protected override void _OnUnregister()
        {
            // Removes the score dialog and switches the music back to a new reggae cue.
            GUICanvas.Instance.PopDialogControl(m_xRoot);

            Game.Instance.m_xSpaceMusic.Stop(AudioStopOptions.Immediate);
            Game.Instance.m_xSpaceReggae = Game.Instance.m_xSoundBank.GetCue("Space Reggae");
            Game.Instance.m_xSpaceReggae.Play();
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }

    [TorqueXmlSchemaType]
    public class EnemyChangeSpeedComponent : TorqueComponent, ITickObject
    {
        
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
        /// Schedule callback: the velocity arrives in DataToSend as the Vector2 that was passed to
        /// Schedule.
        /// </summary>
        private void SetSpeed(object sender, ScheduledEventArguments scheduleEventArguments)
        {
            Vector2 xVel = (Vector2)scheduleEventArguments.DataToSend;
            SceneObject.Physics.Velocity = xVel;
        }

        /// <summary>
        /// Ids returned by Schedule, kept so _OnUnregister can cancel the velocity changes.
        /// </summary>
        List<int> m_axSchedules = new List<int>();

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            // Sets EnemyType to 1 on the owner's EnemyComponent.
            SceneObject.Components.FindComponent<EnemyComponent>().EnemyType = 1;

            // Starts moving left; the nine calls below replace the velocity at 1 * 1000 through 9
            // * 1000, swinging the vertical speed while X stays negative, and the last one stays
            // in force.
            SceneObject.Physics.Velocity = new Vector2(-5, 0);
            m_axSchedules.Add(Game.Instance.Engine.GameTimeSchedule.Schedule(1 * 1000, SetSpeed, new Vector2(-5, 20)));
            m_axSchedules.Add(Game.Instance.Engine.GameTimeSchedule.Schedule(2 * 1000, SetSpeed, new Vector2(-20, -20)));
            m_axSchedules.Add(Game.Instance.Engine.GameTimeSchedule.Schedule(3 * 1000, SetSpeed, new Vector2(-20, 5)));
            m_axSchedules.Add(Game.Instance.Engine.GameTimeSchedule.Schedule(4 * 1000, SetSpeed, new Vector2(-10, -5)));
            m_axSchedules.Add(Game.Instance.Engine.GameTimeSchedule.Schedule(5 * 1000, SetSpeed, new Vector2(-15, 20)));
            m_axSchedules.Add(Game.Instance.Engine.GameTimeSchedule.Schedule(6 * 1000, SetSpeed, new Vector2(-20, -20)));
            m_axSchedules.Add(Game.Instance.Engine.GameTimeSchedule.Schedule(7 * 1000, SetSpeed, new Vector2(-20, 20)));
            m_axSchedules.Add(Game.Instance.Engine.GameTimeSchedule.Schedule(8 * 1000, SetSpeed, new Vector2(-15, -20)));
            m_axSchedules.Add(Game.Instance.Engine.GameTimeSchedule.Schedule(9 * 1000, SetSpeed, new Vector2(-10, 20)));

            return true;
        }


        protected override void _OnUnregister()
        {
            // Cancels the stored schedules so SetSpeed does not fire for an unregistered owner.
            foreach (int i in m_axSchedules)
            {
                Game.Instance.Engine.GameTimeSchedule.Remove(i);
            }

            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }

}
