/*
 * Paints one board cell as a Panel: a blocked cell stays transparent, and any other cell gets a
 * bevelled green square, plus a shaded disc for player or computer cells. Assigning Field repaints
 * at once, so the cell follows state changes without a separate invalidate.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Isola
{
  public class BPaintBox : Panel
  {
    #region Member

    private FieldType _field = FieldType.Standard;
    public FieldType Field
    {
      get { return _field; }
      set 
      { 
        _field = value;
        // Refresh redraws synchronously rather than waiting for the next paint message.
        this.Refresh();
      }
    }

    #endregion

    #region Konstruktor

    public BPaintBox()
    {
      this.BackColor = Color.Transparent;
      this.DoubleBuffered = true;
      this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    #endregion

    #region Methoden

    protected override void OnPaint(PaintEventArgs pe)
    {
      if (_field != FieldType.Blockade)
      {
        Rectangle r = this.ClientRectangle;
        int x = r.Width - 4;
        int y = r.Height - 4;
        // All four rectangles are the same size, shifted from offset 3 to 0, with the darker ones
        // drawn first. For example, j=3 gives green 112 and j=0 gives 160, so the brightest lands
        // on top and only the lower-right edges show darker shades.
        for (int j = 3; j >= 0; j--)
        {
          using (SolidBrush br = new SolidBrush(Color.FromArgb(0, 160 - 16 * j, 0)))
            pe.Graphics.FillRectangle(br, j, j, x, y);
        }

        if (_field != FieldType.Standard)
        {
          int[] bClr = null;
          Brush b = null;
          // The disc is drawn 4 pixels smaller than the square, inside its bevel.
          x -= 4;
          y -= 4;
          for (int j = 2; j >= 0; j--)
          {
            switch (_field)
            {
              case FieldType.Player:
                // Index j picks the shade, so the last and topmost disc (j=0) uses the first
                // entry.
                bClr = new int[] { 255, 176, 192 };
                b = new SolidBrush(Color.FromArgb(bClr[j], bClr[j], 0));
                break;
              case FieldType.Computer:
                bClr = new int[] { 128, 48, 176 };
                b = new SolidBrush(Color.FromArgb(bClr[j], 0, 0));
                break;
            }
            pe.Graphics.FillEllipse(b, j + 1, j + 1, x, y);
            b.Dispose();
          }
        }
      }
      base.OnPaint(pe);
    }

    #endregion
  }
}
