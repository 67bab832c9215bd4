// The example: does the engine's part for StarterGame2D. It makes in code the objects that each scene
// file would hold, hands them to the stand-in SceneLoader, attaches four virtual pads, starts
// Game.Main, and runs the commands read from standard input between frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using StarterGame2D;
using Stubs;

namespace Example
{
    public static class Program
    {
        private static VirtualGamePad[] m_axPads;

        public static void Main()
        {
            Run(Console.In, Console.Out);
        }

        /// <summary>
        /// Fills the scene table and runs the game until the commands end or the game exits.
        /// </summary>
        public static void Run(TextReader xCommands, TextWriter xOut)
        {
            // Each scene path maps to a method that builds that scene's objects; SceneLoader.Load
            // registers whatever it returns, in array order. The Empty scene builds nothing and
            // only sets up the host. The four pads are made once, so loading Empty again keeps the
            // same pads.
            SceneLoader.Scenes["data\\levels\\Empty.txscene"] = () =>
            {
                // The first scene the game loads: the Game constructor has run, so SDL has started.
                m_axPads = m_axPads ?? Enumerable.Range(0, 4).Select(i => new VirtualGamePad()).ToArray();
                StarterGame2D.Game.Instance.IsFixedTimeStep = false;
                // As an XNA component, Commands.Update runs inside base.Update of TorqueGame. It
                // therefore comes before that frame's tick callbacks, movement, scheduled events
                // and deletes.
                StarterGame2D.Game.Instance.Components.Add(new Commands(StarterGame2D.Game.Instance, m_axPads, xCommands, xOut));
                return new TorqueObject[0];
            };
            SceneLoader.Scenes["data\\levels\\StartScene.txscene"] = StartScene;
            SceneLoader.Scenes["data\\levels\\MainMenu.txscene"] = MainMenu;
            SceneLoader.Scenes["data\\levels\\PlayScene.txscene"] = PlayScene;
            SceneLoader.Scenes["data\\levels\\Highscore.txscene"] = Highscore;
            StarterGame2D.Game.Main();
        }

        /// <summary>
        /// Components are only stored here. They are registered when SceneLoader registers the
        /// object, which is also when their owner is set.
        /// </summary>
        private static T Make<T>(string sName, float fX, float fY, params TorqueComponent[] axComponents) where T : T2DSceneObject, new()
        {
            T xObject = new T();
            xObject.Name = sName;
            xObject.Position = new Vector2(fX, fY);
            xObject.Components.AddRange(axComponents);
            return xObject;
        }

        private static IEnumerable<TorqueObject> StartScene()
        {
            // PressStart comes first in the returned array, so it is registered before the
            // StartScreen component that refers to it.
            T2DStaticSprite xPressStart = Make<T2DStaticSprite>("PressStart", 0, 10);
            xPressStart.Visible = false;
            xPressStart.VisibilityLevel = 0;
            return new TorqueObject[] { xPressStart, Make<T2DStaticSprite>("StartScreen", 0, 0, new StartScreen { PressStart = xPressStart }) };
        }

        private static IEnumerable<TorqueObject> MainMenu()
        {
            T2DStaticSprite xMainPage = Make<T2DStaticSprite>("MainPage", 0, 0);
            // This gives link points at offsets (-10,-5), (-10,0) and (-10,5); for example, i = 2
            // gives 5*2-10 = 0.
            for (int i = 1; i <= 3; i++)
            {
                xMainPage.LinkPoints.AddLinkPoint("LinkPoint" + i, new Vector2(-10, 5 * i - 10));
            }
            T2DStaticSprite xDifficultyPage = Make<T2DStaticSprite>("DifficultyPage", 0, 0);
            T2DStaticSprite xTrialPage = Make<T2DStaticSprite>("TrialPage", 0, 0);
            MainMenuComponent xMenu = new MainMenuComponent { ObjectWithPositions = xMainPage, NormalHard = xDifficultyPage, Trial = xTrialPage };
            return new TorqueObject[] { xMainPage, xDifficultyPage, xTrialPage, Make<T2DAnimatedSprite>("Cursor", 0, 0, xMenu) };
        }

        private static IEnumerable<TorqueObject> PlayScene()
        {
            // The ball, life, enemy, death and particle objects are not returned, so they are
            // never registered. They do not move, and neither Find nor show sees them; they exist
            // only as values handed to components. Clone gives a copy the same Name and shares the
            // same LinkPoints list.
            T2DSceneObject xBall = Make<T2DSceneObject>("Ball", 0, 0, new BallComponent());
            xBall.Physics.Velocity = new Vector2(20, 0);
            xBall.LinkPoints.AddLinkPoint("LinkPoint1", Vector2.Zero);
            T2DSceneObject xLife = Make<T2DStaticSprite>("Life", 0, 0);
            xLife.LinkPoints.AddLinkPoint("LinkPoint1", new Vector2(3, 0));
            T2DStaticSprite xPressAToFire = Make<T2DStaticSprite>("PressAToFire", 0, 12);
            RacketBounceBall xRacketComponent = new RacketBounceBall
            {
                m_fBallSpeed = 20,
                m_xBallTemplate = xBall,
                m_xBallParticleEffect = Make<T2DParticleEffect>("BallFire", 0, 0),
                PressAToFire = xPressAToFire,
                BallLife = xLife,
                FireParticle = Make<T2DParticleEffect>("RacketFire", 0, 0),
                SmokeParticle = Make<T2DParticleEffect>("RacketSmoke", 0, 0),
            };
            // Link points are offsets from Position, so from (-40,0) LinkPoint1 is at (-38,0) and
            // LinkPoint2 is at (-40,-14).
            T2DStaticSprite xRacket = Make<T2DStaticSprite>("Racket", -40, 0, xRacketComponent);
            xRacket.LinkPoints.AddLinkPoint("LinkPoint1", new Vector2(2, 0));
            xRacket.LinkPoints.AddLinkPoint("LinkPoint2", new Vector2(0, -14));

            T2DSceneObject xEnemy0 = Make<T2DAnimatedSprite>("Enemy0", 0, 0, new EnemyComponent());
            xEnemy0.Physics.Velocity = new Vector2(-10, 0);
            T2DSceneObject xEnemy1 = Make<T2DAnimatedSprite>("Enemy1", 0, 0, new EnemyComponent(), new EnemyChangeSpeedComponent());
            xEnemy1.Physics.Velocity = new Vector2(-10, 0);
            SpawnerComponent xSpawner = new SpawnerComponent
            {
                Enemy0 = xEnemy0,
                Enemy1 = xEnemy1,
                Enemy0DieAnimation = Make<T2DAnimatedSprite>("Enemy0Die", 0, 0),
                Enemy1DieAnimation = Make<T2DAnimatedSprite>("Enemy1Die", 0, 0),
                Smoke = Make<T2DParticleEffect>("EnemySmoke", 0, 0),
            };
            return new TorqueObject[] { Make<T2DStaticSprite>("EndWall", -50, 0), xPressAToFire, xRacket, Make<T2DSceneObject>("Spawner", 50, 0, xSpawner) };
        }

        private static IEnumerable<TorqueObject> Highscore()
        {
            return new TorqueObject[] { Make<T2DSceneObject>("Highscores", 0, 0, new HighscoreStateComponent()) };
        }

        /// <summary>
        /// Runs the commands between frames, after Input has polled the pads: press BUTTON [PAD],
        /// stick X Y [PAD], wait N, hit NAME OTHER, show. At the end of input the game exits.
        /// </summary>
        private class Commands : GameComponent
        {
            private readonly VirtualGamePad[] m_axPads;
            private readonly TextReader m_xIn;
            private readonly TextWriter m_xOut;
            /// <summary>
            /// Releases of pressed buttons are queued here and run at the start of the next Update.
            /// A press is therefore held for the rest of the frame it was read in.
            /// </summary>
            private readonly List<Action> m_axReleases = new List<Action>();
            /// <summary>
            /// This counts the frames left before reading resumes; 0 means read now.
            /// </summary>
            private int m_iWait;

            public Commands(Microsoft.Xna.Framework.Game xGame, VirtualGamePad[] axPads, TextReader xIn, TextWriter xOut)
                : base(xGame)
            {
                m_axPads = axPads;
                m_xIn = xIn;
                m_xOut = xOut;
            }

            public override void Update(GameTime xGameTime)
            {
                m_axReleases.ForEach(x => x());
                m_axReleases.Clear();
                // After a wait of N, the frame that read it returns, N-1 frames are skipped, and
                // reading resumes on the Nth frame. For N = 3 the count goes 3→2 (skip), 2→1
                // (skip), 1→0 (read). "wait 0" and "wait 1" both resume on the next frame, like
                // press.
                if (m_iWait > 0 && --m_iWait > 0)
                {
                    return;
                }
                string sLine;
                // The stick, hit, show and unknown commands do not end the frame, so all of them
                // up to the next press or wait run between the same two frames.
                while ((sLine = m_xIn.ReadLine()) != null)
                {
                    // Repeated spaces give no empty words, and blank lines are skipped.
                    string[] asWords = sLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (asWords.Length == 0)
                    {
                        continue;
                    }
                    if (asWords[0] == "press")
                    {
                        // Button names match without regard to case. An unknown name or a missing
                        // word throws out of Update.
                        Buttons eButton = Enum.Parse<Buttons>(asWords[1], true);
                        VirtualGamePad xPad = Pad(asWords, 2);
                        xPad.SetButton(eButton, true);
                        // xPad and eButton are declared inside the loop, so the lambda releases
                        // exactly the button and pad this command pressed.
                        m_axReleases.Add(() => xPad.SetButton(eButton, false));
                        m_iWait = 1;
                        return;
                    }
                    if (asWords[0] == "stick")
                    {
                        // The stick is never released automatically; it holds its value until
                        // another stick command on that pad.
                        Pad(asWords, 3).SetLeftStick(Number(asWords[1]), Number(asWords[2]));
                    }
                    else if (asWords[0] == "wait")
                    {
                        m_iWait = int.Parse(asWords[1]);
                        return;
                    }
                    else if (asWords[0] == "hit")
                    {
                        Hit(asWords[1], asWords[2]);
                    }
                    else if (asWords[0] == "show")
                    {
                        Show();
                    }
                    else
                    {
                        m_xOut.WriteLine("unknown command: " + sLine);
                    }
                }
                // Exit stops the loop that Game.Main runs, so Run returns once input ends.
                Game.Exit();
            }

            private VirtualGamePad Pad(string[] asWords, int iAt)
            {
                // Pad numbers are 1-based and default to pad 1, so "press A 2" uses index 1. A
                // number outside 1 to 4 throws.
                return m_axPads[asWords.Length > iAt ? int.Parse(asWords[iAt]) - 1 : 0];
            }

            private static float Number(string s)
            {
                // The invariant culture makes "0.5" parse the same way whatever the machine's
                // locale is.
                return float.Parse(s, CultureInfo.InvariantCulture);
            }

            private static T2DSceneObject Find(string sName)
            {
                // Only registered objects are searched, in registration order. Clones keep their
                // template's name, so the first one registered is the one found.
                return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().FirstOrDefault(x => x.Name == sName);
            }

            /// <summary>
            /// The engine's collision: NAME's OnCollision with the first object named OTHER.
            /// </summary>
            private void Hit(string sName, string sOther)
            {
                T2DSceneObject xOurs = Find(sName);
                T2DSceneObject xTheirs = Find(sOther);
                if (xOurs == null || xTheirs == null)
                {
                    m_xOut.WriteLine("no object named " + (xOurs == null ? sName : sOther));
                    return;
                }
                T2DResolveCollisionDelegate xResolve = null;
                T2DCollisionMaterial xMaterial = null;
                // Only NAME's handler runs; OTHER's is not called. If NAME has no handler, nothing
                // happens and nothing is printed. The resolve delegate and material start as null,
                // and whatever the handler sets is discarded.
                xOurs.Collision.OnCollision?.Invoke(xOurs, xTheirs, new T2DCollisionInfo(), ref xResolve, ref xMaterial);
            }

            private void Show()
            {
                // Show writes the loaded scenes, then each registered scene object with its
                // position and visibility, then the text of every GUI control pushed on the
                // canvas.
                m_xOut.WriteLine("scenes: " + string.Join(", ", SceneLoader.LoadedScenes));
                foreach (T2DSceneObject x in TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>())
                {
                    m_xOut.WriteLine(string.Format(CultureInfo.InvariantCulture, "object {0} ({1:0.##}, {2:0.##}) {3}",
                        x.Name, x.Position.X, x.Position.Y, x.Visible ? "visible" : "hidden"));
                }
                GUICanvas.Instance.Dialogs.ForEach(ShowText);
                // RacketBounceBall.Instance and SpawnerComponent.Instance are read only while
                // PlayScene is among the loaded scenes.
                if (SceneLoader.LoadedScenes.Contains("data\\levels\\PlayScene.txscene"))
                {
                    m_xOut.WriteLine("lives: {0} balls: {1} score: {2}", RacketBounceBall.Instance.Life,
                        RacketBounceBall.Instance.ActiveBalls, SpawnerComponent.Instance.Score);
                }
                // Flushing here means each report reaches the stream when it is made, not only
                // when the game exits.
                m_xOut.Flush();
            }

            private void ShowText(GUIControl xControl)
            {
                if (xControl is GUIText)
                {
                    m_xOut.WriteLine("text: " + ((GUIText)xControl).Text);
                }
                // Children are walked depth-first, so a text control is printed before the texts
                // nested inside it.
                xControl.Children.ForEach(ShowText);
            }
        }
    }
}
