/*
 * Drives the Graph button and the Pref dialog, then checks the point list written to the top box,
 * the pane's visibility and pixels, and the saved JPEG. Graph waits for the thread in Tread to end
 * before reading the list. The settings live in static fields that all tests share, so any test
 * that changes them puts back 0, 320 and 10 in a finally block.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Eweretta.Tests
{
  [TestFixture]
  public class GraphTests
  {
    // the bottom box graphed with the Graph button; gives the points listed
    static string[] Graph(string expr)
    {
      App.Clear();
      Form1.tbox[9].Text = expr;
      App.Click("Graph");
      // App.Wait pumps messages while it polls, so anything posted to this thread can run, and the
      // extra DoEvents flushes what is still queued.
      App.Wait(delegate { return !App.Field<Thread>("Tread").IsAlive; });
      Application.DoEvents();
      // RemoveEmptyEntries drops the empty string after the last newline, so the array holds only
      // point lines.
      return App.Top.Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);
    }

    // red pixels in a picture of the pane: the curve, its labels and the zero line
    static int Red(Bitmap img)
    {
      int red = 0;
      for (int x = 0; x < img.Width; x++)
        for (int y = 0; y < img.Height; y++)
          if (img.GetPixel(x, y).R > 160 && img.GetPixel(x, y).G < 80) red++;
      return red;
    }

    // sets the preferences through the Pref dialog, pressing the button named
    static void Pref(string button, params string[] vals)
    {
      // Answer is set up before Click because the dialog is modal: Click does not return until the
      // timer callback has filled the boxes and pressed the button.
      App.Answer(delegate(Form f)
      {
        Form2 dlg = (Form2)f;
        // Only as many boxes as there are values get overwritten, in the order Xmin, Xmax, Xint,
        // Ymin, Ymax, Labint, and the rest keep what Form1 held.
        for (int i = 0; i < vals.Length; i++) dlg.box[i].Text = vals[i];
        App.Press(dlg, button);
      });
      App.Click("Pref");
    }

    [Test]
    public void GraphListsAndDrawsThePoints()
    {
      App.Clear();   // the window is built before its top box is watched
      Thread writer = null;   // the thread that lists the points
      EventHandler listed = delegate { writer = Thread.CurrentThread; };
      Form1.tbox[0].TextChanged += listed;
      string[] pts = Graph("x*2");
      Form1.tbox[0].TextChanged -= listed;
      // The list has to be written on the test's own thread, even though Graph waits on a separate
      // one.
      Assert.AreSame(Thread.CurrentThread, writer);
      Assert.IsTrue(Form1.Pane.Visible);
      Assert.AreEqual("S3", Form1.butn[21].ButtonText);
      // With Xmin 0, Xmax 320 and Xint 10, x runs 0, 10, ..., 310. That is 32 points with Xmax
      // left out, and for x*2 the last point is 310, 620.
      Assert.AreEqual(32, pts.Length);
      Assert.AreEqual("0  0", pts[0]);
      Assert.AreEqual("310  620", pts[31]);
      // timer1 turning off is taken as the end of drawing, and only then is the pane captured from
      // the screen.
      App.Wait(delegate { return !App.Field<System.Windows.Forms.Timer>("timer1").Enabled; });
      Application.DoEvents();
      Rectangle rc = Form1.Pane.RectangleToScreen(Form1.Pane.ClientRectangle);
      using (Bitmap shown = (Bitmap)App.Call("capture", Form1.Pane, rc))
        Assert.Greater(Red(shown), rc.Width);   // the curve stays on the pane
    }

    [Test]
    public void PreferencesChangeTheGraphOnOkOnly()
    {
      Pref("OK", "0", "1000", "50");   // wider than the pane in pixels
      try
      {
        string[] pts = Graph("x");
        // 0 to 1000 in steps of 50, with Xmax left out, gives 20 points ending at 950.
        Assert.AreEqual(20, pts.Length);
        Assert.AreEqual("950  950", pts[19]);
        // Cancel after editing must leave Xmax at the 1000 set by the earlier OK.
        Pref("Cancel", "0", "50", "1");
        Assert.AreEqual(1000, Form1.Xmax);
      }
      finally
      {
        Pref("OK", "0", "320", "10");
      }
    }

    [Test]
    public void AllPositiveValuesArePlottedInsideThePane()
    {
      Graph("x/10 + 60");
      foreach (Point p in App.Field<Point[]>("PT"))
        Assert.IsTrue(p.Y >= 0 && p.Y <= Form1.Pane.Height, p.ToString());
    }

    [Test]
    public void FractionalXIsGraphedInACommaLocale()
    {
      CultureInfo was = Thread.CurrentThread.CurrentCulture;
      // Under de-DE the comma is the decimal mark, so "0,5" parses as a half and the second point
      // prints as "0,5  0,5".
      Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
      try
      {
        Pref("OK", "0", "2", "0,5");
        Assert.AreEqual("0,5  0,5", Graph("x")[1]);
      }
      finally
      {
        Pref("OK", "0", "320", "10");
        Thread.CurrentThread.CurrentCulture = was;
      }
    }

    [Test]
    public void GraphErrorsAreShownAndStopTheBusyLight()
    {
      // The error report goes to the top box, which must be visible again with the pane hidden,
      // and Blink must be off although no graph was finished.
      string[] lines = Graph("x +");
      Assert.IsFalse(App.Form.Blink);
      Assert.IsFalse(Form1.Pane.Visible);
      Assert.IsTrue(Form1.tbox[0].Visible);
      Assert.IsNotEmpty(lines);
      Pref("OK", "10", "5", "1");   // Xmax below Xmin
      try
      {
        // Even with Xmax below Xmin, something must be written to the top box and Blink must end
        // off.
        Assert.IsNotEmpty(Graph("x"));
        Assert.IsFalse(App.Form.Blink);
      }
      finally
      {
        Pref("OK", "0", "320", "10");
      }
    }

    [Test]
    public void PreferenceThatIsNotANumberIsRefused()
    {
      bool said = false;
      // The refusal message box opens over the modal Form2, so a second Answer, set up inside the
      // first callback, presses its OK. PerformClick then returns, and Cancel closes the dialog.
      App.Answer(delegate(Form f)
      {
        Form2 dlg = (Form2)f;
        // The dialog opens with Xint at 10, the value each test puts back.
        Assert.AreEqual("10", dlg.box[2].Text);
        dlg.box[1].Text = "200";
        dlg.box[2].Text = "abc";
        App.Answer(delegate(Form m) { said = true; App.Press(m, "OK"); });
        dlg.OK.PerformClick();
        App.Press(dlg, "Cancel");
      });
      App.Click("Pref");
      Assert.IsTrue(said);
      // The Xmax typed as 200 is not applied either, because the failed Xint parse returns before
      // any field is written.
      Assert.AreEqual(320, Form1.Xmax);
      Assert.AreEqual(10, Form1.Xint);
    }

    [Test]
    public void RightClickOnTheGraphSavesAJpegOfThePane()
    {
      Graph("x - 100");
      string file = System.IO.Path.GetFullPath("graph.jpg");
      System.IO.File.Delete(file);
      App.Answer(delegate(Form f)   // the save dialog: the file name typed, then Save
      {
        // The full path is typed into the dialog's combo box so the file lands in a known place.
        foreach (Control c in f.Controls) if (c is ComboBox) c.Text = file;
        App.Press(f, "Save");
      });
      App.Call("Pane_MouseClick", Form1.Pane, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
      // Wait gives up after 20 seconds, and if no file has appeared by then, the Bitmap
      // constructor throws.
      App.Wait(delegate { return System.IO.File.Exists(file); });
      using (Bitmap img = new Bitmap(file))
      {
        Assert.AreEqual(Form1.Pane.ClientSize, img.Size);
        Assert.IsTrue(img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg));
        Color c = img.GetPixel(1, 1);   // the pane's black, not the window around it
        Assert.IsTrue(c.R < 64 && c.G < 64 && c.B < 64, c.ToString());
        Assert.Greater(Red(img), img.Width);
      }
    }
  }
}
