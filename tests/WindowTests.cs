/*
 * Checks the main window: button layout, the screen cycle, Clr, resizing and closing, settings
 * stored by Form1_FormClosing and read back by Utility.GetReg, help and licence text extraction,
 * and the key prompt. All tests share one Form1, so each puts back what it changes, mostly by
 * clicking Size, which resizes the window to 500 by 700.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace Eweretta.Tests
{
  [TestFixture]
  public class WindowTests
  {
    [Test]
    public void StartLaysOutTheRealWindow()
    {
      App.Click("Size");
      string[] lab = App.Form.lab;
      for (int i = 0; i < Form1.nbut; i++)
      {
        Assert.IsTrue(Form1.butn[i].Visible, lab[i]);
        Assert.AreEqual(lab[i], Form1.butn[i].Text);
      }
      Assert.AreEqual("AC3", Form1.rb[2].Text);
      Assert.IsTrue(Form1.tbox[9].Visible && Form1.tbox[0].Visible);
      Assert.Less(Form1.tbox[0].Bottom, Form1.rb[0].Top);
      Assert.Less(Form1.butn[7].Bottom, Form1.tbox[9].Top);
    }

    [Test]
    public void StartEndsAtTheLicenceCheckWithTheGivenPlaceholders()
    {
      // Form1_Load is called through reflection, so its FormatException arrives wrapped in a
      // TargetInvocationException. Size is clicked afterwards to lay the window out again.
      TargetInvocationException ex = Assert.Throws<TargetInvocationException>(
        delegate { App.Call("Form1_Load", App.Form, EventArgs.Empty); });
      Assert.IsInstanceOf<FormatException>(ex.InnerException);
      App.Click("Size");
    }

    [Test]
    public void ScreensCycle()
    {
      App.Clear();
      Control[] view = { Form1.tbox[0], Form1.Lview, Form1.Pane, Form1.Bview };
      for (int s = 1; s <= 4; s++)
      {
        App.Click("S" + s);
        // Clicking S1 to S4 shows views 1, 2, 3 and then 0: after S4 the count wraps to 0 and the
        // button reads S1.
        int now = s % 4;
        Assert.AreEqual("S" + (now + 1), Form1.butn[21].Text);
        for (int v = 0; v < 4; v++) Assert.AreEqual(v == now, view[v].Visible, "S" + s + " view " + v);
      }
    }

    [Test]
    public void ClearSizeAndClose()
    {
      App.Run("1+1");
      Form1.tbox[3].Text = "7";
      App.Click("Clr");
      // Joining the three boxes checks in one assert that Clr emptied all of them.
      Assert.AreEqual("", Form1.tbox[0].Text + Form1.tbox[3].Text + Form1.tbox[9].Text);

      App.Form.Size = new System.Drawing.Size(600, 800);
      App.Call("Form1_ResizeEnd", App.Form, EventArgs.Empty);
      // Form1_ResizeEnd makes the top box 32 pixels narrower than the window, so 600 gives 568 and
      // Size's 500 gives 468.
      Assert.AreEqual(600 - 32, Form1.tbox[0].Width);
      App.Click("Size");
      Assert.AreEqual(new System.Drawing.Size(500, 700), App.Form.Size);
      Assert.AreEqual(500 - 32, Form1.tbox[0].Width);

      bool closing = false;
      // The handler cancels the close so the shared window stays open, and the flag shows that
      // Close reached FormClosing.
      FormClosingEventHandler keep = delegate(object s, FormClosingEventArgs e) { closing = true; e.Cancel = true; };
      App.Form.FormClosing += keep;
      App.Click("Close");
      App.Form.FormClosing -= keep;
      Assert.IsTrue(closing);
    }

    [Test]
    public void SettingsAreKeptOverAClose()
    {
      App.Form.Location = new System.Drawing.Point(30, 40);
      App.Form.Size = new System.Drawing.Size(520, 720);
      Form1.Xmax = 123.5;
      Form1.Labint = 7;
      Form1.Labpts = false;
      // Form1_FormClosing stores location, size and graph settings. The test then changes them and
      // expects GetReg, called on a new Utility through reflection, to bring each one back.
      App.Call("Form1_FormClosing", App.Form, new FormClosingEventArgs(CloseReason.UserClosing, false));
      Form1.Xmax = 320;
      Form1.Labint = 4;
      Form1.Labpts = true;
      App.Form.Location = new System.Drawing.Point(0, 0);
      App.Click("Size");

      object utility = Activator.CreateInstance(typeof(Form1).Assembly.GetType("Eweretta.Utility"));
      utility.GetType().GetMethod("GetReg").Invoke(utility, new object[] { App.Form, Form1.tbox[0] });
      Assert.AreEqual(new System.Drawing.Point(30, 40), App.Form.Location);
      Assert.AreEqual(new System.Drawing.Size(520, 720), App.Form.Size);
      Assert.AreEqual(123.5, Form1.Xmax);
      Assert.AreEqual(7, Form1.Labint);
      Assert.IsFalse(Form1.Labpts);
      // The defaults 320, 4 and true are set again by hand for the tests that follow.
      Form1.Xmax = 320;
      Form1.Labint = 4;
      Form1.Labpts = true;
      App.Form.Location = new System.Drawing.Point(0, 0);
      App.Click("Size");
    }

    [Test]
    public void HelpOpensTheExtractedFile()
    {
      // With ResEwer.chm missing, Help shows a message box instead of opening anything.
      File.Delete("ResEwer.chm");
      bool said = false;
      App.Answer(delegate(Form f) { said = true; App.Press(f, "OK"); });
      App.Click("Help");
      Assert.IsTrue(said, "Help not available");

      // MONO_HELP_VIEWER is pointed at a script that writes its first argument to viewed.txt, so
      // the test can see which file Help opens.
      File.WriteAllText("viewer.sh", "#!/bin/sh\necho \"$1\" > viewed.txt\n");
      System.Diagnostics.Process.Start("chmod", "+x viewer.sh").WaitForExit();
      Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", Path.GetFullPath("viewer.sh"));
      File.Delete("viewed.txt");
      App.Call("LoadHlp");
      // LoadHlp must write ResEwer.chm with the same length as src/help/Ewer.chm, found two
      // folders above the test assembly.
      Assert.AreEqual(new FileInfo(Path.Combine(Path.GetDirectoryName(typeof(Form1).Assembly.Location), "../../src/help/Ewer.chm")).Length,
        new FileInfo("ResEwer.chm").Length);
      App.Click("Help");
      App.Wait(delegate { return File.Exists("viewed.txt") && new FileInfo("viewed.txt").Length > 0; });
      StringAssert.EndsWith("ResEwer.chm\n", File.ReadAllText("viewed.txt"));
    }

    [Test]
    public void LicenceTextIsExtracted()
    {
      File.Delete("license.txt");
      App.Call("ExtractLic");
      string text = File.ReadAllText("license.txt");
      // license.txt lands in the current directory, which App set to the temp folder.
      StringAssert.Contains("30 days or 50 runs", text);
      StringAssert.Contains("registration key", text);
    }

    [Test]
    public void RegisterAsksForAKeyAndRefusesAWrongOne()
    {
      string title = null;
      App.Answer(delegate(Form f) { title = f.Text; App.Press(f, "Cancel"); });
      App.Click("Reg");
      Assert.AreEqual("Register Eweretta: SN: Error - KeyPart - KeyString", title);

      CRkey key = App.Field<CRkey>("Rkey");
      App.Answer(delegate(Form f) { App.Press(f, "Cancel"); });
      // AskForKey returns m_res from AskKeyForm for Cancel and for an empty box, but answers
      // Invalid for the typed ABCDE FGHIJ KLMNO.
      Assert.AreEqual("Cancel", key.AskForKey());
      App.Answer(delegate(Form f) { App.Press(f, "OK"); });
      Assert.AreEqual("", key.AskForKey());
      App.Answer(delegate(Form f) { ((AskKeyForm)f).Key.Text = "ABCDE FGHIJ KLMNO"; App.Press(f, "OK"); });
      Assert.AreEqual("Invalid", key.AskForKey());

      App.Answer(delegate(Form f) { ((AskKeyForm)f).Key.Text = "ABCDE FGHIJ KLMNO"; App.Press(f, "OK"); });
      App.Click("Reg");
      Assert.IsTrue(Form1.butn[22].Visible);
      StringAssert.StartsWith("Error", key.ReadKey());
    }
  }
}
