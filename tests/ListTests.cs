/*
 * Checks the two list views. Bview shows the LE and LM lists and copies an item into the bottom
 * box. Lview shows entries kept in MyFuncs.txt: Sv saves them, LU reloads them, and a right click
 * asks before deleting one.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;

namespace Eweretta.Tests
{
  [TestFixture]
  public class ListTests
  {
    static void DoubleClick(string handler, ListViewItem item)
    {
      // DoEvents first, so the list is laid out and item.Bounds gives a real point inside the item
      // for the click.
      Application.DoEvents();
      App.Call(handler, item.ListView, new MouseEventArgs(MouseButtons.Left, 2, item.Bounds.X + 2, item.Bounds.Y + 2, 0));
    }

    [Test]
    public void FunctionListsShowAndCopyAnItem()
    {
      // Giving a the value 1 lets the sin(a) copied later evaluate as sin(1).
      App.Run("a = 1");
      App.Click("LE");
      Assert.IsTrue(Form1.Bview.Visible);
      Assert.AreEqual(15, Form1.Bview.Items.Count);
      Assert.AreEqual("Peak / 1.414", Form1.Bview.Items[14].Text);
      App.Click("LM");
      Assert.AreEqual("S4", Form1.butn[21].ButtonText);
      ListViewItem sin = Form1.Bview.Items[1];
      Assert.AreEqual("sine, eg sin(1) -> .8414...", sin.SubItems[1].Text);
      DoubleClick("Bview_MouseDoubleClick", sin);
      Assert.AreEqual("sin(a)", Form1.tbox[9].Text);
      App.Call("box9_KeyUp", Form1.tbox[9], new KeyEventArgs(Keys.Return));
      StringAssert.EndsWith("\n0.841470984807897\n", App.Top);
    }

    [Test]
    public void UserFunctionsAreKeptInTheirFile()
    {
      File.Delete("MyFuncs.txt");
      App.Clear();
      Form1.Lview.Items.Clear();
      Form1.tbox[9].Text = "a*2;double a";
      App.Click("Sv");
      Form1.tbox[9].Text = "b+1";
      App.Click("Sv");
      Assert.IsTrue(Form1.Lview.Visible);
      // Each line holds the expression, a semicolon and the text after it, which is empty for
      // "b+1", and lines end in CR LF.
      Assert.AreEqual("a*2;double a\r\nb+1;\r\n", File.ReadAllText("MyFuncs.txt"));

      Form1.Lview.Items.Clear();
      App.Click("LU");
      Assert.AreEqual(2, Form1.Lview.Items.Count);
      Assert.AreEqual("double a", Form1.Lview.Items[0].SubItems[1].Text);
      DoubleClick("Lview_MouseDoubleClick", Form1.Lview.Items[1]);
      Assert.AreEqual("b+1", Form1.tbox[9].Text);

      // No must leave both the list and the file as they were. Yes then removes the selected first
      // entry, leaving only the b+1 line in the file.
      Form1.Lview.Items[0].Selected = true;
      App.Answer(delegate(Form f) { App.Press(f, "No"); });
      App.Call("Lview_MouseClick", Form1.Lview, new MouseEventArgs(MouseButtons.Right, 1, 2, 2, 0));
      Assert.AreEqual(2, Form1.Lview.Items.Count);
      App.Answer(delegate(Form f) { App.Press(f, "Yes"); });
      App.Call("Lview_MouseClick", Form1.Lview, new MouseEventArgs(MouseButtons.Right, 1, 2, 2, 0));
      Assert.AreEqual("b+1;\r\n", File.ReadAllText("MyFuncs.txt"));
      Assert.AreEqual(1, Form1.Lview.Items.Count);
    }
  }
}
