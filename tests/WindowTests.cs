/*
 * Drives a shown IsolaWindow the way a user would and checks the board, the menus, the stored
 * settings and the end-of-game dialogs. Each test forces German, level 1 and opening 1, resets
 * Program's static state and opens a fresh window. Dispose puts the stored settings back. Helpers
 * reach private fields and the protected OnClick and OnTick by reflection, so a test clicks
 * squares and steps the computer's timer synchronously. Lay writes a position straight into
 * Program.iFeld and the paint boxes, and Answer closes the message boxes that end a game. Tests
 * run one at a time because they share Program's static fields and the stored Settings.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Isola.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Isola.Tests
{
  /// <summary>
  /// Drives a shown IsolaWindow as a user does; every test starts from the default settings and
  /// restores the stored ones at the end.
  /// </summary>
  public class WindowTests : IDisposable
  {
    /// <summary>
    /// These flags find non-public instance members: the window's private fields, the protected
    /// OnClick and OnTick, and the message box form's text field.
    /// </summary>
    const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Field initializers run before the constructor body, so these hold the stored values before
    /// the constructor overwrites them; Dispose writes them back.
    /// </summary>
    readonly String langID = Settings.Default.LangID;
    readonly Int32 level = Settings.Default.Level, opening = Settings.Default.Opening;
    /// <summary>
    /// Not readonly because the exit and language tests dispose the window and put a new one here.
    /// </summary>
    IsolaWindow window;

    public WindowTests()
    {
      Settings.Default.LangID = "de";
      Settings.Default.Level = 1;
      Settings.Default.Opening = 1;
      // Clears static values an earlier test may have left in Program, so the new window does not
      // inherit them.
      Program.pWinPt = null;
      Program.bCoBeginnt = Program.bComputerIstAmZug = false;
      window = Open();
    }

    public void Dispose()
    {
      // Save is needed because several tests pick menu entries that store settings, and the stored
      // values must end up as they were before the test.
      window.Dispose();
      Settings.Default.LangID = langID;
      Settings.Default.Level = level;
      Settings.Default.Opening = opening;
      Settings.Default.Save();
    }

    static IsolaWindow Open()
    {
      IsolaWindow w = new IsolaWindow();
      w.Show();
      // Processes pending messages so the window has finished showing before a test reads its
      // controls.
      Application.DoEvents();
      return w;
    }

    T Get<T>(String name)
    {
      // GetField returns null for an unknown name, so a misspelt field fails here with a
      // NullReferenceException rather than a wrong result.
      return (T)typeof(IsolaWindow).GetField(name, Hidden).GetValue(window);
    }

    BPaintBox Square(Int32 x, Int32 y)
    {
      // Every control in pnlMain must carry a Point Tag holding 1-based board coordinates, or the
      // cast throws; returns null when no square matches.
      foreach(Control c in Get<Panel>("pnlMain").Controls)
        if((Point)c.Tag == new Point(x, y))
          return (BPaintBox)c;
      return null;
    }

    void Click(Int32 x, Int32 y)
    {
      // Calls the protected OnClick so the square's click handlers run at once, with no real mouse
      // event.
      typeof(Control).GetMethod("OnClick", Hidden).Invoke(Square(x, y), new Object[] { EventArgs.Empty });
    }

    void Tick()
    {
      // Fires the game timer's Tick handlers once, whatever its Enabled or Interval, so a test
      // steps the computer's turn tick by tick.
      typeof(Timer).GetMethod("OnTick", Hidden).Invoke(Get<Timer>("timTimer"), new Object[] { EventArgs.Empty });
    }

    String Status { get { return Get<ToolStripStatusLabel>("stbInfo").Text; } }

    /// <summary>
    /// Lays a position on the shown board, one string a row: P the player, C the computer, # a
    /// removed square, any other a free one.
    /// </summary>
    void Lay(params String[] rows)
    {
      // Needs six rows of at least eight characters; rows[y - 1][x - 1] maps the 1-based square
      // (x, y) onto the strings. All 48 squares are overwritten, but the turn flags and the timer
      // are left as they were.
      for(Int32 y = 1; y <= 6; y++) {
        for(Int32 x = 1; x <= 8; x++) {
          Char c = rows[y - 1][x - 1];
          if(c == 'P') { Program.iSpFeldX = x; Program.iSpFeldY = y; }
          if(c == 'C') { Program.iCoFeldX = x; Program.iCoFeldY = y; }
          // For example, "......#C" sets (7, 1) to Blockade and (8, 1) to Computer, and also moves
          // iCoFeldX/Y to (8, 1).
          Program.iFeld[x, y] = c == 'P' ? FieldType.Player : c == 'C' ? FieldType.Computer : c == '#' ? FieldType.Blockade : FieldType.Standard;
          Square(x, y).Field = Program.iFeld[x, y];
          Square(x, y).Visible = c != '#';
        }
      }
    }

    /// <summary>
    /// Runs the action while a timer answers the message box it shows; returns the message.
    /// </summary>
    static String Answer(DialogResult result, Action action)
    {
      String text = null;
      // The action blocks inside the modal box's message loop, and that loop keeps this timer
      // ticking. Every 50 ms it looks for the open form that has a private msgbox_text field.
      using(Timer timer = new Timer { Interval = 50 }) {
        timer.Tick += delegate {
          foreach(Form f in Application.OpenForms) {
            FieldInfo message = f.GetType().GetField("msgbox_text", Hidden);
            if(message == null)
              continue;
            text = (String)message.GetValue(f);
            timer.Stop();
            // Setting DialogResult closes the modal form, and the call that showed it returns this
            // result. If no box ever appears, text stays null.
            f.DialogResult = result;
            return;
          }
        };
        timer.Start();
        action();
      }
      return text;
    }

    /// <summary>
    /// The player moves and removes the computer's last free neighbour.
    /// </summary>
    String PlayerBoxesTheComputerIn(DialogResult answer)
    {
      // The player at (5, 2) steps to (5, 1). Then blocking (7, 2) leaves the computer at (8, 1)
      // with (7, 1), (7, 2) and (8, 2) all gone.
      Lay("......#C",
          "....P..#",
          "........",
          "........",
          "........",
          "........");
      Click(5, 1);
      return Answer(answer, () => Click(7, 2));
    }

    /// <summary>
    /// The player moves next to the corner, and in its turn the computer removes the player's last
    /// free neighbour.
    /// </summary>
    String ComputerBoxesThePlayerIn(DialogResult answer)
    {
      // The player steps from (1, 2) to (1, 1) and blocks (1, 2). With (2, 1) already gone, (2, 2)
      // is the only free neighbour. The first tick moves the computer, and the second blocks (2,
      // 2) and ends the game.
      Lay(".#......",
          "P.......",
          "........",
          "........",
          "........",
          ".......C");
      Click(1, 1);
      Click(1, 2);
      Tick();
      return Answer(answer, Tick);
    }

    void AssertNewBoard()
    {
      for(Int32 y = 1; y <= 6; y++)
        for(Int32 x = 1; x <= 8; x++)
          Assert.True(Square(x, y).Visible);
      // The new game's start squares are (1, 3) for the player and (8, 4) for the computer, in
      // both the boxes and Program's coordinates.
      Assert.Equal(FieldType.Player, Square(1, 3).Field);
      Assert.Equal(FieldType.Computer, Square(8, 4).Field);
      Assert.Equal(new Point(1, 3), new Point(Program.iSpFeldX, Program.iSpFeldY));
      Assert.Equal(new Point(8, 4), new Point(Program.iCoFeldX, Program.iCoFeldY));
    }

    [Fact]
    public void StartShowsTheBoardInGerman()
    {
      // One box per square: 8 columns times 6 rows is 48.
      Assert.Equal(48, Get<Panel>("pnlMain").Controls.Count);
      AssertNewBoard();
      Assert.Equal("&Spiel", Get<ToolStripMenuItem>("menGame").Text);
      Assert.True(Get<ToolStripMenuItem>("menGerman").Checked);
    }

    [Fact]
    public void PlayerMovesOnlyToAFreeNeighbour()
    {
      // A square two away, the player's own square and the computer's square are all ignored.
      Click(3, 3);
      Click(1, 3);
      Click(8, 4);
      Assert.Equal(new Point(1, 3), new Point(Program.iSpFeldX, Program.iSpFeldY));
      Assert.Equal(FieldType.Standard, Square(3, 3).Field);
      Click(2, 3);
      Assert.Equal(new Point(2, 3), new Point(Program.iSpFeldX, Program.iSpFeldY));
      Assert.Equal(FieldType.Player, Square(2, 3).Field);
      Assert.Equal(FieldType.Standard, Square(1, 3).Field);
      Assert.Equal("Wählen Sie ein Feld zum Sperren.", Status);
    }

    [Fact]
    public void BlockRemovesTheSquareAndStartsTheComputersTurn()
    {
      Click(2, 3);
      Click(1, 1);
      Assert.False(Square(1, 1).Visible);
      Assert.Equal(FieldType.Blockade, Program.iFeld[1, 1]);
      Assert.True(Get<Timer>("timTimer").Enabled);
      // After the player's block the computer's turn runs on the timer, and clicks on the board
      // are ignored until it ends.
      Assert.Equal(500, Get<Timer>("timTimer").Interval);
      Click(1, 2);
      Assert.True(Square(1, 2).Visible);
      Assert.Equal(new Point(2, 3), new Point(Program.iSpFeldX, Program.iSpFeldY));
    }

    [Fact]
    public void ComputerMovesToItsBestSquareThenBlocksNextToThePlayer()
    {
      Click(2, 3);
      Click(1, 1);
      // The first tick moves the computer from (8, 4) to (7, 5) and names in pCoPoint the square
      // it will block next to the player; the second tick removes it and stops the timer.
      Tick();
      Assert.Equal(FieldType.Computer, Square(7, 5).Field);
      Assert.Equal(FieldType.Standard, Square(8, 4).Field);
      Point block = Program.pCoPoint;
      Assert.True(Math.Abs(block.X - 2) <= 1 && Math.Abs(block.Y - 3) <= 1);
      Assert.Equal(String.Format("Der Computer sperrt Feld ({0}, {1}).", block.X, block.Y), Status);
      Tick();
      Assert.False(Square(block.X, block.Y).Visible);
      Assert.Equal(FieldType.Blockade, Program.iFeld[block.X, block.Y]);
      Assert.False(Get<Timer>("timTimer").Enabled);
      Assert.Equal("Ziehen Sie Ihre Figur.", Status);
    }

    [Fact]
    public void LevelIsCheckedStoredAndLooksFurtherAhead()
    {
      Get<ToolStripMenuItem>("menProfessional").PerformClick();
      Assert.False(Get<ToolStripMenuItem>("menNovice").Checked);
      Assert.False(Get<ToolStripMenuItem>("menAdvanced").Checked);
      Assert.True(Get<ToolStripMenuItem>("menProfessional").Checked);
      Assert.Equal(3, Settings.Default.Level);
      Click(2, 3);
      Click(1, 1);
      // At level 3, right after the player's block and before any tick, pCoPoint is (7, 3).
      Assert.Equal(new Point(7, 3), Program.pCoPoint);
    }

    [Fact]
    public void PlayerWinsAndYesLaysANewBoardThePlayerOpens()
    {
      Assert.Equal("Der Spieler hat gewonnen. Noch ein Spiel?", PlayerBoxesTheComputerIn(DialogResult.Yes));
      AssertNewBoard();
      Assert.False(Get<Timer>("timTimer").Enabled);
      Assert.Equal("Ziehen Sie Ihre Figur.", Status);
    }

    [Fact]
    public void ComputerWinsAndNoEndsTheProgram()
    {
      Assert.Equal("Der Computer hat gewonnen. Noch ein Spiel?", ComputerBoxesThePlayerIn(DialogResult.No));
      // Answering No disposes the window and sets bExit.
      Assert.True(window.IsDisposed);
      Assert.True(Program.bExit);
    }

    [Fact]
    public void AlternatelyTheComputerOpensTheNextGame()
    {
      Get<ToolStripMenuItem>("menInTurn").PerformClick();
      Assert.False(Get<ToolStripMenuItem>("menPlayerAlways").Checked);
      Assert.True(Get<ToolStripMenuItem>("menInTurn").Checked);
      Assert.Equal(2, Settings.Default.Opening);
      // With Opening at 2, the game after a player win is opened by the computer, so its flag is
      // set and the timer is already running.
      PlayerBoxesTheComputerIn(DialogResult.Yes);
      AssertNewBoard();
      Assert.True(Program.bComputerIstAmZug);
      Assert.True(Get<Timer>("timTimer").Enabled);
    }

    [Fact]
    public void ComputerMovingOntoThePlayersLastNeighbourWins()
    {
      // The computer at (3, 3) can only move to (2, 2). After the player goes to (1, 1) and blocks
      // (1, 2), that is the player's last free neighbour, so the win comes from a move rather than
      // a block.
      Lay(".#......",
          "P.##....",
          ".#C#....",
          ".###....",
          "........",
          "........");
      Click(1, 1);
      Click(1, 2);
      Tick();
      Assert.Equal("Der Computer hat gewonnen. Noch ein Spiel?", Answer(DialogResult.No, Tick));
    }

    [Fact]
    public void AlternatelyTheComputerOpensAfterWinningOnItsTurn()
    {
      Get<ToolStripMenuItem>("menInTurn").PerformClick();
      ComputerBoxesThePlayerIn(DialogResult.Yes);
      AssertNewBoard();
      Assert.True(Program.bComputerIstAmZug);
      Assert.True(Get<Timer>("timTimer").Enabled);
    }

    [Fact]
    public void NewGameFromMenuAndToolbar()
    {
      foreach(ToolStripItem item in new ToolStripItem[] { Get<ToolStripMenuItem>("menNew"), Get<ToolStripButton>("tsbNew") }) {
        // The player moves first so that the board differs from a new one.
        Click(2, 3);
        item.PerformClick();
        AssertNewBoard();
      }
    }

    [Fact]
    public void ExitFromMenuAndToolbar()
    {
      foreach(String name in new String[] { "menExit", "tsbExit" }) {
        // Each exit disposes the window, so every pass reopens it and clears bExit to keep the
        // last pass from deciding this one.
        window.Dispose();
        Program.bExit = false;
        window = Open();
        Get<ToolStripItem>(name).PerformClick();
        Assert.True(window.IsDisposed);
        Assert.True(Program.bExit);
      }
    }

    [Fact]
    public void LanguageRebuildsTheWindowInPlaceWithTheBoard()
    {
      Click(2, 3);
      Click(1, 1);
      Point location = window.Location;
      // Switching language disposes the window without setting bExit. The test reopens the window
      // itself, and the board and the pending computer turn carry over through Program's static
      // state.
      Get<ToolStripMenuItem>("menEnglish").PerformClick();
      Assert.True(window.IsDisposed);
      Assert.False(Program.bExit);
      Assert.Equal("en", Settings.Default.LangID);
      window = Open();
      Assert.Equal(location, window.Location);
      Assert.Equal("&Game", Get<ToolStripMenuItem>("menGame").Text);
      Assert.True(Get<ToolStripMenuItem>("menEnglish").Checked);
      Assert.Equal(FieldType.Player, Square(2, 3).Field);
      Assert.False(Square(1, 1).Visible);
      Tick();
      Assert.StartsWith("The computer blocks square", Status);
    }

    [Fact]
    public void HelpFilesStandBesideIsolaExe()
    {
      // CodeBase is a URI, so LocalPath turns it into a file path; ChangeExtension yields names
      // such as Isola.de.chm beside the executable.
      String exe = new Uri(typeof(IsolaWindow).Assembly.CodeBase).LocalPath;
      Assert.True(System.IO.File.Exists(System.IO.Path.ChangeExtension(exe, ".de.chm")));
      Assert.True(System.IO.File.Exists(System.IO.Path.ChangeExtension(exe, ".en.chm")));
      // Mono hands the file to its help viewer and, lacking one, names the file in a message.
      Assert.Contains(".de.chm", Answer(DialogResult.OK, Get<ToolStripButton>("tsbHelp").PerformClick));
    }

    [Fact]
    public void InfoShowsNameAndVersion()
    {
      ToolStripItemCollection help = Get<ToolStripMenuItem>("menHelp").DropDownItems;
      // The Info item is the last entry in the help menu.
      String message = Answer(DialogResult.OK, () => help[help.Count - 1].PerformClick());
      Assert.Equal("Isola " + typeof(IsolaWindow).Assembly.GetName().Version, message);
    }

    [Fact]
    public void SettingsChosenInOneRunLastToTheNext()
    {
      // Reload rereads the stored values and drops unsaved ones, so each assertion shows that the
      // menu click saved its setting.
      Settings.Default.Reset();
      Get<ToolStripMenuItem>("menAdvanced").PerformClick();
      Settings.Default.Reload();
      Assert.Equal(2, Settings.Default.Level);
      Get<ToolStripMenuItem>("menInTurn").PerformClick();
      Settings.Default.Reload();
      Assert.Equal(2, Settings.Default.Opening);
      Get<ToolStripMenuItem>("menEnglish").PerformClick();
      Settings.Default.Reload();
      Assert.Equal("en", Settings.Default.LangID);
    }
  }
}
