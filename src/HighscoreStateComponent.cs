/*
 * Shows the saved high scores while the highscore scene is loaded. On registration it asks the
 * highscore component for up to 50 entries and builds a GUI tree: an invisible root, a centred
 * background bitmap, a scroll region inset inside it, and one centred text line per entry, or a
 * single notice when there are none. It then pushes the root as a dialog. Each tick, the left
 * stick scrolls that region and B swaps back to the main-menu scene; unregistering pops the dialog
 * again.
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

namespace StarterGame2D
{
    [TorqueXmlSchemaType]
    public class HighscoreStateComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// returns owner as T2DSceneObject
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #region ITickObject Members
        public virtual void ProcessTick(Move move, float dt)
        {
            // GetButtonDown fires only on the tick the button goes down, so one press triggers one
            // scene swap.
            if (Input.GetButtonDown(Buttons.B, Game.PlayerController))
            {
                Game.Instance.m_xSoundBank.PlayCue("GoBack");

                Game.Instance.Unload("data\\levels\\Highscore.txscene");
                Game.Instance.Load("data\\levels\\MainMenu.txscene");
            }
            // This runs even on the tick the scenes are swapped, so m_xScroller must already
            // exist; it is built during registration.
            m_xScroller.ScrollY(Input.GetState(Game.PlayerController).ThumbSticks.Left.Y);
        }

        public virtual void InterpolateTick(float k)
        {
        }
        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        private GUIControl m_xRoot;
        private GUIScroll m_xScroller;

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

            // Fixed buffer: GetHighscores fills it and returns how many slots hold entries, so
            // only the first iNumHighscores are read below.
            PuzzlePhysicsV2.Highscore[] axHighscores = new PuzzlePhysicsV2.Highscore[50];

            int iNumHighscores = Game.Instance.m_xHighscoreComponent.GetHighscores(axHighscores);


            GUIStyle xRootStyle = new GUIStyle();
            xRootStyle.IsOpaque = false;

            m_xRoot = new GUIControl();
            m_xRoot.Style = xRootStyle;
            m_xRoot.Size = new Vector2(600, 600);

            Viewport xViewport = Game.Instance.GraphicsDeviceManager.GraphicsDevice.Viewport;
            // The panel is scaled to the title-safe height; at a 720-pixel height fSize is 432.
            float fSize = xViewport.TitleSafeArea.Height;
            fSize *= 0.6f;


            GUIBitmapStyle xBitmapStyle = new GUIBitmapStyle();
            xBitmapStyle.SizeToBitmap = true;

            GUIBitmap xBackground = new GUIBitmap();
            xBackground.Style = xBitmapStyle;
            xBackground.Bitmap = "data\\images\\HighscoreBackground.png";
            xBackground.Folder = m_xRoot;
            xBackground.Size = new Vector2(fSize, fSize);
            // Centres the background on the canvas by taking half the canvas size minus half the
            // panel size.
            xBackground.Position = GUICanvas.Instance.Size * 0.5f - xBackground.Size * 0.5f;


            GUIStyle xScrollStyle = new GUIStyle();

            m_xScroller = new GUIScroll();
            m_xScroller.Style = xScrollStyle;
            // The scroll area is the panel minus a 50-pixel margin on each side, 332 by 332 for a
            // 432 panel, placed at (50, 50) inside the background.
            m_xScroller.Bounds = new RectangleF(0, 0, fSize - 100, fSize - 100);
            m_xScroller.Folder = xBackground;
            m_xScroller.Position = new Vector2(50, 50);

            GUITextStyle xTextStyle = new GUITextStyle();
            xTextStyle.FontType = "data/fonts/Font1";
            xTextStyle.TextColor[CustomColor.ColorBase] = Color.White;
            xTextStyle.SizeToText = true;
            xTextStyle.Alignment = TextAlignment.JustifyCenter;

            float fOffset = 20;

            for (int i = 0; i < iNumHighscores; i++)
            {
                string sToDisplay = axHighscores[i].Gamer + " " + axHighscores[i].Score.ToString(); 

                GUIText xText = new GUIText();
                xText.Style = xTextStyle;
                xText.Text = sToDisplay;
                xText.Position = new Vector2(((fSize - 100) * 0.5f) - (xText.Size.X * 0.5f),i*fOffset);
                xText.Folder = m_xScroller;
            }

            // With no entries the loop adds nothing, so a single notice takes the first row.
            if (iNumHighscores == 0)
            {
                GUIText xText = new GUIText();
                xText.Style = xTextStyle;
                xText.Text = "There are no Highscores";
                xText.Position = new Vector2(((fSize - 100) * 0.5f) - (xText.Size.X * 0.5f), 0 * fOffset);
                xText.Folder = m_xScroller;
            }
            // The same m_xRoot is popped again in _OnUnregister.
            GUICanvas.Instance.PushDialogControl(m_xRoot, 0);

            return true;
        }

        /// <summary>
        /// _OnUnregister
        /// </summary>
        protected override void _OnUnregister()
        {
            GUICanvas.Instance.PopDialogControl(m_xRoot);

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
    }
}
