// Stand-in for the Torque X engine (GarageGames.Torque.*), which no registry serves: written from this
// game's calls alone. The GUI draws nothing; the canvas keeps the pushed controls so a host can show them.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.MathUtil;

namespace GarageGames.Torque.GUI
{
    public enum CustomColor
    {
        ColorBase
    }

    public enum TextAlignment
    {
        JustifyCenter
    }

    public class GUIStyle
    {
        public bool IsOpaque;
    }

    public class GUIBitmapStyle : GUIStyle
    {
        public bool SizeToBitmap;
    }

    public class GUITextStyle : GUIStyle
    {
        public string FontType;
        public Dictionary<CustomColor, Color> TextColor = new Dictionary<CustomColor, Color>();
        public bool SizeToText;
        public TextAlignment Alignment;
    }

    public class GUIControl
    {
        public GUIStyle Style;
        public Vector2 Size;
        public Vector2 Position;
        public List<GUIControl> Children { get; } = new List<GUIControl>();

        private GUIControl m_xFolder;

        /// <summary>
        /// The parent control; setting it moves this control into the parent's children.
        /// </summary>
        public GUIControl Folder
        {
            get { return m_xFolder; }
            set
            {
                m_xFolder?.Children.Remove(this);
                m_xFolder = value;
                m_xFolder?.Children.Add(this);
            }
        }
    }

    public class GUIBitmap : GUIControl
    {
        public string Bitmap;
    }

    public class GUIText : GUIControl
    {
        public string Text;
    }

    public class GUIScroll : GUIControl
    {
        public RectangleF Bounds;

        /// <summary>
        /// Moves the content by fAmount along Y.
        /// </summary>
        public void ScrollY(float fAmount)
        {
            foreach (GUIControl xChild in Children)
            {
                xChild.Position.Y += fAmount;
            }
        }
    }

    public class GUICanvas
    {
        public static GUICanvas Instance { get; internal set; } = new GUICanvas();

        /// <summary>
        /// The back buffer's size.
        /// </summary>
        public Vector2 Size;
        public List<GUIControl> Dialogs { get; } = new List<GUIControl>();

        public void PushDialogControl(GUIControl xControl, int iLayer)
        {
            Dialogs.Add(xControl);
        }

        public void PopDialogControl(GUIControl xControl)
        {
            Dialogs.Remove(xControl);
        }
    }
}

namespace GarageGames.Torque.MathUtil
{
    public struct RectangleF
    {
        public float X, Y, Width, Height;

        public RectangleF(float fX, float fY, float fWidth, float fHeight)
        {
            X = fX;
            Y = fY;
            Width = fWidth;
            Height = fHeight;
        }
    }
}
