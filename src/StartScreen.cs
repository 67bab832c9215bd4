/*
 * Drives the title screen as a ticking component on a scene object. On registration it hooks into
 * the tick list and plays an intro cue. Each tick it checks controllers for Start and fades in the
 * PressStart sprite. When Start is pressed, it asks Game to swap to the main menu scene and
 * records the controller.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace StarterGame2D
{
    [TorqueXmlSchemaType]
    public class StartScreen : TorqueComponent, ITickObject
    {
      public T2DSceneObject SceneObject
      {
        get { return Owner as T2DSceneObject; }
      }

      public T2DStaticSprite PressStart;
      public virtual void ProcessTick(Move move, float dt)
      {
        // Controllers are checked from 0 up, and the loop breaks on the first match, so the lowest
        // index that pressed Start is the one recorded.
        for (int i = 0; i < 4; i++)
        {
          if (Input.GetButtonDown(Buttons.Start, i))
          {
            LoadMainMenu(i);
            break;
          }
        }

        if (PressStart.VisibilityLevel < 1)
        {
          // The level rises by 0.25 per second, so a fade from 0 reaches 1 after about 4 seconds.
          PressStart.VisibilityLevel += 0.25f * dt;
        }
        else
        {
          PressStart.Visible = true;
          // Clamped so an overshoot such as 1.02 stays at 1.
          PressStart.VisibilityLevel = 1;
        }

      }

      public virtual void InterpolateTick(float k)
      {
      }

      public override void CopyTo(TorqueComponent obj)
      {
	      base.CopyTo(obj);
      }

      /// <summary>
      /// Both calls are only queued, so the scene swap happens over the next two Game updates.
      /// </summary>
      public void LoadMainMenu( int iPlayerIdx )
      {
        Game.Instance.Unload("data\\levels\\StartScene.txscene");
        Game.Instance.Load("data\\levels\\MainMenu.txscene");
        Game.PlayerController = iPlayerIdx;
      }

      protected override bool _OnRegister(TorqueObject owner)
      {
	      if (!base._OnRegister(owner))
		      return false;

	      // The component refuses to register on any owner that is not a T2DSceneObject.
	      if (!(owner is T2DSceneObject))
		      return false;

	      ProcessList.Instance.AddTickCallback(Owner, this);
        Game.Instance.m_xSoundBank.PlayCue("Ball Wing Intro");

	      return true;
      }

      protected override void _OnUnregister()
      {
	      base._OnUnregister();
      }

      protected override void _RegisterInterfaces(TorqueObject owner)
      {
	      base._RegisterInterfaces(owner);
      }
    }
}
