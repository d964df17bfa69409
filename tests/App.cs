using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Eweretta.Tests
{
  // The one Form1 of the run (it keeps its controls in static fields), built from the
  // real classes and driven through its own handlers behind the licence check: its Load
  // handler, which runs the check, is taken off before the window is shown and laid out.
  static class App
  {
    static Form1 form;

    public static Form1 Form
    {
      get
      {
        if (form != null) return form;
        string dir = Path.Combine(Path.GetTempPath(), "eweretta-tests");
        Directory.CreateDirectory(dir);
        Environment.CurrentDirectory = dir;
        form = new Form1();
        form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, "Form1_Load");
        form.Show();
        form.Rewin(false);
        Application.DoEvents();
        return form;
      }
    }

    public static object Call(string name, params object[] args)
    {
      MethodInfo m = typeof(Form1).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
      return m.Invoke(Form, args);
    }

    public static T Field<T>(string name)
    {
      return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
    }

    // the button labelled so in the current mode, clicked
    public static void Click(string label)
    {
      foreach (VistaButton b in Form1.butn)
        if (b.ButtonText == label) { Call("ButtonClick", b, EventArgs.Empty); return; }
      throw new ArgumentException("no button " + label);
    }

    // clears the boxes, then types expr into the bottom box and presses Enter; gives the top box
    public static string Run(string expr)
    {
      Clear();
      Form1.tbox[9].Text = expr;
      Call("box9_KeyUp", Form1.tbox[9], new KeyEventArgs(Keys.Return));
      return Top;
    }

    // the top box, one line a result
    public static string Top
    {
      get { return Form1.tbox[0].Text.Replace("\r", ""); }
    }

    public static void Clear()
    {
      Form.Scrn = 0;
      Call("Screen", false);
      Click("Clr");
    }

    // acts on the next dialog that opens on top (a modal one blocks the caller)
    public static void Answer(Action<Form> act)
    {
      int open = Application.OpenForms.Count;
      Timer t = new Timer();
      t.Interval = 100;
      t.Tick += delegate
      {
        if (Application.OpenForms.Count <= open) return;
        t.Stop();
        t.Dispose();
        act(Application.OpenForms[Application.OpenForms.Count - 1]);
      };
      t.Start();
    }

    // the button of a dialog with the given text, clicked
    public static bool Press(Control c, string text)
    {
      foreach (Control k in c.Controls)
      {
        if (k is Button && k.Text.Replace("&", "") == text) { ((Button)k).PerformClick(); return true; }
        if (Press(k, text)) return true;
      }
      return false;
    }

    public static void Wait(Func<bool> done)
    {
      DateTime end = DateTime.Now.AddSeconds(20);
      while (!done() && DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
    }
  }
}
