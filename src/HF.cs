/*
 * Converts a player number into the XNA PlayerIndex enum.
 */
using System;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Util;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

namespace StarterGame2D
{
    public static class HF
    {
      /// <summary>
      /// Maps 0, 1, 2 and 3 to PlayerIndex One to Four; any other value throws an exception.
      /// </summary>
      public static PlayerIndex FromID(int iPlayerID)
      {
        if (iPlayerID == 0) return PlayerIndex.One;
        if (iPlayerID == 1) return PlayerIndex.Two;
        if (iPlayerID == 2) return PlayerIndex.Three;
        if (iPlayerID == 3) return PlayerIndex.Four;

        throw new System.Exception("INVALID INDEX PLAYER");
      }
    }
}
