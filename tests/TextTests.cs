/*
 * Drives the right-click menus of the top and bottom boxes, file drops onto the top box, and the
 * Drag mode that writes the top box to the file at dpath on a left press.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;

namespace Eweretta.Tests
{
  [TestFixture]
  public class TextTests
  {
    // right-click in box 0 or 9, then the menu item named
    static void Menu(int box, string item)
    {
      RichTextBox tb = Form1.tbox[box];
      // The box's MouseDown handler runs first, then its ContextMenu is searched for an item whose
      // text, with any & removed, matches.
      App.Call(box == 0 ? "box0_MouseDown" : "box9_MouseDown", tb, new MouseEventArgs(MouseButtons.Right, 1, 2, 2, 0));
      foreach (MenuItem mi in tb.ContextMenu.MenuItems)
        if (mi.Text.Replace("&", "") == item) { mi.PerformClick(); return; }
      throw new ArgumentException("no menu item " + item);
    }

    [Test]
    public void TextMenuActsOnItsBox()
    {
      App.Clear();
      Form1.tbox[0].Text = "42";
      Menu(0, "WordWrap");
      Assert.IsFalse(Form1.tbox[0].WordWrap);
      Menu(0, "WordWrap");
      Assert.IsTrue(Form1.tbox[0].WordWrap);
      Menu(0, "Select All");
      Assert.AreEqual(Form1.tbox[0].TextLength, Form1.tbox[0].SelectionLength);
      Menu(0, "Copy");
      Form1.tbox[9].Text = "";
      Menu(9, "Paste");
      StringAssert.StartsWith("42", Form1.tbox[9].Text);
      Menu(9, "Select All");
      Menu(9, "Cut");
      Assert.AreEqual("", Form1.tbox[9].Text);
      // Undo after Cut brings the text back, so the cut went through the box's own undo.
      Menu(9, "Undo");
      StringAssert.StartsWith("42", Form1.tbox[9].Text);
    }

    [Test]
    public void FindSelectsTheNextMatch()
    {
      App.Clear();
      Form1.tbox[0].Text = "ab x ab y ab";
      Form1.tbox[0].Select(0, 2);
      Menu(0, "Find");
      Assert.AreEqual("ab", Form1.tbox[9].Text);
      // In "ab x ab y ab" the first Find takes the selected "ab" at 0 and sets fndx to 1. The next
      // Find sets it to 6, one past the match at 5.
      Assert.AreEqual(1, App.Field<int>("fndx"));
      Menu(0, "Find");
      Assert.AreEqual(6, App.Field<int>("fndx"));
    }

    [Test]
    public void DroppedTextFileIsPasted()
    {
      App.Clear();
      File.WriteAllText("drop.txt", "dropped text");
      File.WriteAllText("drop.csv", "not text");
      // drop.csv is dropped first and must leave the box unchanged, so only the .txt file's text
      // ends up in the box.
      foreach (string f in new string[] { "drop.csv", "drop.txt" })
      {
        DataObject data = new DataObject(DataFormats.FileDrop, new string[] { Path.GetFullPath(f) });
        App.Call("DragDrop", Form1.tbox[0], new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
      }
      Assert.AreEqual("dropped text", Form1.tbox[0].Text);
    }

    [Test]
    public void DragModeHandsTheResultsOnAsAFile()
    {
      App.Run("6*7");
      Menu(0, "Drag");
      try
      {
        // In Drag mode a left press writes the file at once, so it can be read right after this
        // call.
        App.Call("box0_MouseDown", Form1.tbox[0], new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        Assert.AreEqual("42\r\r\n", File.ReadAllText(App.Form.dpath));
        Assert.IsTrue(App.Form.dragBox.Contains(5, 5));
      }
      finally
      {
        // Drag toggles, so picking it again in finally puts the box back to normal.
        Menu(0, "Drag");
      }
    }
  }
}
