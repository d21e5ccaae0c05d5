/*
 * Runs a game of Isola on an 8×6 board of clickable squares. All game state is kept in static
 * fields of Program and copied into each square's Field value. A human turn takes two clicks in
 * pnlFeld_Click: first a move to an adjacent square, then a square to block. The computer's turn
 * then runs on a 500 ms timer over two ticks: it moves to the square FeldBerechnen picks, then
 * blocks the square FeldBerechnen picks next to the player. Check runs after every block, ends the
 * game when a token has no free neighbour and offers a new one. A language change saves the
 * setting and closes the window, leaving the position and board in Program for frmIsola_Load to
 * restore.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using BInfo;
using Isola.Properties;


namespace Isola {

  public class IsolaWindow : Form {

    #region Designer

    /// <summary>
    /// Owns timTimer, so disposing it in Dispose also stops and releases the timer.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private MenuStrip menMenu;
    private ToolStrip tlsTools;
    private StatusStrip stsStatus;
    private Panel panBackground;
    private ToolStripMenuItem menGame;
    private ToolStripMenuItem menNew;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem menExit;
    private ToolStripMenuItem menOptions;
    private ToolStripMenuItem menHelp;
    private ToolStripMenuItem menNovice;
    private ToolStripMenuItem menAdvanced;
    private ToolStripMenuItem menProfessional;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem menPlayerAlways;
    private ToolStripMenuItem menInTurn;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripMenuItem menLanguage;
    private ToolStripMenuItem menGerman;
    private ToolStripMenuItem menEnglish;
    private ToolStripMenuItem menHelpindex;
    private Panel pnlMain;
    private ToolStripButton tsbNew;
    private ToolStripSeparator toolStripSeparator4;
    private ToolStripButton tsbExit;
    private ToolStripSeparator toolStripSeparator5;
    private ToolStripButton tsbHelp;
    private ToolStripStatusLabel stbInfo;
    /// <summary>
    /// Drives the computer's turn: ticks alternate between moving the computer token and blocking a
    /// square, switched by Program.bCoSetzeFeld.
    /// </summary>
    private System.Windows.Forms.Timer timTimer;

    protected override void Dispose(Boolean disposing)
    {
        if(disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsolaWindow));
      this.menMenu = new MenuStrip();
      this.menGame = new ToolStripMenuItem();
      this.menNew = new ToolStripMenuItem();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.menExit = new ToolStripMenuItem();
      this.menOptions = new ToolStripMenuItem();
      this.menNovice = new ToolStripMenuItem();
      this.menAdvanced = new ToolStripMenuItem();
      this.menProfessional = new ToolStripMenuItem();
      this.toolStripSeparator2 = new ToolStripSeparator();
      this.menPlayerAlways = new ToolStripMenuItem();
      this.menInTurn = new ToolStripMenuItem();
      this.toolStripSeparator3 = new ToolStripSeparator();
      this.menLanguage = new ToolStripMenuItem();
      this.menGerman = new ToolStripMenuItem();
      this.menEnglish = new ToolStripMenuItem();
      this.menHelp = new ToolStripMenuItem();
      this.menHelpindex = new ToolStripMenuItem();
      this.tlsTools = new ToolStrip();
      this.tsbNew = new ToolStripButton();
      this.toolStripSeparator4 = new ToolStripSeparator();
      this.tsbExit = new ToolStripButton();
      this.toolStripSeparator5 = new ToolStripSeparator();
      this.tsbHelp = new ToolStripButton();
      this.stsStatus = new StatusStrip();
      this.stbInfo = new ToolStripStatusLabel();
      this.panBackground = new Panel();
      this.pnlMain = new Panel();
      this.timTimer = new System.Windows.Forms.Timer(this.components);
      this.menMenu.SuspendLayout();
      this.tlsTools.SuspendLayout();
      this.stsStatus.SuspendLayout();
      this.panBackground.SuspendLayout();
      this.SuspendLayout();

      this.menMenu.AccessibleDescription = null;
      this.menMenu.AccessibleName = null;
      resources.ApplyResources(this.menMenu, "menMenu");
      this.menMenu.BackgroundImage = null;
      this.menMenu.Font = null;
      this.menMenu.Items.AddRange(new ToolStripItem[] {
            this.menGame,
            this.menOptions,
            this.menHelp});
      this.menMenu.Name = "menMenu";

      this.menGame.AccessibleDescription = null;
      this.menGame.AccessibleName = null;
      resources.ApplyResources(this.menGame, "menGame");
      this.menGame.BackgroundImage = null;
      this.menGame.DropDownItems.AddRange(new ToolStripItem[] {
            this.menNew,
            this.toolStripSeparator1,
            this.menExit});
      this.menGame.Name = "menGame";
      this.menGame.ShortcutKeyDisplayString = null;

      this.menNew.AccessibleDescription = null;
      this.menNew.AccessibleName = null;
      resources.ApplyResources(this.menNew, "menNew");
      this.menNew.BackgroundImage = null;
      this.menNew.Image = global::Isola.Properties.Resources.New_16x16;
      this.menNew.Name = "menNew";
      this.menNew.ShortcutKeyDisplayString = null;
      this.menNew.Click += new System.EventHandler(this.menNew_Click);

      this.toolStripSeparator1.AccessibleDescription = null;
      this.toolStripSeparator1.AccessibleName = null;
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      this.toolStripSeparator1.Name = "toolStripSeparator1";

      this.menExit.AccessibleDescription = null;
      this.menExit.AccessibleName = null;
      resources.ApplyResources(this.menExit, "menExit");
      this.menExit.BackgroundImage = null;
      this.menExit.Image = global::Isola.Properties.Resources.Close_16x16;
      this.menExit.Name = "menExit";
      this.menExit.ShortcutKeyDisplayString = null;
      this.menExit.Click += new System.EventHandler(this.menExit_Click);

      this.menOptions.AccessibleDescription = null;
      this.menOptions.AccessibleName = null;
      resources.ApplyResources(this.menOptions, "menOptions");
      this.menOptions.BackgroundImage = null;
      this.menOptions.DropDownItems.AddRange(new ToolStripItem[] {
            this.menNovice,
            this.menAdvanced,
            this.menProfessional,
            this.toolStripSeparator2,
            this.menPlayerAlways,
            this.menInTurn,
            this.toolStripSeparator3,
            this.menLanguage});
      this.menOptions.Name = "menOptions";
      this.menOptions.ShortcutKeyDisplayString = null;

      this.menNovice.AccessibleDescription = null;
      this.menNovice.AccessibleName = null;
      resources.ApplyResources(this.menNovice, "menNovice");
      this.menNovice.BackgroundImage = null;
      this.menNovice.Name = "menNovice";
      this.menNovice.ShortcutKeyDisplayString = null;
      this.menNovice.Click += new System.EventHandler(this.menNovice_Click);

      this.menAdvanced.AccessibleDescription = null;
      this.menAdvanced.AccessibleName = null;
      resources.ApplyResources(this.menAdvanced, "menAdvanced");
      this.menAdvanced.BackgroundImage = null;
      this.menAdvanced.Name = "menAdvanced";
      this.menAdvanced.ShortcutKeyDisplayString = null;
      this.menAdvanced.Click += new System.EventHandler(this.menAdvanced_Click);

      this.menProfessional.AccessibleDescription = null;
      this.menProfessional.AccessibleName = null;
      resources.ApplyResources(this.menProfessional, "menProfessional");
      this.menProfessional.BackgroundImage = null;
      this.menProfessional.Name = "menProfessional";
      this.menProfessional.ShortcutKeyDisplayString = null;
      this.menProfessional.Click += new System.EventHandler(this.menProfessional_Click);

      this.toolStripSeparator2.AccessibleDescription = null;
      this.toolStripSeparator2.AccessibleName = null;
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      this.toolStripSeparator2.Name = "toolStripSeparator2";

      this.menPlayerAlways.AccessibleDescription = null;
      this.menPlayerAlways.AccessibleName = null;
      resources.ApplyResources(this.menPlayerAlways, "menPlayerAlways");
      this.menPlayerAlways.BackgroundImage = null;
      this.menPlayerAlways.Name = "menPlayerAlways";
      this.menPlayerAlways.ShortcutKeyDisplayString = null;
      this.menPlayerAlways.Click += new System.EventHandler(this.menPlayerAlways_Click);

      this.menInTurn.AccessibleDescription = null;
      this.menInTurn.AccessibleName = null;
      resources.ApplyResources(this.menInTurn, "menInTurn");
      this.menInTurn.BackgroundImage = null;
      this.menInTurn.Name = "menInTurn";
      this.menInTurn.ShortcutKeyDisplayString = null;
      this.menInTurn.Click += new EventHandler(this.menInTurn_Click);

      this.toolStripSeparator3.AccessibleDescription = null;
      this.toolStripSeparator3.AccessibleName = null;
      resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
      this.toolStripSeparator3.Name = "toolStripSeparator3";

      this.menLanguage.AccessibleDescription = null;
      this.menLanguage.AccessibleName = null;
      resources.ApplyResources(this.menLanguage, "menLanguage");
      this.menLanguage.BackgroundImage = null;
      this.menLanguage.DropDownItems.AddRange(new ToolStripItem[] {
            this.menGerman,
            this.menEnglish});
      this.menLanguage.Image = global::Isola.Properties.Resources.Language_16x16;
      this.menLanguage.Name = "menLanguage";
      this.menLanguage.ShortcutKeyDisplayString = null;

      this.menGerman.AccessibleDescription = null;
      this.menGerman.AccessibleName = null;
      resources.ApplyResources(this.menGerman, "menGerman");
      this.menGerman.BackgroundImage = null;
      this.menGerman.Image = global::Isola.Properties.Resources.German;
      this.menGerman.Name = "menGerman";
      this.menGerman.ShortcutKeyDisplayString = null;
      this.menGerman.Click += new System.EventHandler(this.menGerman_Click);

      this.menEnglish.AccessibleDescription = null;
      this.menEnglish.AccessibleName = null;
      resources.ApplyResources(this.menEnglish, "menEnglish");
      this.menEnglish.BackgroundImage = null;
      this.menEnglish.Image = global::Isola.Properties.Resources.English;
      this.menEnglish.Name = "menEnglish";
      this.menEnglish.ShortcutKeyDisplayString = null;
      this.menEnglish.Click += new System.EventHandler(this.menEnglish_Click);

      this.menHelp.AccessibleDescription = null;
      this.menHelp.AccessibleName = null;
      resources.ApplyResources(this.menHelp, "menHelp");
      this.menHelp.BackgroundImage = null;
      this.menHelp.DropDownItems.AddRange(new ToolStripItem[] {
            this.menHelpindex});
      this.menHelp.Name = "menHelp";
      this.menHelp.ShortcutKeyDisplayString = null;

      this.menHelpindex.AccessibleDescription = null;
      this.menHelpindex.AccessibleName = null;
      resources.ApplyResources(this.menHelpindex, "menHelpindex");
      this.menHelpindex.BackgroundImage = null;
      this.menHelpindex.Image = global::Isola.Properties.Resources.Help_16x16;
      this.menHelpindex.Name = "menHelpindex";
      this.menHelpindex.ShortcutKeyDisplayString = null;
      this.menHelpindex.Click += new EventHandler(this.menHelpindex_Click);

      this.tlsTools.AccessibleDescription = null;
      this.tlsTools.AccessibleName = null;
      resources.ApplyResources(this.tlsTools, "tlsTools");
      this.tlsTools.BackgroundImage = null;
      this.tlsTools.Font = null;
      this.tlsTools.GripStyle = ToolStripGripStyle.Hidden;
      this.tlsTools.Items.AddRange(new ToolStripItem[] {
            this.tsbNew,
            this.toolStripSeparator4,
            this.tsbExit,
            this.toolStripSeparator5,
            this.tsbHelp});
      this.tlsTools.Name = "tlsTools";

      this.tsbNew.AccessibleDescription = null;
      this.tsbNew.AccessibleName = null;
      resources.ApplyResources(this.tsbNew, "tsbNew");
      this.tsbNew.BackgroundImage = null;
      this.tsbNew.Image = global::Isola.Properties.Resources.New_16x16;
      this.tsbNew.Name = "tsbNew";
      this.tsbNew.Click += new EventHandler(this.menNew_Click);

      this.toolStripSeparator4.AccessibleDescription = null;
      this.toolStripSeparator4.AccessibleName = null;
      resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
      this.toolStripSeparator4.Name = "toolStripSeparator4";

      this.tsbExit.AccessibleDescription = null;
      this.tsbExit.AccessibleName = null;
      resources.ApplyResources(this.tsbExit, "tsbExit");
      this.tsbExit.BackgroundImage = null;
      this.tsbExit.Image = global::Isola.Properties.Resources.Close_16x16;
      this.tsbExit.Name = "tsbExit";
      this.tsbExit.Click += new EventHandler(this.menExit_Click);

      this.toolStripSeparator5.AccessibleDescription = null;
      this.toolStripSeparator5.AccessibleName = null;
      resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
      this.toolStripSeparator5.Name = "toolStripSeparator5";

      this.tsbHelp.AccessibleDescription = null;
      this.tsbHelp.AccessibleName = null;
      resources.ApplyResources(this.tsbHelp, "tsbHelp");
      this.tsbHelp.BackgroundImage = null;
      this.tsbHelp.Image = global::Isola.Properties.Resources.Help_16x16;
      this.tsbHelp.Name = "tsbHelp";
      this.tsbHelp.Click += new EventHandler(this.menHelpindex_Click);

      this.stsStatus.AccessibleDescription = null;
      this.stsStatus.AccessibleName = null;
      resources.ApplyResources(this.stsStatus, "stsStatus");
      this.stsStatus.BackgroundImage = null;
      this.stsStatus.Font = null;
      this.stsStatus.Items.AddRange(new ToolStripItem[] {
            this.stbInfo});
      this.stsStatus.Name = "stsStatus";
      this.stsStatus.SizingGrip = false;

      this.stbInfo.AccessibleDescription = null;
      this.stbInfo.AccessibleName = null;
      resources.ApplyResources(this.stbInfo, "stbInfo");
      this.stbInfo.BackgroundImage = null;
      this.stbInfo.Name = "stbInfo";

      this.panBackground.AccessibleDescription = null;
      this.panBackground.AccessibleName = null;
      resources.ApplyResources(this.panBackground, "panBackground");
      this.panBackground.BackColor = Color.Black;
      this.panBackground.BackgroundImage = null;
      this.panBackground.Controls.Add(this.pnlMain);
      this.panBackground.Font = null;
      this.panBackground.Name = "panBackground";

      this.pnlMain.AccessibleDescription = null;
      this.pnlMain.AccessibleName = null;
      resources.ApplyResources(this.pnlMain, "pnlMain");
      this.pnlMain.BackColor = Color.FromArgb(192, 0, 192);
      this.pnlMain.BackgroundImage = null;
      this.pnlMain.Font = null;
      this.pnlMain.Name = "pnlMain";

      this.timTimer.Interval = 500;
      this.timTimer.Tick += new EventHandler(this.timTimer_Tick);

      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackgroundImage = null;
      this.Controls.Add(this.panBackground);
      this.Controls.Add(this.stsStatus);
      this.Controls.Add(this.tlsTools);
      this.Controls.Add(this.menMenu);
      this.Font = null;
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MainMenuStrip = this.menMenu;
      this.Name = "IsolaWindow";
      this.Load += new System.EventHandler(this.frmIsola_Load);
      this.menMenu.ResumeLayout(false);
      this.menMenu.PerformLayout();
      this.tlsTools.ResumeLayout(false);
      this.tlsTools.PerformLayout();
      this.stsStatus.ResumeLayout(false);
      this.stsStatus.PerformLayout();
      this.panBackground.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    // CODE

    public IsolaWindow()
    {
      // The culture is switched before InitializeComponent so ApplyResources loads the texts for
      // the saved language; any saved ID other than "de" falls back to en-GB.
      if(String.Compare(Isola.Properties.Settings.Default.LangID, Application.CurrentCulture.TwoLetterISOLanguageName) != 0) {
        Application.CurrentCulture =
          Thread.CurrentThread.CurrentCulture =
            Thread.CurrentThread.CurrentUICulture = 
              new CultureInfo(String.Compare(Isola.Properties.Settings.Default.LangID, "de") == 0 ? "de-DE" : "en-GB");
      }

      InitializeComponent();

      // SetLanguage clears this just before its Close, so it records whether a close came from a
      // language change.
      Program.bExit = true;
    }

    private void SetLevel(Level level)
    {
      this.menNovice.Checked = level == Level.Novice;
      this.menAdvanced.Checked = level == Level.Advanced;
      this.menProfessional.Checked = level == Level.Professional;
      // Saves only on a real change, so the call from frmIsola_Load with the stored level writes
      // nothing.
      if(Isola.Properties.Settings.Default.Level != (Int32)level) {
        Isola.Properties.Settings.Default.Level = (Int32)level;
        Isola.Properties.Settings.Default.Save();
      }
    }

    private void SetWechsel(Opening open)
    {
      Boolean spImmer = open == Opening.SpImmer;
      this.menPlayerAlways.Checked = spImmer;
      this.menInTurn.Checked = !spImmer;
      // With the player always starting, bCoBeginnt is reset so the next game does not start with
      // the computer.
      if(spImmer)
        Program.bCoBeginnt = false;
      if(Isola.Properties.Settings.Default.Opening != (Int32)open) {
        Isola.Properties.Settings.Default.Opening = (Int32)open;
        Isola.Properties.Settings.Default.Save();
      }
    }

    /// <summary>
    /// From frmIsola_Load the stored ID is passed, so only the check marks change; from the menu a
    /// new ID is saved, the position is kept in pWinPt and bExit cleared before closing.
    /// </summary>
    private void SetLanguage(String langID)
    {
      this.menGerman.Checked = langID == "de";
      this.menEnglish.Checked = langID == "en";
      if(Isola.Properties.Settings.Default.LangID != langID) {
        Isola.Properties.Settings.Default.LangID = langID;
        Isola.Properties.Settings.Default.Save();
        Program.pWinPt = this.Location;
        Program.bExit = false;
        Close();
      }
    }

    // CODE

    private BPaintBox FindControl(Point point)
    {
      // Matches the (column, row) Point stored in each square's Tag; border coordinates such as
      // (0,0) have no square and give null.
      foreach(Control c in pnlMain.Controls) {
        if((Point)c.Tag == point)
          return (BPaintBox)c;
      }
      return null;
    }

    /// <summary>
    /// Program.iFeld is written only when a square exists, so border cells keep Blockade; the
    /// square is also made visible, so callers must hide Blockade squares afterwards.
    /// </summary>
    private Panel SetField(Int32 x, Int32 y, FieldType type)
    {
      BPaintBox c = FindControl(new Point(x, y));
      if(c != null) {
        c.Visible = true;
        c.Field = Program.iFeld[x, y] = type;
      }
      return c;
    }

    private Int32 Check()
    {
      Boolean spWin = true;
      Boolean coWin = true;
      // The loop includes the token's own square, which holds Player or Computer and never
      // Standard, so only the eight neighbours decide; border cells are Blockade and count as
      // closed.
      for(Int32 i = -1; i <= 1; i++) {
        for(Int32 j = -1; j <= 1; j++) {
          if(spWin && Program.iFeld[Program.iSpFeldX + i, Program.iSpFeldY + j] == FieldType.Standard)
            spWin = false;
          if(coWin && Program.iFeld[Program.iCoFeldX + i, Program.iCoFeldY + j] == FieldType.Standard)
            coWin = false;
        }
      }
      if(spWin || coWin) {
        Thread.Sleep(700);
        // A stuck computer means the player won, so Player is named when coWin is set; if both are
        // stuck at once, Player is named.
        if(MessageBox.Show(this, String.Format(Resources.OneMoreGame, coWin ? Resources.Player : Resources.Computer), "Isola", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
          menNew_Click(null, null);
          // With Opening.SpImmer the player always starts. Otherwise the starter alternates each
          // game through bCoBeginnt.
          if(Isola.Properties.Settings.Default.Opening == (Int32)Opening.SpImmer)
            return 0;
          Program.bCoBeginnt = !Program.bCoBeginnt;
          // Returns 1 when the computer opens the new game and 0 when the player does, matching 1
          // meaning "computer to move" in a running game.
          return Convert.ToInt32(Program.bCoBeginnt);
        }
        // Declining closes the form; -1 tells callers not to continue the turn.
        Close();
        return -1;
      }
      return 1;
    }

    /// <summary>
    /// Scores each free neighbour of (x,y) by the open board around it and stores the best in
    /// Program.pCoPoint. It is used both to move the computer and to choose the square to block
    /// beside the player. Squares are packed as column*10+row: (7,4) becomes 74 and decodes as
    /// 74/10=7 and 74-70=4.
    /// </summary>
    private void FeldBerechnen(Int32 x, Int32 y, String info)
    {
      Int32[] iNumber = new Int32[9];
      // iArray[k,0,0] is the k-th candidate, iArray[k,n,0] its n-th free neighbour and
      // iArray[k,n,o] the next ring. Index 0 slots hold the list lengths, and iNumber[k] is
      // candidate k's score.
      Int32[,,] iArray = new Int32[10,10,10];
      Int32 z = 0;
      Int32 i, j;

      for(i = -1; i <= 1; i++) {
        for(j = -1; j <= 1; j++) {
          if(i != 0 || j != 0) {
            if(Program.iFeld[x + i, y + j] == FieldType.Standard) {
              z++;
              iArray[z, 0, 0] = (x + i) * 10 + (y + j);
            }
          }
        }
      }
      iArray[0, 0, 0] = z;
      iNumber[0] = z;

      Int32 k, l, m, n;

      for(k = 1; k <= iNumber[0]; k++) {
        z = 0;
        l = iArray[k, 0, 0] / 10;
        m = iArray[k, 0, 0] - l * 10;
        for(i = -1; i <= 1; i++) {
          for(j = -1; j <= 1; j++) {
            if(i != 0 || j != 0) {
              if(Program.iFeld[l + i, m + j] == FieldType.Standard) {
                if(l + i != x || m + j != y) {
                  z++;
                  iArray[k, z, 0] = (l + i) * 10 + (m + j);
                }
              }
            }
          }
        }
        iArray[0, k, 0] = z;
        // Novice score: the candidate's free neighbours plus one, so a candidate with none still
        // scores 1.
        iNumber[k] = z + 1;
      }

      // Higher levels add one per free square two steps out, counted per path, so a square reached
      // from several second-ring squares adds several times.
      if(Isola.Properties.Settings.Default.Level > (Int32)Level.Novice) {
        for(k = 1; k <= iNumber[0]; k++) {
          for(n = 1; n <= iArray[0, k, 0]; n++) {
            z = 0;
            l = iArray[k, n, 0] / 10;
            m = iArray[k, n, 0] - l * 10;
            for(i = -1; i <= 1; i++) {
              for(j = -1; j <= 1; j++) {
                if(i != 0 || j != 0) {
                  if(Program.iFeld[l + i, m + j] == FieldType.Standard) {
                    if(l + i != x || m + j != y) {
                      iNumber[k]++;
                      z++;
                      iArray[k, n, z] = (l + i) * 10 + (m + j);
                    }
                  }
                }
              }
            }
            iArray[0, k, n] = z;
          }
        }
      }

      Int32 o, p, r, s;

      // Professional also adds the free neighbours of every third-ring square, again per path and
      // without storing them.
      if(Isola.Properties.Settings.Default.Level > (Int32)Level.Advanced) {
        for(k = 1; k <= iNumber[0]; k++) {
          for(n = 1; n <= iArray[0, k, 0]; n++) {
            for(o = 1; o <= iArray[0, k, n]; o++) {
              r = iArray[k, n, o] / 10;
              s = iArray[k, n, o] - r * 10;
              for(i = -1; i <= 1; i++) {
                for(j = -1; j <= 1; j++) {
                  if(i != 0 || j != 0) {
                    if(Program.iFeld[r + i, s + j] == FieldType.Standard) {
                      if(r + i != x || s + j != y) {
                        iNumber[k]++;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      Int32 highNumber = 1;
      z = iNumber[1];
      for(p = 2; p <= iNumber[0]; p++) {
        // Because of >= a tie goes to the later candidate: scores 8, 8, 5 pick the second. With no
        // free neighbour highNumber stays 1 and iArray[1,0,0] is 0, giving (0,0).
        if(iNumber[p] >= z) {
          z = iNumber[p];
          highNumber = p;
        }
      }
      x = iArray[highNumber, 0, 0] / 10;
      y = iArray[highNumber, 0, 0] - 10 * x;
      stbInfo.Text = string.Format(Resources.ComputerPullsTo, info, x, y);
      Program.pCoPoint.X = x;
      Program.pCoPoint.Y = y;
    }

    // EVENT HANDLERS

    private void frmIsola_Load(Object sender, EventArgs e)
    {
      // A width of 424, for example, gives 50-pixel cells; each square is drawn 2 pixels smaller,
      // leaving a gap.
      Int32 fieldSize = (Width - 24) / 8;
      Panel c = null;

      Info.AddUBSItems(menMenu);

      Int32 i, j;

      pnlMain.Bounds = new Rectangle(8, 8, ClientSize.Width - 16, fieldSize * 6 + 8);
      for(i = 1; i <= 6; i++) {
        for(j = 1; j <= 8; j++) {
          c = new BPaintBox();
          // Board coordinates run 1..8 by 1..6 in the same (x, y) order as Program.iFeld, which
          // FindControl relies on.
          c.Tag = new Point(j, i);
          c.Bounds = new Rectangle(fieldSize * (j - 1) + 5, fieldSize * (i - 1) + 5, fieldSize - 2, fieldSize - 2);
          c.Click += new EventHandler(pnlFeld_Click);
          pnlMain.Controls.Add(c);
        }
      }

      // The stored values already match, so these calls only set the check marks.
      SetLevel((Level)Isola.Properties.Settings.Default.Level);
      SetWechsel((Opening)Isola.Properties.Settings.Default.Opening);
      SetLanguage(Isola.Properties.Settings.Default.LangID);
      // pWinPt is set only by SetLanguage, so a first window starts a new game while a later one
      // restores position and board from Program.iFeld.
      if(!Program.pWinPt.HasValue) {
        menNew_Click(null, null);
      } else {
        Location = Program.pWinPt.Value;
        for(i = 1; i <= 6; i++) {
          for(j = 1; j <= 8; j++) {
            SetField(j, i, Program.iFeld[j, i]);
            if(Program.iFeld[j, i] == FieldType.Blockade)
              FindControl(new Point(j, i)).Hide();
          }
        }
      }
    }

    private void menNew_Click(Object sender, EventArgs e)
    {
      Int32 i, j;

      // The player's next click is a move, and the computer's next tick will be a move too.
      Program.bSpEntferneFeld = false;
      Program.bCoSetzeFeld = true;
      // A computer's turn still running belongs to the old board.
      timTimer.Enabled = false;
      Program.bComputerIstAmZug = false;

      // Columns 0 and 9 and rows 0 and 7 of the array stay Blockade as a border. Because of this
      // border, the ±1 lookups in Check and FeldBerechnen never leave the array for any square on
      // the 8×6 board.
      for(i = 0; i <= 9; i++) {
        for(j = 0; j <= 7; j++) {
          Program.iFeld[i, j] = FieldType.Blockade;
        }
      }

      for(i = 1; i <= 6; i++) {
        for(j = 1; j <= 8; j++) {
          SetField(j, i, FieldType.Standard);
        }
      }

      // Fixed start squares: player at column 1, row 3; computer at column 8, row 4.
      Program.iSpFeldX = 1;
      Program.iSpFeldY = 3;
      Program.iCoFeldX = 8;
      Program.iCoFeldY = 4;
      SetField(Program.iSpFeldX, Program.iSpFeldY, FieldType.Player);
      SetField(Program.iCoFeldX, Program.iCoFeldY, FieldType.Computer);
    }

    private void menExit_Click(Object sender, EventArgs e)
    {
      Close();
    }

    private void menNovice_Click(Object sender, EventArgs e)
    {
      SetLevel(Level.Novice);
    }

    private void menAdvanced_Click(Object sender, EventArgs e)
    {
      SetLevel(Level.Advanced);
    }

    private void menProfessional_Click(Object sender, EventArgs e)
    {
      SetLevel(Level.Professional);
    }

    private void menPlayerAlways_Click(Object sender, EventArgs e)
    {
      SetWechsel(Opening.SpImmer);
    }

    private void menInTurn_Click(Object sender, EventArgs e)
    {
      SetWechsel(Opening.ImWechsel);
    }

    private void menGerman_Click(Object sender, EventArgs e)
    {
      SetLanguage("de");
    }

    private void menEnglish_Click(Object sender, EventArgs e)
    {
      SetLanguage("en");
    }

    private void menHelpindex_Click(Object sender, EventArgs e)
    {
      // With LangID "de", for example, Isola.exe opens Isola.de.chm beside it.
      Help.ShowHelp(this, Path.ChangeExtension(Application.ExecutablePath, String.Format(".{0}.chm", Isola.Properties.Settings.Default.LangID.ToLower())));
    }

    private void pnlFeld_Click(Object sender, EventArgs e)
    {
      // Clicks are ignored while the timer runs the computer's turn.
      if(Program.bComputerIstAmZug)
        return;

      stbInfo.Text = "";

      Panel feld = (Panel)sender;
      Point point = (Point)feld.Tag;
      Int32 x = point.X;
      Int32 y = point.Y;

      // A token's square can be neither entered nor blocked; a BEL on the console is the only
      // response.
      if(x == Program.iSpFeldX && y == Program.iSpFeldY || x == Program.iCoFeldX && y == Program.iCoFeldY) {
        Console.Write('\x7');
        return;
      }

      // Second click of a turn blocks the clicked square; hidden squares get no clicks, so only
      // free squares arrive here.
      if(Program.bSpEntferneFeld) {
        feld.Hide();
        Program.iFeld[x, y] = FieldType.Blockade;
        Program.bSpEntferneFeld = false;

        // Lets the hidden square repaint before Check may sleep and show a modal dialog.
        Application.DoEvents();

        switch(Check()) {
          case 0: 
            stbInfo.Text = Resources.SetToken;
            break;
          case 1:
            timTimer.Enabled = true;
            Program.bComputerIstAmZug = true;
            FeldBerechnen(Program.iCoFeldX, Program.iCoFeldY, Resources.SetTo);
            break;
          default:
            return;
        }
      } else {
        // First click is accepted only on one of the eight squares around the player; any other
        // square is ignored silently.
        for(Int32 i = -1; i <= 1; i++) {
          for(Int32 j = -1; j <= 1; j++) {
            if(i + x == Program.iSpFeldX && j + y == Program.iSpFeldY) {
              SetField(Program.iSpFeldX, Program.iSpFeldY, FieldType.Standard);
              Program.iSpFeldX = x;
              Program.iSpFeldY = y;
              SetField(Program.iSpFeldX, Program.iSpFeldY, FieldType.Player);
              Program.bSpEntferneFeld = true;
              stbInfo.Text = Resources.BlockField;
              return;
            }
          }
        }
      }
    }

    private void timTimer_Tick(Object sender, EventArgs e)
    {
      // First tick moves the computer to the square already chosen, then picks the square to block
      // beside the player for the next tick.
      if(Program.bCoSetzeFeld) {
        SetField(Program.iCoFeldX, Program.iCoFeldY, FieldType.Standard);
        Program.iCoFeldX = Program.pCoPoint.X;
        Program.iCoFeldY = Program.pCoPoint.Y;
        SetField(Program.iCoFeldX, Program.iCoFeldY, FieldType.Computer);
        Program.bCoSetzeFeld = false;
        FeldBerechnen(Program.iSpFeldX, Program.iSpFeldY, Resources.Blocking);
      } else {
        timTimer.Enabled = false;
        // With no free square next to the player, pCoPoint is (0,0) on the border: nothing to hide.
        FindControl(Program.pCoPoint)?.Hide();
        // For (0,0) this only rewrites a border cell that is already Blockade.
        Program.iFeld[Program.pCoPoint.X, Program.pCoPoint.Y] = FieldType.Blockade;
        Program.bCoSetzeFeld = true;
        Program.bComputerIstAmZug = false;
        // Check toggles bCoBeginnt only when a new game starts; then 1 means that the computer
        // opens it.
        // On -1 the form has already been closed, so the status label is left alone.
        Boolean bCoBeginnt = Program.bCoBeginnt;
        Int32 next = Check();
        if(next == 1 && Program.bCoBeginnt != bCoBeginnt) {
          timTimer.Enabled = true;
          Program.bComputerIstAmZug = true;
          FeldBerechnen(Program.iCoFeldX, Program.iCoFeldY, Resources.SetTo);
        } else if(next != -1) {
          stbInfo.Text = Resources.SetToken;
        }
      }
    }
  }
}
