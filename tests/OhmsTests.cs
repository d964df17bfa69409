/*
 * Solve fills the numbered boxes from tbox[1] on, clicks a quantity button and checks the working
 * shown in the top box. Supply clicks Form1.rb to pick a mode. A second fixture checks the
 * variable buttons behind Vm and the LV and LC listings.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Eweretta.Tests
{
  [TestFixture]
  public class OhmsTests
  {
    // the boxes E..EF filled (null leaves one empty), then the button clicked; gives the top box
    static string Solve(string button, params string[] vals)
    {
      App.Clear();
      // Position i of vals fills tbox[i+1]: in Solve("E", null, "2", "5"), box 1 stays empty, box
      // 2 gets 2 and box 3 gets 5.
      for (int i = 0; i < vals.Length; i++) Form1.tbox[i + 1].Text = vals[i];
      App.Click(button);
      return App.Top;
    }

    static void Supply(int rb)
    {
      Form1.rb[rb].PerformClick();
    }

    [Test]
    public void SolvesForTheQuantityAsked()
    {
      Supply(0);
      // The inputs are echoed first, then E is worked out as I*R: 2 * 5 = 10.
      Assert.AreEqual("I = 2\nR = 5\nE = I*R\nE = 10\n", Solve("E", null, "2", "5"));
      Assert.AreEqual("I = 2\nE needs IR or WI or WR\n", Solve("E", null, "2"));
    }

    [Test]
    public void EachQuantityNamesWhatItNeeds()
    {
      Supply(0);
      Assert.AreEqual("I needs ER or WE or WR\n", Solve("I"));
      Assert.AreEqual("R needs EI or WI or WE\n", Solve("R"));
      Assert.AreEqual("W needs ER or RI or EI\n", Solve("W"));
      StringAssert.EndsWith("\nVA needs AC mode and EI or IR\n", Solve("VA", "10", "2"));
      Assert.AreEqual("HP needs AC mode and (EI or RI or W) and EFF, PF\n", Solve("HP"));
      Assert.AreEqual("EFF needs AC mode and (EI or RI or W) and HP, PF\n", Solve("EF"));
      // With I = 2 and W = 10, E = W/I = 5.
      StringAssert.EndsWith("E = W/I\nE = 5\n", Solve("E", null, "2", null, "10"));
      // With E = 10 and W = 10, R = 100/10 = 10.
      StringAssert.EndsWith("R = (E*E)/W\nR = 10\n", Solve("R", "10", null, null, "10"));
    }

    [Test]
    public void PowerFactorSolvesOnlyInAcAndAc3UsesRootThree()
    {
      Supply(0);
      // Under Supply(0) these inputs only bring the AC message. Under Supply(1) they give 0.5,
      // which is W 50 over E*I 100.
      StringAssert.EndsWith("\nPF needs AC mode and WEI or WIR\n", Solve("PF", "100", "1", null, "50"));
      Supply(1);
      StringAssert.EndsWith("PF = 0.5\n", Solve("PF", "100", "1", null, "50"));
      Supply(2);
      // 100 * 1 * 1.732 = 173.2.
      StringAssert.EndsWith("VA = E*I*1.732\nVA = 173.2\n", Solve("VA", "100", "1"));
      // EI is 100 * 10 = 1000, and with 0.5 in tbox[5] and 1.5 in tbox[8], 1000 * 0.5 * 1.5 *
      // 1.732 / 746 gives 1.7412....
      StringAssert.EndsWith("HP = (EI * EFF * PF *1.732) / 746\nHP = 1.74128686327078\n",
        Solve("HP", "100", "10", null, null, "0.5", null, null, "1.5"));
      // Supply(0) puts the mode back for the tests that expect it.
      Supply(0);
    }

    [Test]
    public void FractionalValuesSolveInACommaLocale()
    {
      CultureInfo was = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
      try
      {
        Supply(0);
        // Under de-DE "1,5" parses as 1.5, and the result 3 prints with no decimals.
        Assert.AreEqual("I = 1,5\nR = 2\nE = I*R\nE = 3\n", Solve("E", null, "1,5", "2"));
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = was;
      }
    }

    [Test]
    public void OhmsWithTooFewArgumentsIsAnError()
    {
      // Ohms called from an expression with 2 of its 8 arguments reports the count and returns
      // -999.9.
      Assert.AreEqual("Error: 2  args, function requires 8\n-999.9\n", App.Run("Ohms(1,2)"));
    }
  }

  [TestFixture]
  public class VariableTests
  {
    [Test]
    public void VmSetsVariablesAndSwitchesBack()
    {
      // Vm relabels the buttons, so it is clicked again in finally; otherwise later tests would
      // find z and a variable tip in place of EF and Volts.
      App.Click("Vm");
      try
      {
        ToolTip tip = App.Field<ToolTip>("tip");
        Assert.AreEqual("z", Form1.butn[7].ButtonText);
        Assert.AreEqual("Variable a", tip.GetToolTip(Form1.butn[0]));
        App.Clear();
        Form1.tbox[1].Text = "4";
        // With 4 in tbox[1], clicking a stores 4 and shows it, and the later a*2 uses it. With the
        // box empty, the click reports a = ?.
        App.Click("a");
        Assert.AreEqual("4\n", App.Top);
        Assert.AreEqual("8\n", App.Run("a*2"));
        App.Clear();
        App.Click("a");
        Assert.AreEqual("Error: a = ?\n", App.Top);
      }
      finally
      {
        App.Click("Vm");
      }
      Assert.AreEqual("EF", Form1.butn[7].ButtonText);
      Assert.AreEqual("Volts", App.Field<ToolTip>("tip").GetToolTip(Form1.butn[0]));
    }

    [Test]
    public void ListVariablesAndConstants()
    {
      App.Run("y = 3");
      App.Clear();
      App.Click("LV");
      StringAssert.StartsWith("a = ", App.Top);
      StringAssert.Contains("\ny = 3\nz = ", App.Top);
      // Splitting on newline leaves one empty string after the last line, so 8 is the number of
      // lines listed.
      Assert.AreEqual(8, App.Top.Split('\n').Length - 1);
      App.Clear();
      App.Click("LC");
      // LC must give exactly these three lines in this order, at full double precision.
      Assert.AreEqual("_c = 299792458\n_e = 2.71828182845905\n_pi = 3.14159265358979\n", App.Top);
    }
  }
}
