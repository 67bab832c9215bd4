/*
 * Holds the highscore entry type and the event delegate signature used to report highscore table
 * changes.
 */
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework.Input;

namespace PuzzlePhysicsV2
{
    /// <summary>
    /// Handler signature receiving the reporting component and the highest entry.
    /// </summary>
    public delegate void HighscoresChanged(HighscoreComponent sender, Highscore highestScore);

    /// <summary>
    /// One entry of the highscore table.
    /// </summary>
    public struct Highscore
    {
        public string Gamer;
        public int Score;
    }
}
