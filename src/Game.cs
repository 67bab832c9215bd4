/*
 * Runs the game: Main builds the single Game, stores it in the static Instance that other
 * components reach, and starts it. The constructor adds gamer services, a highscore component and
 * an Input component. BeginRun sets up audio first and then loads two scenes at once. After that,
 * scene changes go through Load and Unload, which only queue a request. Update carries out at most
 * one queued request per frame, in the order they were queued, before the base update runs.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace StarterGame2D
{
    public class Game : TorqueGame
    {
        /// <summary>
        /// The start screen sets this to the index of the controller that pressed Start, a value
        /// from 0 to 3.
        /// </summary>
        public static int PlayerController = 0;

        private struct SceneLoad
        {
            public string sScene;
            public bool bLoad;
        }
        /// <summary>
        /// Requests wait here until Update takes them, first in, first out.
        /// </summary>
        private List<SceneLoad> m_axScheduledLoads = new List<SceneLoad>();

        public int m_iDifficulty = 0;

        public PuzzlePhysicsV2.HighscoreComponent m_xHighscoreComponent = null;

        public GamerServicesComponent  m_xGamerServices = null;

        public AudioEngine m_xAudioEngine = null;
        public SoundBank m_xSoundBank = null;
        public WaveBank m_xWaveBank = null;

        /// <summary>
        /// Only Main assigns this, so Instance is null until Main has run.
        /// </summary>
        static private Game _myGame;
        static public Game Instance
        {
            get
            {
                return _myGame;
            }
        }

        /// <summary>
        /// Only sets MarkForDelete on each T2DSceneObject; the engine removes the objects later,
        /// not during this call.
        /// </summary>
        static public void deleteAll()
        {
          List<T2DSceneObject> axList = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>();

          foreach(T2DSceneObject o in axList ) o.MarkForDelete = true ;
        }

        public Game()
        {
            // need to initialize service component
            m_xGamerServices = new GamerServicesComponent(this);
            Components.Add(m_xGamerServices);

            m_xHighscoreComponent = new PuzzlePhysicsV2.HighscoreComponent(this, null, "Ball Wing");
            Components.Add(m_xHighscoreComponent);
            Components.Add(new Input(this));
        }

        public static  void Main()
        {
            _myGame = new Game();
            _myGame.Run();
        }

        protected override void Update(GameTime gameTime)
        {
            // Update all of the scheduled loads/unloads
            if (m_axScheduledLoads.Count > 0)
            {
                // Only one request runs per frame, so StartScreen's Unload followed by Load
                // finishes over two consecutive frames.
                SceneLoad sl = m_axScheduledLoads[0];
                m_axScheduledLoads.RemoveAt(0);
                if (sl.bLoad) SceneLoader.Load(sl.sScene);
                else SceneLoader.Unload(sl.sScene);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Appends a request and does not load now; the scene appears on a later Update.
        /// </summary>
        public void Load(string sScene)
        {
            SceneLoad sl = new SceneLoad();
            sl.bLoad = true;
            sl.sScene = sScene;
            m_axScheduledLoads.Add(sl);
        }

        public void Unload(string sScene)
        {
            SceneLoad sl = new SceneLoad();
            sl.bLoad = false;
            sl.sScene = sScene;
            m_axScheduledLoads.Add(sl);
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        protected override void BeginRun()
        {
            base.BeginRun();
            // Audio must exist before the scenes load, because StartScreen plays a cue from
            // m_xSoundBank when it registers.
            InitAudio();
            // This one manages our Empty scene
            SceneLoader.Load("data\\levels\\Empty.txscene");
            SceneLoader.Load("data\\levels\\StartScene.txscene");
        }

        private void InitAudio()
        {
          // The wave bank and sound bank are built on this engine, so it has to be created first.
          m_xAudioEngine = new AudioEngine( "data\\sound\\Xbox\\Ball Wing II.xgs" );
          m_xWaveBank = new WaveBank(m_xAudioEngine, "data\\sound\\Xbox\\Wave Bank.xwb");
          m_xSoundBank = new SoundBank(m_xAudioEngine, "data\\sound\\Xbox\\Sound Bank.xsb");

          m_xSpaceReggae = m_xSoundBank.GetCue("Space Reggae");
            m_xSpaceMusic = m_xSoundBank.GetCue("Space Music");

          // Both cues are fetched here, but only Space Reggae starts.
          m_xSpaceReggae.Play();
    }

    public Cue m_xSpaceReggae = null;
    public Cue m_xSpaceMusic = null;
  }
}
