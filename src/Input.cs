/*
 * Keeps the current and previous gamepad state for four players, refreshed once per Update. Static
 * getters let components poll the pads without holding a reference. Press detection compares the
 * two snapshots.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;

namespace StarterGame2D
{
    public class Input : GameComponent
    {
        public Input(Game xGame)
            : base(xGame) { }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < 4; i++)
            {
                // Copying before polling makes the previous snapshot the state from the prior
                // Update.
                m_axPrevStates[i] = m_axCurStates[i];
            }

            m_axCurStates[0] = GamePad.GetState(PlayerIndex.One);
            m_axCurStates[1] = GamePad.GetState(PlayerIndex.Two);
            m_axCurStates[2] = GamePad.GetState(PlayerIndex.Three);
            m_axCurStates[3] = GamePad.GetState(PlayerIndex.Four);

            base.Update(gameTime);
        }

        /// <summary>
        /// iPlayerIdx must be 0 to 3, since the arrays hold exactly four entries.
        /// </summary>
        public static GamePadState GetState(int iPlayerIdx)
        {
            return m_axCurStates[iPlayerIdx];
        }

        public static bool GetButton(Buttons eButton, int iPlayerIdx)
        {
            return m_axCurStates[iPlayerIdx].IsButtonDown(eButton);
        }

        public static bool GetButtonDown(Buttons eButton, int iPlayerIdx)
        {
            // True on exactly one Update per press: the button is down now and was up in the prior
            // snapshot.
            return m_axCurStates[iPlayerIdx].IsButtonDown(eButton) && m_axPrevStates[iPlayerIdx].IsButtonUp(eButton);
        }

        private static GamePadState[] m_axPrevStates = new GamePadState[4];
        private static GamePadState[] m_axCurStates = new GamePadState[4];
    }
}
