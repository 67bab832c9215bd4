/*
 * Runs the main menu as a small state machine driven by the gamepad. m_iState picks which sprite
 * set is shown (the choice list, the difficulty list or the trial notice), and m_iChoise picks one
 * of three rows. The owner sprite is the cursor, moved each tick to the link point of
 * ObjectWithPositions that matches the row. A acts on the current row by starting a level, opening
 * high scores or exiting, and B steps back one state. Difficulties 1 and 2 are refused in trial
 * mode, which shows the trial notice and lets A open the marketplace.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;


namespace StarterGame2D
{
    [TorqueXmlSchemaType]
    public class MainMenuComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// returns owner as T2DAnimatedSprite
        /// </summary>
        public T2DAnimatedSprite SceneObject
        {
            get { return Owner as T2DAnimatedSprite; }
        }

        #region ITickObject Members
        public virtual void ProcessTick(Move move, float dt)
        {
            // Visibility is applied before input is read, so a state change made below becomes
            // visible on the next tick.
            if (m_iState == 0)
            {
                ObjectWithPositions.Visible = true;
                NormalHard.Visible = false;
                Trial.Visible = false;
                SceneObject.Visible = true;
            }
            else if (m_iState == 1)
            {
                ObjectWithPositions.Visible = false;
                NormalHard.Visible = true;
                Trial.Visible = false;
                // In the difficulty state the cursor stays visible but the choice-list sprite is
                // hidden; the cursor still follows that sprite's link points.
                SceneObject.Visible = true;
            }
            else if (m_iState == 2)
            {
                ObjectWithPositions.Visible = false;
                NormalHard.Visible = false;
                Trial.Visible = true;
                // The trial notice hides the cursor too.
                SceneObject.Visible = false;
            }


            if (Input.GetButtonDown(Buttons.LeftThumbstickDown, Game.PlayerController))
            {
                MoveDown();
            }
            if (Input.GetButtonDown(Buttons.LeftThumbstickUp, Game.PlayerController))
            {
                MoveUp();
            }

            // Called after the stick is handled, so the cursor reaches the new row in the same
            // tick.
            SetPosition();

            if (Input.GetButtonDown(Buttons.A, Game.PlayerController))
            {
                PressA();
            }
            if (Input.GetButtonDown(Buttons.B, Game.PlayerController))
            {
                // Stops at 0; from the trial state, B returns to the difficulty list.
                if (m_iState > 0)
                {
                    m_iState--;
                }
            }
        }

        private void PressA()
        {
            Game.Instance.m_xSoundBank.PlayCue("Select");

            // m_iChoise is not reset when the state changes, so the row highlighted in one list
            // stays highlighted in the next.
            if (m_iState == 0)
            {
                if (m_iChoise == 0)
                {
                    m_iState = 1;
                }
                else if (m_iChoise == 1)
                {
                    Game.Instance.Unload("data\\levels\\MainMenu.txscene");
                    Game.Instance.Load("data\\levels\\Highscore.txscene");
                }
                else if (m_iChoise == 2)
                {
                    Game.Instance.Exit();
                }
            }
            else if (m_iState == 1)
            {
                if (m_iChoise == 0)
                {
                    // Difficulty 0 is open in trial mode too; only choices 1 and 2 check it.
                    Game.Instance.m_iDifficulty = 0;
                    Game.Instance.Unload("data\\levels\\MainMenu.txscene");
                    Game.Instance.Load("data\\levels\\PlayScene.txscene");
                }
                else if (m_iChoise == 1)
                {
                    if (Guide.IsTrialMode)
                    {
                        m_iState = 2;
                    }
                    else
                    {
                        Game.Instance.m_iDifficulty = 1;
                        Game.Instance.Unload("data\\levels\\MainMenu.txscene");
                        Game.Instance.Load("data\\levels\\PlayScene.txscene");
                    }
                }
                else if (m_iChoise == 2)
                {
                    if (Guide.IsTrialMode)
                    {
                        m_iState = 2;
                    }
                    else
                    {
                        Game.Instance.m_iDifficulty = 2;
                        Game.Instance.Unload("data\\levels\\MainMenu.txscene");
                        Game.Instance.Load("data\\levels\\PlayScene.txscene");
                    }
                }
            }
            else
            {
                // Any exception from opening the marketplace is swallowed, and the menu returns to
                // the difficulty list either way.
                try
                {
                    Guide.ShowMarketplace(HF.FromID(Game.PlayerController));
                }
                catch (Exception)
                {
                }

                m_iState = 1;
            }
            
        }

        private void SetPosition()
        {
            Vector2 vOffset;
            float fAngleOffset;

            // Rows map to link points by number: choice 0 reads "LinkPoint1" and choice 2 reads
            // "LinkPoint3".
            ObjectWithPositions.LinkPoints.GetLinkPoint("LinkPoint" + (m_iChoise + 1).ToString(), out vOffset, out fAngleOffset);
            SceneObject.Position = ObjectWithPositions.GetWorldLinkPosition(vOffset, fAngleOffset, Vector2.Zero);
        }

        public virtual void InterpolateTick(float k)
        {
            
        }
        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        public T2DStaticSprite ObjectWithPositions;
        public T2DStaticSprite NormalHard;
        public T2DStaticSprite Trial;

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

            // Register for interpolated tick
            ProcessList.Instance.AddTickCallback(Owner, this);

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

        /// <summary>
        /// Row index, kept in the range 0 to 2 by MoveUp and MoveDown.
        /// </summary>
        int m_iChoise = 0;
        int m_iState = 0; // 0 = level, 1 = normalhard, 2 = trial

        private void MoveUp()
        {
            Game.Instance.m_xSoundBank.PlayCue("MoveMenu");
            m_iChoise--;

            if (m_iChoise < 0)
            {
                // Wraps from the top row: 0 goes to -1 and then to 2.
                m_iChoise += 3;
            }
        }
        private void MoveDown()
        {
            Game.Instance.m_xSoundBank.PlayCue("MoveMenu");
            m_iChoise++;

            // Wraps from the bottom row: 2 goes to 3 and then to 0.
            m_iChoise %= 3;
        }
    }
}
