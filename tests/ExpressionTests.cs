/*
 * Types expressions into the bottom box through App.Run and checks what the top box shows:
 * results, error reports, base suffixes, units, and the operators and functions of the math list.
 */
using System;
using NUnit.Framework;

namespace Eweretta.Tests
{
  [TestFixture]
  public class ExpressionTests
  {
    [Test]
    public void TypedExpressionShowsItsResult()
    {
      Assert.AreEqual("14\n", App.Run("2+3*4"));
    }

    [Test]
    public void EmptyAndBadExpressionsAreReported()
    {
      Assert.AreEqual("Error: Empty expression\n", App.Run("  "));
      string top = App.Run("1+");
      // A parse error prints a block with the expression, message, token and position, and the
      // position for "1+" is 3.
      StringAssert.StartsWith("  ERROR:\n  Expression:  \"1+\"\n  Message:     \"Unexpected end of expression", top);
      StringAssert.Contains("Token:       \"\"\n  Position:      3\n", top);
    }

    [Test]
    public void NumberBasesAndUnits()
    {
      Assert.AreEqual("256\n", App.Run("FF_x + 1"));
      Assert.AreEqual("5\n", App.Run("101_b"));
      Assert.AreEqual("15\n", App.Run("17_o"));
      Assert.AreEqual("1\n", App.Run("7 % 3"));
      Assert.AreEqual(Math.PI / 2, Convert.ToDouble(App.Run("90_dr")), 1e-6);
      Assert.AreEqual(90, Convert.ToDouble(App.Run("RtoD(DtoR(90))")), 1e-6);
      Assert.AreEqual("ff\n255\n", App.Run("DecH(255)"));
    }

    [Test]
    public void BadDigitsOfABaseAreReported()
    {
      // the conversion's own message, then 0
      StringAssert.EndsWith(".\n0\n", App.Run("19_o"));
      StringAssert.EndsWith(".\n0\n", App.Run("12_b"));
    }

    [Test]
    public void MathListOperatorsAndFunctions()
    {
      // and, or and xor work bit by bit on whole numbers: 5 is 101 and 3 is 011, giving 001, 111
      // and 110.
      Assert.AreEqual("1\n", App.Run("5 and 3"));
      Assert.AreEqual("7\n", App.Run("5 or 3"));
      Assert.AreEqual("6\n", App.Run("5 xor 3"));
      Assert.AreEqual("20\n", App.Run("if(1>2, 10, 20)"));
      // Here ^ is a power, not xor: 2 ^ 3 gives 8.
      Assert.AreEqual("8\n", App.Run("2 ^ 3"));
      Assert.AreEqual("3\n", App.Run("max(1,3,2)"));
    }
  }
}
