/*
 * Holds the game's shared static state and reopens the main window until bExit is set. The window
 * classes read and write these fields directly between runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using BInfo;

namespace Isola
{
  [Flags]
  public enum FieldType
  {
    Blockade = 0,
    Standard = 1,
    Player = 2,
    Computer = 3,
  }
  internal enum Opening
  {
    SpImmer = 1,
    ImWechsel = 2
  }
  internal enum Level
  {
    Novice = 1,
    Advanced = 2,
    Professional = 3
  }
  internal static class Program
  {
    #region Member

    internal static int iSpFeldX, iSpFeldY, iCoFeldX, iCoFeldY;
    internal static bool bExit = false;
    internal static bool bCoBeginnt = false;
    internal static bool bSpEntferneFeld = false;
    internal static bool bCoSetzeFeld = true;
    internal static bool bComputerIstAmZug = false;
    /// <summary>
    /// A fresh 10 by 8 grid starts with every cell at the zero value, Blockade.
    /// </summary>
    internal static FieldType[,] iFeld = new FieldType[10, 8];
    internal static Point pCoPoint = new Point();
    internal static Point? pWinPt;

    #endregion

    #region Methoden

    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      // Run returns when a window closes, so a new IsolaWindow opens unless bExit was set before.
      Application.SetCompatibleTextRenderingDefault(false);
      while (!bExit) Application.Run(new IsolaWindow());
    }

    #endregion
  }
}
