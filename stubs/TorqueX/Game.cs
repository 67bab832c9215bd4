// Stand-in for the Torque X engine (GarageGames.Torque.*), which no registry serves: written from this
// game's calls alone. Each frame: the XNA components, one tick of every callback, movement, the due
// game-time events, then the objects marked for delete leave.
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;

namespace GarageGames.Torque.GameUtil
{
    public class TorqueGame : Microsoft.Xna.Framework.Game
    {
        public GraphicsDeviceManager GraphicsDeviceManager { get; }
        public TorqueEngine Engine { get; } = new TorqueEngine();

        public TorqueGame()
        {
            GraphicsDeviceManager = new GraphicsDeviceManager(this);
            TorqueObjectDatabase.Instance = new TorqueObjectDatabase();
            ProcessList.Instance = new ProcessList();
            GUICanvas.Instance = new GUICanvas();
            GUICanvas.Instance.Size = new Vector2(GraphicsDeviceManager.PreferredBackBufferWidth, GraphicsDeviceManager.PreferredBackBufferHeight);
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float fDt = (float)TargetElapsedTime.TotalSeconds;
            ProcessList.Instance.Tick(fDt);
            TorqueObjectDatabase.Instance.Advance(fDt);
            Engine.GameTimeSchedule.Advance(TargetElapsedTime.TotalMilliseconds);
            TorqueObjectDatabase.Instance.UnregisterWhere(o => o.MarkForDelete);
        }
    }
}

namespace GarageGames.Torque.Util
{
    public class TorqueEngine
    {
        public TimeSchedule GameTimeSchedule { get; } = new TimeSchedule();
    }
}
