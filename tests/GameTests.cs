/*
 * Drives the example game with a small text script and checks what it prints: lines for scenes,
 * objects with position and visibility, lives, balls and score, and texts. Script commands seen
 * here are wait for a number of frames, press a button on an optional pad number, set the left
 * stick, report a hit between two named objects, and show. Play runs the game as a child process
 * with the whole script piped in. PlayHere runs it inside the test process and feeds one command
 * at a time, so a test can read game objects while it plays. Parallel runs are turned off because
 * PlayHere sets a process-wide environment variable and PaidGamePlaysHard changes
 * Guide.SimulateTrialMode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using PuzzlePhysicsV2;
using StarterGame2D;
using Game = StarterGame2D.Game;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test runs Game.Main through the example, with its scenes, virtual pads and commands, and
    /// with the highscore table in a folder of its own. A process runs one game: MonoGame can start
    /// only a few games in one process.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Three frames, Start on the first pad, then three more frames, which brings the game to
        /// the main menu.
        /// </summary>
        private const string ToMenu = "wait 3\npress Start\nwait 3\n";
        /// <summary>
        /// From the main menu, two presses of A with the default choices lead into the play scene.
        /// </summary>
        private const string ToPlay = ToMenu + "press A\nwait 2\npress A\nwait 3\n";
        /// <summary>
        /// 1800 frames (30 seconds at the 60 frames a second the spawner test samples) let enemies
        /// Enemy0 and Enemy1 appear before a script names them in a hit.
        /// </summary>
        private const string Enemies = "wait 1800\n";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own unused folder name.
        /// </summary>
        private readonly string m_sFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        /// <summary>
        /// Runs the example in a process of its own and returns what it printed.
        /// </summary>
        private string Play(string sCommands)
        {
            // Example.dll is run from the test output folder, which is also where the sound bank
            // in the first test is looked for.
            ProcessStartInfo xStart = new ProcessStartInfo("dotnet", "Example.dll");
            xStart.WorkingDirectory = AppContext.BaseDirectory;
            xStart.RedirectStandardInput = true;
            xStart.RedirectStandardOutput = true;
            // The variable is set only for the child, so the highscore file lands in this test's
            // folder.
            xStart.Environment["XDG_DATA_HOME"] = m_sFolder;
            using (Process xProcess = Process.Start(xStart))
            {
                xProcess.StandardInput.Write(sCommands);
                // Closing input gives the child end of input after the last command.
                xProcess.StandardInput.Close();
                // Output is read to the end before waiting; waiting first could hang both
                // processes once the child filled the pipe.
                string sOut = xProcess.StandardOutput.ReadToEnd();
                xProcess.WaitForExit();
                // A nonzero exit makes this assertion throw XunitException, which the sound-bank
                // case checks for.
                Assert.Equal(0, xProcess.ExitCode);
                return sOut;
            }
        }

        /// <summary>
        /// Runs the example in this process, for a test that sets the game up or watches it frame by
        /// frame; each command is asked for between frames.
        /// </summary>
        private string PlayHere(IEnumerable<string> axCommands)
        {
            // This sets the variable for the whole test process, not just for one game.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_sFolder);
            Script xScript = new Script(axCommands);
            StringWriter xOut = new StringWriter();
            Example.Program.Run(xScript, xOut);
            // A game that stopped early left commands unread.
            Assert.Null(xScript.ReadLine());
            return xOut.ToString();
        }

        /// <summary>
        /// TextReader that pulls each line from the enumerable only when ReadLine is called, so an
        /// iterator's body runs step by step as the game asks for commands.
        /// </summary>
        private class Script : TextReader
        {
            private readonly IEnumerator<string> m_xLines;

            public Script(IEnumerable<string> axLines)
            {
                m_xLines = axLines.GetEnumerator();
            }

            public override string ReadLine()
            {
                // Null after the last line is the usual end-of-input signal, and the check in
                // PlayHere depends on it.
                return m_xLines.MoveNext() ? m_xLines.Current : null;
            }
        }

        /// <summary>
        /// Keeps, in output order, the trimmed lines that begin with sStart; trimming also removes
        /// a trailing \r.
        /// </summary>
        private static string[] Lines(string sOut, string sStart)
        {
            return sOut.Split('\n').Select(s => s.Trim()).Where(s => s.StartsWith(sStart)).ToArray();
        }

        private static string Scenes(string sOut)
        {
            // Removes the level folder and extension from each scenes line, so
            // "data\levels\Empty.txscene" becomes "Empty", and joins the lines with " | ".
            return string.Join(" | ", Lines(sOut, "scenes:").Select(s => s.Replace("data\\levels\\", "").Replace(".txscene", "")));
        }

        [Fact]
        public void StartOnSecondPadOpensMenuForThatPadOneSceneOperationAFrame()
        {
            string sOut = Play("wait 3\npress Start 2\nshow\nwait 1\nshow\nwait 1\nshow\npress A 1\nwait 2\nshow\npress A 2\nwait 2\nshow\n");

            // The first show still lists StartScene and the next lists only Empty, so unloading
            // and loading happen on separate frames.
            Assert.Equal("scenes: Empty, StartScene | scenes: Empty | scenes: Empty, MainMenu | scenes: Empty, MainMenu | scenes: Empty, MainMenu", Scenes(sOut));
            // Skip(1) drops the first menu show; A on pad 1 leaves the page hidden, and A on pad
            // 2, the pad that pressed Start, shows it.
            Assert.Equal(new[] { "object DifficultyPage (0, 0) hidden", "object DifficultyPage (0, 0) visible" }, Lines(sOut, "object DifficultyPage").Skip(1));

            // A game that can't start, here for want of its sound bank, fails and doesn't end as if played.
            string sBank = Path.Combine(AppContext.BaseDirectory, "data", "sound", "Xbox", "Sound Bank.xsb");
            // The finally block moves the bank back even when the assertion fails, so later tests
            // still find it.
            File.Move(sBank, sBank + ".off");
            try
            {
                Assert.ThrowsAny<Xunit.Sdk.XunitException>(() => Play("wait 3\n"));
            }
            finally
            {
                File.Move(sBank + ".off", sBank);
            }
        }

        [Fact]
        public void MenuCursorWrapsOnceAHoldHighscoresAndBackExitEndsTheGame()
        {
            // Up is held for ten frames but moves the cursor one step, then two separate down
            // flicks, each released, move it two steps; the last A ends the game, so the final
            // show prints no scenes line.
            string sOut = Play(ToMenu + "stick 0 1\nwait 10\nstick 0 0\nwait 2\nshow\nstick 0 -1\nwait 2\nstick 0 0\nwait 2\nstick 0 -1\nwait 2\nstick 0 0\nwait 2\nshow\n"
                + "press A\nwait 3\nshow\npress B\nwait 3\nstick 0 1\nwait 2\nstick 0 0\nwait 2\npress A\nwait 5\nshow\n");

            Assert.Equal(new[] { "object Cursor (-10, 5) visible", "object Cursor (-10, 0) visible" }, Lines(sOut, "object Cursor"));
            Assert.Equal("scenes: Empty, MainMenu | scenes: Empty, MainMenu | scenes: Empty, Highscore", Scenes(sOut));
        }

        [Fact]
        public void TrialModeSendsNormalAndHardToTheTrialPageAndEasyPlays()
        {
            // PlayHere is used so Guide.IsTrialMode and Game.Instance can be read after the game
            // ends.
            string sOut = PlayHere((ToMenu + "press A\nwait 2\nstick 0 -1\nwait 2\nstick 0 0\nwait 2\npress A\nwait 2\nshow\npress A\nwait 2\nshow\n"
                + "stick 0 1\nwait 2\nstick 0 0\nwait 2\npress A\nwait 3\nshow").Split('\n'));

            Assert.Equal(new[] { "object TrialPage (0, 0) visible", "object TrialPage (0, 0) hidden" }, Lines(sOut, "object TrialPage"));
            // Index 1 is the second show, after the trial page has been dismissed.
            Assert.Equal("object DifficultyPage (0, 0) visible", Lines(sOut, "object DifficultyPage")[1]);
            Assert.True(Guide.IsTrialMode);
            Assert.EndsWith("PlayScene", Scenes(sOut));
            Assert.Equal(0, Game.Instance.m_iDifficulty);
        }

        [Fact]
        public void PaidGamePlaysHard()
        {
            // This is static state shared by every later test in this process, so finally sets it
            // back.
            Guide.SimulateTrialMode = false;
            try
            {
                string sOut = PlayHere((ToMenu + "press A\nwait 2\nstick 0 1\nwait 2\nstick 0 0\nwait 2\npress A\nwait 3\nshow").Split('\n'));

                Assert.EndsWith("PlayScene", Scenes(sOut));
                Assert.Equal(2, Game.Instance.m_iDifficulty);
                Game.deleteAll();
                // After deleteAll, every scene object in the database is marked for deletion.
                Assert.All(TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>(), x => Assert.True(x.MarkForDelete));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void PlayMovesFiresScoresTakesDamageAndLosesBalls()
        {
            string sOut = Play(ToPlay + "stick 1 0\nwait 30\nstick 0 0\nwait 2\npress A\nwait 2\nshow\n" + Enemies
                + "hit Ball Racket\nhit Ball Racket\nshow\nhit Enemy0 Ball\nhit Enemy1 Racket\nwait 1\nshow\nhit Ball EndWall\nwait 1\nshow\n");
            string[] asLives = Lines(sOut, "lives:");
            string[] asRacket = Lines(sOut, "object Racket");

            // Two racket bounces leave the counts alone, the two enemy kills cost one life and
            // score 9, and the ball reaching EndWall leaves no balls.
            Assert.Equal(new[] { "lives: 2 balls: 1 score: 0", "lives: 2 balls: 1 score: 0", "lives: 1 balls: 1 score: 9", "lives: 1 balls: 0 score: 9" }, asLives);
            Assert.Equal("object Racket (-20, 0) visible", asRacket[0]);
            Assert.Equal(new[] { "object Life (-20, -14) visible", "object Life (-17, -14) visible" }, Lines(sOut, "object Life").Take(2));
            Assert.Contains("text: Score: 9", sOut);
            // Each dead enemy leaves its die animation and smoke where it was.
            foreach (string sEnemy in new[] { "Enemy0", "Enemy1" })
            {
                // The trailing space in the prefix skips Enemy0Die; Split(' ', 3)[2] keeps "(x, y)
                // visible", which the die and smoke lines must match exactly.
                string sWhere = Lines(sOut, "object " + sEnemy + " ")[0].Split(' ', 3)[2];
                Assert.Contains("object " + sEnemy + "Die " + sWhere, sOut);
                Assert.Contains("object EnemySmoke " + sWhere, sOut);
            }
        }

        [Fact]
        public void EnemiesComeFromTheSpawnerAndTypeOneChangesSpeedEachSecondUntilKilled()
        {
            List<Vector2> axSpawned = new List<Vector2>();
            List<Vector2> axVelocities = new List<Vector2>();
            // This iterator runs between frames as the game pulls commands, so it can read live
            // objects each frame.
            IEnumerable<string> Commands()
            {
                foreach (string sLine in ToPlay.Split('\n'))
                {
                    yield return sLine;
                }
                HashSet<T2DSceneObject> axSeen = new HashSet<T2DSceneObject>();
                T2DSceneObject xFirst = null;
                // It stops after 600 velocity samples, or after 4000 frames if the first Enemy1
                // never appears.
                for (int iFrame = 0; iFrame < 4000 && axVelocities.Count < 600; iFrame++)
                {
                    // HashSet.Add succeeds only the first time, so each enemy's position is
                    // recorded once, where it was first seen.
                    foreach (T2DSceneObject x in TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().Where(x => (x.Name == "Enemy0" || x.Name == "Enemy1") && axSeen.Add(x)))
                    {
                        axSpawned.Add(x.Position);
                    }
                    // The first Enemy1 found is kept for the rest of the run.
                    xFirst = xFirst ?? axSeen.FirstOrDefault(x => x.Name == "Enemy1");
                    if (xFirst != null)
                    {
                        axVelocities.Add(xFirst.Physics.Velocity);
                    }
                    // At 4.5 s the first type-1 enemy is killed.
                    yield return axVelocities.Count == 270 ? "hit Enemy1 Racket" : "wait 1";
                }
            }

            PlayHere(Commands());

            Assert.True(axSpawned.Count > 5);
            Assert.All(axSpawned, x => Assert.InRange(x.X, 49.5f, 50f));
            // Runs of one velocity, each a second long, then none after the kill.
            Vector2[] axExpected = { new Vector2(-5, 0), new Vector2(-5, 20), new Vector2(-20, -20), new Vector2(-20, 5), new Vector2(-10, -5) };
            for (int i = 0; i < 5; i++)
            {
                // Sample i*60+30 falls in the middle of second i, away from the frames where the
                // velocity changes.
                Assert.Equal(axExpected[i], axVelocities[i * 60 + 30]);
            }
            Assert.All(axVelocities.Skip(270), x => Assert.Equal(axExpected[4], x));
            // A count of exactly 600 shows the loop ended on samples, not on the 4000-frame limit.
            Assert.Equal(600, axVelocities.Count);
        }

        [Fact]
        public void GameOverRecordsTheScoreAndShowsHighscoresASecondLater()
        {
            string sOut = Play(ToPlay + Enemies + "press A\nwait 2\nhit Enemy0 Ball\nhit Ball EndWall\nwait 2\npress A\nwait 2\nhit Ball EndWall\nwait 2\n"
                + "press A\nwait 2\nhit Ball EndWall\nwait 1\nshow\nwait 58\nshow\nwait 3\nshow\npress B\nwait 3\nshow\n");
            // Element k holds the text of the k-th show; element 0 is what came before the first
            // one.
            string[] asShows = sOut.Split("scenes:");

            Assert.Equal("scenes: Empty, PlayScene | scenes: Empty, PlayScene | scenes: Empty, Highscore | scenes: Empty, MainMenu", Scenes(sOut));
            Assert.Contains("lives: 0 balls: 0 score: 3", asShows[1]);
            // After the last ball the racket is gone, and fire and smoke are left at its place
            // (-40, 0).
            Assert.DoesNotContain("object Racket ", asShows[1]);
            Assert.Contains("object RacketFire (-40, 0) visible", asShows[1]);
            Assert.Contains("object RacketSmoke (-40, 0) visible", asShows[1]);
            // Skip(1) drops the rest of the scenes line, leaving the highscore object and one
            // entry.
            Assert.Equal(new[] { "object Highscores (0, 0) visible", "text: Player One 3" }, asShows[3].Trim().Split('\n').Skip(1).Select(s => s.Trim()));
        }

        [Fact]
        public void HighscoreScreenListsTheTableBestFirstAndBReturnsToTheMenu()
        {
            // One step down from the first menu item and then A opens the highscore screen.
            const string ToHighscores = ToMenu + "stick 0 -1\nwait 2\nstick 0 0\nwait 2\npress A\nwait 3\nshow\n";
            string sEmpty = Play(ToHighscores + "press B\nwait 3\nshow\n");
            // This writes to the same folder that the child reads through XDG_DATA_HOME.
            HighscoreComponent xTable = new HighscoreComponent(null, m_sFolder, "Ball Wing");
            xTable.SetNewScore(PlayerIndex.One, 5, "");
            xTable.SetNewScore(PlayerIndex.Two, 9, "");

            string sTwo = Play(ToHighscores);

            Assert.Equal(new[] { "text: There are no Highscores" }, Lines(sEmpty, "text:"));
            Assert.Equal("scenes: Empty, Highscore | scenes: Empty, MainMenu", Scenes(sEmpty));
            Assert.Equal(new[] { "text: Player Two 9", "text: Player One 5" }, Lines(sTwo, "text:"));
            Highscore[] axOne = new Highscore[1];
            // A one-slot array gets a count of 1 and holds 9, the best of the two scores.
            Assert.Equal(1, new HighscoreComponent(null, m_sFolder, "Ball Wing").GetHighscores(axOne));
            Assert.Equal(9, axOne[0].Score);
        }

        [Fact]
        public void FiftiethBounceGivesALifeAndHundredthFiveBalls()
        {
            string sHits = string.Concat(Enumerable.Repeat("hit Ball Racket\n", 48));
            string sOut = Play(ToPlay + "press A\nwait 2\n" + sHits + "show\nhit Ball Racket\nshow\nhit Ball Racket\nhit Ball Racket\n" + sHits + "show\n");

            // The shows come after 48, 49 and 99 bounces, and the counts change as listed.
            Assert.Equal(new[] { "lives: 2 balls: 1 score: 0", "lives: 3 balls: 1 score: 0", "lives: 4 balls: 6 score: 0" }, Lines(sOut, "lives:"));
            // The third show lists five balls at the origin.
            Assert.Equal(5, Lines(sOut.Split("scenes:")[3], "object Ball (0, 0)").Length);
        }

        [Fact]
        public void PlayerIdOutsideZeroToThreeThrows()
        {
            Assert.Equal(PlayerIndex.Four, HF.FromID(3));
            // Assert.Throws requires exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => HF.FromID(4));
            Assert.Throws<Exception>(() => HF.FromID(-1));
        }
    }
}
