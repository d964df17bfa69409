// Stand-in for the expression parser that Form1 evaluates through: a thin P/Invoke layer
// over Debian's muParser (libmuparser.so.2, muParser 2.3 with its C API), holding only the
// members that Form1 calls. muParser lacks the operators and, or, xor and the function if
// that Form1's math list offers, so this file defines them on its muParser instance.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Eweretta
{
  // A variable that muParser reads and writes through its address: it lives in unmanaged memory.
  public class ParserVariable
  {
    internal IntPtr m_ptr = Parser.mupCreateVar();

    public ParserVariable(double val)
    {
      Value = val;
    }

    public double Value
    {
      get { double[] v = new double[1]; Marshal.Copy(m_ptr, v, 0, 1); return v[0]; }
      set { Marshal.Copy(new double[] { value }, 0, m_ptr, 1); }
    }
  }

  public class Parser
  {
    private const string Lib = "libmuparser.so.2";

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate double Fun1Delegate(double val);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate double Fun2Delegate(double val1, double val2);
    public delegate double MultFunDelegate(double[] args, int size);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate double Fun3Delegate(double val1, double val2, double val3);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate double NativeMultFun(IntPtr args, int size);

    [DllImport(Lib)] private static extern IntPtr mupCreate(int baseType);
    [DllImport(Lib)] private static extern void mupSetExpr(IntPtr h, string expr);
    [DllImport(Lib)] private static extern double mupEval(IntPtr h);
    [DllImport(Lib)] private static extern void mupDefineFun1(IntPtr h, string name, Fun1Delegate fun, int optimize);
    [DllImport(Lib)] private static extern void mupDefineFun3(IntPtr h, string name, Fun3Delegate fun, int optimize);
    [DllImport(Lib)] private static extern void mupDefineMultFun(IntPtr h, string name, NativeMultFun fun, int optimize);
    [DllImport(Lib)] private static extern void mupDefineOprt(IntPtr h, string name, Fun2Delegate fun, int prec, int asct, int optimize);
    [DllImport(Lib)] private static extern void mupDefinePostfixOprt(IntPtr h, string name, Fun1Delegate fun, int optimize);
    [DllImport(Lib)] private static extern void mupDefineVar(IntPtr h, string name, IntPtr var);
    [DllImport(Lib)] private static extern void mupDefineConst(IntPtr h, string name, double val);
    [DllImport(Lib)] private static extern void mupClearConst(IntPtr h);
    [DllImport(Lib)] private static extern int mupGetVarNum(IntPtr h);
    [DllImport(Lib)] private static extern void mupGetVar(IntPtr h, uint i, out IntPtr name, out IntPtr var);
    [DllImport(Lib)] private static extern int mupGetConstNum(IntPtr h);
    [DllImport(Lib)] private static extern void mupGetConst(IntPtr h, uint i, out IntPtr name, out double val);
    [DllImport(Lib)] private static extern int mupError(IntPtr h);
    [DllImport(Lib)] private static extern IntPtr mupGetErrorMsg(IntPtr h);
    [DllImport(Lib)] private static extern IntPtr mupGetErrorToken(IntPtr h);
    [DllImport(Lib)] private static extern int mupGetErrorPos(IntPtr h);
    [DllImport(Lib)] internal static extern IntPtr mupCreateVar();

    private IntPtr m_parser = mupCreate(0);      // 0: muBASETYPE_FLOAT
    private string m_expr = "";
    private List<Delegate> m_keep = new List<Delegate>();   // delegates that native code calls back
    private Dictionary<string, ParserVariable> m_vars = new Dictionary<string, ParserVariable>();

    public Parser()
    {
      DefineOprt("and", delegate(double a, double b) { return (long)a & (long)b; }, 3);
      DefineOprt("or", delegate(double a, double b) { return (long)a | (long)b; }, 3);
      DefineOprt("xor", delegate(double a, double b) { return (long)a ^ (long)b; }, 3);
      Fun3Delegate fif = delegate(double c, double a, double b) { return c != 0 ? a : b; };
      m_keep.Add(fif);
      mupDefineFun3(m_parser, "if", fif, 0);
      Check();
    }

    public void SetExpr(string expr)
    {
      m_expr = expr;
      mupSetExpr(m_parser, expr);
      Check();
    }

    public double Eval()
    {
      double val = mupEval(m_parser);
      Check();
      return val;
    }

    public void DefineFun(string name, Fun1Delegate fun)
    {
      m_keep.Add(fun);
      mupDefineFun1(m_parser, name, fun, 0);
      Check();
    }

    public void DefineFun(string name, MultFunDelegate fun)
    {
      NativeMultFun call = delegate(IntPtr args, int size)
      {
        double[] a = new double[size];
        Marshal.Copy(args, a, 0, size);
        return fun(a, size);
      };
      m_keep.Add(call);
      mupDefineMultFun(m_parser, name, call, 0);
      Check();
    }

    public void DefinePostfixOprt(string name, Fun1Delegate fun)
    {
      m_keep.Add(fun);
      mupDefinePostfixOprt(m_parser, name, fun, 0);
      Check();
    }

    public void DefineOprt(string name, Fun2Delegate fun, int priority)
    {
      m_keep.Add(fun);
      mupDefineOprt(m_parser, name, fun, priority, 0, 0);   // 0: left associative
      Check();
    }

    public void DefineVar(string name, ParserVariable var)
    {
      m_vars[name] = var;
      mupDefineVar(m_parser, name, var.m_ptr);
      Check();
    }

    public void DefineConst(string name, double val)
    {
      mupDefineConst(m_parser, name, val);
      Check();
    }

    public void ClearConst()
    {
      mupClearConst(m_parser);
      Check();
    }

    public Dictionary<string, ParserVariable> GetVar()
    {
      Dictionary<string, ParserVariable> vars = new Dictionary<string, ParserVariable>();
      IntPtr name, var;
      for (int i = 0; i < mupGetVarNum(m_parser); i++)
      {
        mupGetVar(m_parser, (uint)i, out name, out var);
        string s = Marshal.PtrToStringAnsi(name);
        vars[s] = m_vars[s];
      }
      return vars;
    }

    public Dictionary<string, double> GetConst()
    {
      Dictionary<string, double> consts = new Dictionary<string, double>();
      IntPtr name;
      double val;
      for (int i = 0; i < mupGetConstNum(m_parser); i++)
      {
        mupGetConst(m_parser, (uint)i, out name, out val);
        consts[Marshal.PtrToStringAnsi(name)] = val;
      }
      return consts;
    }

    private void Check()
    {
      if (mupError(m_parser) == 0) return;
      throw new ParserException(m_expr, Marshal.PtrToStringAnsi(mupGetErrorMsg(m_parser)),
        mupGetErrorPos(m_parser), Marshal.PtrToStringAnsi(mupGetErrorToken(m_parser)));
    }
  }
}
