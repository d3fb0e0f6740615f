using System;
using System.Drawing;

namespace Evvador.WindowsMobile.Controls
{
   /// <summary>
   /// Carries everything an owner-drawn list needs to paint one item: the target Graphics, font,
   /// bounds, index, state and colours.
   /// </summary>
   public class DrawItemEventArgs : EventArgs
    {
       private Color backColor;
       private Color foreColor;
       private Font font;
       private Rectangle rect;

       private DrawItemState state;
       private int index;
       private Graphics graphics;

       public DrawItemEventArgs(Graphics graphics, Font font, Rectangle rect, int index, DrawItemState state, Color foreColor, Color backColor)
       {
           this.graphics = graphics;
           this.font = font;
           this.rect = rect;
           this.index = index;
           this.state = state;
           this.foreColor = foreColor;
           this.backColor = backColor;
       }

       /// <summary>
       /// Without explicit colours, text defaults to SystemColors.ControlText on
       /// SystemColors.Window.
       /// </summary>
       public DrawItemEventArgs(Graphics graphics, Font font, Rectangle rect, int index, DrawItemState state)
       {
           this.graphics = graphics;
           this.font = font;
           this.rect = rect;
           this.index = index;
           this.state = state;

           this.foreColor = SystemColors.ControlText;
           this.backColor = SystemColors.Window;
       }


       #region Properties

       /// <summary>
       /// Gets the rectangle in which to paint.
       /// </summary>
       public Rectangle Bounds
       {
           get { return rect; }
       }
       #endregion

       public virtual void DrawBackground()
       {
           Brush b;
           // A state that includes Selected, with Focus or not, gets the highlight colour; every
           // other state fills with BackColor.
           if ((this.state & DrawItemState.Selected) == DrawItemState.Selected)
           {
               b = new SolidBrush(SystemColors.Highlight);
           }
           else
           {
               b = new SolidBrush(this.backColor);
           }

           // For bounds (0,0,100,20) this fills (1,1,100,19), leaving the item's top row unpainted
           // so a line drawn at the previous item's Bottom stays visible.
           Rectangle rectBrush = new Rectangle(rect.X + 1, rect.Y, rect.Width, rect.Height - 1);

           rectBrush.Y += 1;

           this.graphics.FillRectangle(b, rectBrush);
           b.Dispose();
       }

       /// <summary>
       /// Same geometry as DrawBackground(), but uses the given colour whatever the State is.
       /// </summary>
       public virtual void DrawBackground(Color color)
       {
           Brush b = new SolidBrush(color);
           Rectangle rectBrush = new Rectangle(rect.X + 1, rect.Y, rect.Width, rect.Height - 1);
           rectBrush.Y += 1;

           this.graphics.FillRectangle(b, rectBrush);
           b.Dispose();
       }

       public virtual void DrawFocusRectangle()
       {
           // For bounds (0,0,100,20) the outline becomes (1,0,97,20), keeping it inside the item's
           // right edge.
           Rectangle rectangle = this.rect;
           rectangle.Width -= 1;
           rectangle.Inflate(-1, 0);

           using (Pen pen = new Pen(SystemColors.Highlight))
               this.graphics.DrawRectangle(pen, rectangle);
       }

       #region Properties

       /// <summary>
       /// Gets the state of the item being drawn.
       /// </summary>
       public DrawItemState State
       {
           get { return state; }
       }

       /// <summary>
       /// Gets the <see cref="Graphics"/> used to draw the item.
       /// </summary>
       public Graphics Graphics
       {
           get { return this.graphics; }
       }

       /// <summary>
       /// Gets the index of the item to draw.
       /// </summary>
       public int Index
       {
           get { return index; }
       }

       /// <summary>
       /// Gets the <see cref="Font"/> assigned to the item being drawn.
       /// If the OwnerDrawnList does not have an item's specific font
       /// assigned, then this is the OwnerDrawnList's font.
       /// </summary>
       public Font Font
       {
           get { return font; }
       }

       public Color BackColor
       {
           get { return backColor; }
       }

       public Color ForeColor
       {
           get { return foreColor; }
       }

       #endregion
    }
}
