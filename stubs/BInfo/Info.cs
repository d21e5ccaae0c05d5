// Stand-in for the maker's BInfo library, which can't be had here: only Info.AddUBSItems, as Isola
// calls it, written from that call.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace BInfo
{
  public static class Info
  {
    /// <summary>
    /// Adds an Info item under the strip's last menu; it shows the program's name and version as
    /// the assembly of the strip's form states them.
    /// </summary>
    public static void AddUBSItems(MenuStrip menuStrip)
    {
      ToolStripMenuItem menu = (ToolStripMenuItem)menuStrip.Items[menuStrip.Items.Count - 1];
      ToolStripMenuItem info = new ToolStripMenuItem("Info");
      info.Click += delegate(Object sender, EventArgs e)
      {
        Form form = menuStrip.FindForm();
        AssemblyName name = form.GetType().Assembly.GetName();
        MessageBox.Show(form, String.Format("{0} {1}", name.Name, name.Version), "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
      };
      menu.DropDownItems.Add(new ToolStripSeparator());
      menu.DropDownItems.Add(info);
    }
  }
}
