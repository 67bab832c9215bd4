using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace PuzzlePhysicsV2
{
    /// <summary>
    /// Keeps the best scores, best first, in a file named after the game: one line an entry, the
    /// score, a tab, then the gamer's name.
    /// </summary>
    public class HighscoreComponent : GameComponent
    {
        /// <summary>
        /// The most entries kept, as many as the highscore screen shows.
        /// </summary>
        private const int MaxEntries = 50;

        private List<Highscore> m_axHighscores = new List<Highscore>();
        private string m_sFolder;
        private string m_sFile;

        /// <summary>
        /// sFolder null means the user's local application data; a table saved before is loaded.
        /// </summary>
        public HighscoreComponent(Game xGame, string sFolder, string sGameName)
            : base(xGame)
        {
            m_sFolder = sFolder ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            m_sFile = Path.Combine(m_sFolder, sGameName + ".highscores");

            if (File.Exists(m_sFile))
            {
                foreach (string sLine in File.ReadAllLines(m_sFile))
                {
                    string[] asParts = sLine.Split('\t');
                    Highscore xEntry = new Highscore();
                    xEntry.Score = int.Parse(asParts[0]);
                    xEntry.Gamer = asParts[1];
                    m_axHighscores.Add(xEntry);
                }
            }
        }

        /// <summary>
        /// Records iScore under sGamer, or under the pad's name ("Player One") where sGamer is
        /// empty; a new score goes behind equal ones.
        /// </summary>
        public void SetNewScore(PlayerIndex ePlayer, int iScore, string sGamer)
        {
            Highscore xEntry = new Highscore();
            xEntry.Gamer = string.IsNullOrEmpty(sGamer) ? "Player " + ePlayer : sGamer;
            xEntry.Score = iScore;

            int iAt = m_axHighscores.FindIndex(x => x.Score < iScore);
            m_axHighscores.Insert(iAt < 0 ? m_axHighscores.Count : iAt, xEntry);
            if (m_axHighscores.Count > MaxEntries)
            {
                m_axHighscores.RemoveRange(MaxEntries, m_axHighscores.Count - MaxEntries);
            }

            Directory.CreateDirectory(m_sFolder);
            List<string> asLines = new List<string>();
            foreach (Highscore x in m_axHighscores)
            {
                asLines.Add(x.Score + "\t" + x.Gamer);
            }
            File.WriteAllLines(m_sFile, asLines);
        }

        /// <summary>
        /// Fills axHighscores with the best entries, at most its length, and returns how many.
        /// </summary>
        public int GetHighscores(Highscore[] axHighscores)
        {
            int iCount = Math.Min(axHighscores.Length, m_axHighscores.Count);
            m_axHighscores.CopyTo(0, axHighscores, 0, iCount);
            return iCount;
        }
    }
}
