/*
 * Main window of a calculator that solves Ohm's-law and AC power quantities, evaluates typed
 * expressions and plots one-variable expressions. InitCntls creates the controls in code and Rewin
 * positions them. tbox[0] is the colored output log written through Dis, tbox[1..8] hold input
 * values and tbox[9] holds the expression. Button clicks go to Solve, which packs the eight inputs
 * into an Ohms(...) call evaluated by m_parser, or to SetV, Run, Graph and the list views. Graph
 * feeds x values through the parser, DrawGraph scales the results to pixel points, and Plot draws
 * them straight onto Pane, with timer1 redrawing and timer2 saving a screen capture.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Globalization;

namespace Eweretta
{

 public class Form1 : System.Windows.Forms.Form
	{

  /// <summary>
  /// SendMessage is used by miDelete_Click to send WM_CLEAR to a text box, which deletes the
  /// current selection without touching the clipboard.
  /// </summary>
  [DllImport("user32.dll", CharSet = CharSet.Auto)]
  private static extern int SendMessage(IntPtr hWnd, int msg, int lParam, int wParam);
  private const int WM_CLEAR = 0x0303;
  /// <summary>
  /// Sizes the tbox array. Index 0 is the output log, 1 to 8 are the value boxes and 9 is the
  /// expression line, as InitCntls and Rewin lay them out.
  /// </summary>
  public static int nbox = 10;             // number of richtextboxes
  /// <summary>
  /// Must equal the length of lab and of both tooltip arrays in SetTips, because InitCntls and
  /// SetTips index them with the same loop bound.
  /// </summary>
  public static int nbut = 23;             // number of buttons
	
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Timer timer1;
	private System.Windows.Forms.GroupBox groupBox1;
  private System.Windows.Forms.SaveFileDialog saveFileDialog1;  
  private System.Windows.Forms.Timer timer2;

  private Parser m_parser;
  /// <summary>
  /// E through EFF hold the eight electrical quantities read by GetAllVals. -1 means the box was
  /// empty or unreadable, and Solve sets the one being solved to sel.
  /// </summary>
  private double E;
  private double I;
  private double R;
  private double W;
  private double PF;
  private double VA;
  private double HP;
  private double EFF;
  /// <summary>
  /// 1 when the Drag menu item is checked, which lets a left-drag on tbox[0] export its text as a
  /// file.
  /// </summary>
  private int dragf;
  /// <summary>
  /// Area around the last mouse-down on tbox[0]; a drag starts only once the pointer leaves it.
  /// </summary>
  public Rectangle dragBox;
  public Pen Zpen;
  public Pen Lpenx;
  public Pen Lpeny;
  public Pen Gpen;
  /// <summary>
  /// Vertical pixel of the middle horizontal line, set to half the plot height by DrawGraph.
  /// </summary>
  public int Zline;
  /// <summary>
  /// Pixel positions of the plotted points, filled by DrawGraph and kept so Plot can redraw without
  /// evaluating again. A Y of -999 marks a point that is left out.
  /// </summary>
  public Point[] PT;
  public int Pwidth;
  public int Pheight;
  /// <summary>
  /// Border in pixels, the label font height plus two, subtracted from the pane size so the labels
  /// fit.
  /// </summary>
  public int Pbor;
  /// <summary>
  /// Drawing surface from CreateGraphics on Pane. What is drawn on it is not stored in the control
  /// and vanishes when the pane repaints, which is why timer1 calls Plot again.
  /// </summary>
  public Graphics GR;
  private Font Lfont;
  private SolidBrush Lbrushy;
  private SolidBrush Lbrushx;
  /// <summary>
  /// Text label for each plotted point: the y value with three decimals.
  /// </summary>
  public string[] Lpts;
  private ToolTip tip;

	private void InitializeComponent()
	{
   
   this.components = new System.ComponentModel.Container();
   System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
   this.timer1 = new System.Windows.Forms.Timer(this.components);
   this.groupBox1 = new System.Windows.Forms.GroupBox();
   this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
   this.timer2 = new System.Windows.Forms.Timer(this.components);
   this.SuspendLayout();
   // 
   // timer1
   // 
   this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
   // 
   // groupBox1
   // 
   this.groupBox1.BackColor = System.Drawing.Color.FromArgb(255, 192, 128);
   this.groupBox1.ForeColor = System.Drawing.Color.LightYellow;
   this.groupBox1.Location = new System.Drawing.Point(27, 184);
   this.groupBox1.Name = "groupBox1";
   this.groupBox1.Size = new System.Drawing.Size(327, 10);
   this.groupBox1.TabIndex = 0;
   this.groupBox1.TabStop = false;
   // 
   // timer2
   // 
   this.timer2.Interval = 200;
   this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
   // 
   // Form1
   // 
   this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
   this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
   this.ClientSize = new System.Drawing.Size(482, 655);
   this.Controls.Add(this.groupBox1);
   this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
   this.Name = "Form1";
   this.Text = "Eweretta 1.0";
   this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
   this.Load += new System.EventHandler(this.Form1_Load);
   this.ResizeEnd += new System.EventHandler(this.Form1_ResizeEnd);
   this.ResumeLayout(false);

	}

	
	// Globals ---------------------------------------------------------------------------
  public static RichTextBox[] tbox = new RichTextBox[nbox];
	/// <summary>
	/// Black picture box for the graph. It shares position and size with tbox[0] and the list
	/// views, and Screen decides which one is visible.
	/// </summary>
	public static PictureBox Pane = new PictureBox();
	/// <summary>
	/// List of user functions, shown when Scrn is 1.
	/// </summary>
	public static ListView Lview = new ListView();	
  /// <summary>
  /// List of built-in electrical and math functions, filled by FncE and FncI and shown when Scrn is
  /// 3.
  /// </summary>
  public static ListView Bview = new ListView();
	public static ColumnHeader cheader1 = new ColumnHeader();
	public static ColumnHeader cheader2 = new ColumnHeader();
  public static ColumnHeader bheader1 = new ColumnHeader();
	public static ColumnHeader bheader2 = new ColumnHeader();
  /// <summary>
  /// One button per entry of lab; ButtonClick shows what each index does.
  /// </summary>
  public static VistaButton[] butn = new VistaButton[nbut]; 
  /// <summary>
  /// DC, single-phase and three-phase selectors, which set AC in RbClick.
  /// </summary>
  public static RadioButton[] rb = new RadioButton[3];  
  /// <summary>
  /// Busy indicator that Blinker switches between green and red while a graph is drawn.
  /// </summary>
  public static Label Led = new Label();


// --------------------------------------------------------------------
 
  CRkey Rkey = new CRkey();

  /// <summary>
  /// Formula or reason text set by Ohms and OhmsOK and printed by Solve after each solve.
  /// </summary>
  string cexpr = "";

  /// <summary>
  /// Graph range and step. Graph copies them into locals when it starts, so changes take effect on
  /// the next graph.
  /// </summary>
  public static double Xmin = 0.00;
  public static double Xmax = 320.00;
  public static double Xint = 10.00;
  /// <summary>
  /// Labpts turns per-point value labels on. Labint is the stride, so 4 puts a label on every
  /// fourth point.
  /// </summary>
  public static bool Labpts = true;
  public static bool Grid = true;
  public static int Labint = 4;
  /// <summary>
  /// Points with y outside this range are dropped from the plot, leaving a gap.
  /// </summary>
  public static double Ymin = -100.0;
  public static double Ymax =  100.0;
  /// <summary>
  /// True while the Register button should show. A permanent key found in Form1_Load or entered in
  /// Register sets it false.
  /// </summary>
  bool reg = true;
  /// <summary>
  /// Returned by Ohms and HexD to signal failure; Solve and WhParse compare results against it.
  /// </summary>
  Double err = -999.9;
  /// <summary>
  /// Marker for the unknown quantity. Solve stores it in the field being solved, and Ohms and
  /// OhmsOK look for the argument equal to it.
  /// </summary>
  Double sel = -99.1;
  /// <summary>
  /// Holds the last evaluation result from Run, SetV, Solve, Vars and Setvar.
  /// </summary>
  ParserVariable m_ans = new ParserVariable(0d);
  /// <summary>
  /// 1 when word wrap is on for tbox[0]; ShowMenu uses it to set the check on the WordWrap item.
  /// </summary>
  int wordwrap = 1;
  public string dpath = "";
  FontDialog fontDialog1 = new FontDialog();
  /// <summary>
  /// Start position of the next Find search in tbox[0].
  /// </summary>
  int fndx = 0;
    /// <summary>
    /// Button captions. The first eight double as the quantity names that GetAllVals passes to
    /// GetVal.
    /// </summary>
    public string[] lab = {"E","I","R","W","PF","VA","HP","EF","LV","LC","LE",
  "LM","LU","Sv", "Clr", "Vm","Graph","Pref", "Help","Size","Close", "S1", "Reg"};
  /// <summary>
  /// 1 means the first eight buttons solve electrical quantities, 2 means they assign parser
  /// variables a to z; button 15 toggles it.
  /// </summary>
  public int mode = 1;
  /// <summary>
  /// Captions for the first eight buttons in mode 2, in the same order as the variables they set.
  /// </summary>
  public string[] lab2 = {"a","b","c","d","e","x","y","z"};
  public string[] labrb = {"DC","AC1","AC3"};
  /// <summary>
  /// Storage bound to parser variables a..z in InitParser, so values assigned by expressions
  /// persist between evaluations.
  /// </summary>
  ParserVariable m_a = new ParserVariable(0d);
  ParserVariable m_b = new ParserVariable(0d);
  ParserVariable m_c = new ParserVariable(0d);
  ParserVariable m_d = new ParserVariable(0d);
  ParserVariable m_e = new ParserVariable(0d);
  ParserVariable m_x = new ParserVariable(0d);
  ParserVariable m_y = new ParserVariable(0d);
  ParserVariable m_z = new ParserVariable(0d);
  /// <summary>
  /// Three axis labels each for y and x (minimum, midpoint, maximum), built in DrawGraph and drawn
  /// by Plot.
  /// </summary>
  public string[] Laby = new string[3];
  public string[] Labx = new string[3];

  /// <summary>
  /// Builds the designer parts, then the parser, then the controls; any exception shows its stack
  /// trace and closes the window. InitParser must come before anything that calls Dis, because it
  /// creates History.
  /// </summary>
  public Form1 ()
		{
    try
    {
     InitializeComponent();
     InitParser();
     InitCntls();
    }
    catch(Exception Ex)
    {
      string st = Ex.StackTrace;      
      MessageBox.Show(st);
      this.Close();
    }
    
     
    }//form1

/// <summary>
/// Sets up the expression parser: user functions, postfix base conversions, the % operator,
/// variables a..z and constants. The _x hex suffix is not defined here; WhParse rewrites it before
/// parsing. Parser errors are reported through DumpException.
/// </summary>
private void InitParser() 
{

 try
 {
  m_parser = new Parser();
  
  // Dis and GetVal both add to this list, so it must exist before either runs.
  History = new List<string>();

  // Ohms takes a variable number of arguments and checks for eight itself.
  m_parser.DefineFun( "Ohms", new Parser.MultFunDelegate(Ohms));  
  /* Convert Decimal to Hex */
  m_parser.DefineFun("DecH", new Parser.Fun1Delegate(DecH));
  /* Convert deg to radians */
  m_parser.DefineFun( "DtoR", new Parser.Fun1Delegate(DtoR));  
  /* Convert radians to degrees */
  m_parser.DefineFun( "RtoD", new Parser.Fun1Delegate(RtoD));  
    /* Octal to decimal  */
  m_parser.DefinePostfixOprt( "_o", new Parser.Fun1Delegate(Oct));    
   /* Bin to decimal  */
  m_parser.DefinePostfixOprt( "_b", new Parser.Fun1Delegate(Bin));   
  /* Degrees to radians */
  m_parser.DefinePostfixOprt( "_dr", new Parser.Fun1Delegate(DtoR));    
   /* Radians to degrees */
  m_parser.DefinePostfixOprt( "_rd", new Parser.Fun1Delegate(RtoD));    

  // % maps to Mod, with the priority value 2 passed to the parser.
  m_parser.DefineOprt("%", new Parser.Fun2Delegate(Mod), 2);

  /* Declare some variables */
  m_parser.DefineVar( "a", m_a );
  m_parser.DefineVar( "b", m_b );
  m_parser.DefineVar( "c", m_c );
  m_parser.DefineVar( "d", m_d );
  m_parser.DefineVar( "e", m_e );
  m_parser.DefineVar( "x", m_x );
  m_parser.DefineVar( "y", m_y ); 
  m_parser.DefineVar( "z", m_z );

  SetCnsts();

 } 
 catch (ParserException Ex) 
 {
   DumpException(Ex);
 }
}

/// <summary>
/// Clears the constants before defining them, so a repeat call does not define _e, _pi and _c
/// twice.
/// </summary>
private void SetCnsts()
{
 try
 {
   m_parser.ClearConst();
   m_parser.DefineConst("_e",  2.71828182845904523536);
   m_parser.DefineConst("_pi",  3.14159265358979323846);
   m_parser.DefineConst("_c", 299792458.0);	//velocity of light in vacuum, m/s
 }
 catch (ParserException Ex) 
 {
   DumpException(Ex);
 }
}

/// <summary>
/// Creates the dynamic controls, all hidden; Rewin gives them size and position and makes them
/// visible.
/// </summary>
private void InitCntls() 
{
/* Color of panes, must go somewhere, let it be here .. */
	Lview.Columns.AddRange(new ColumnHeader[]{cheader1,cheader2});
	cheader1.Text	= "User Functions";
	cheader2.Text = "Remarks";
	Lview.Name = "Lview";
  Lview.BackColor = Color.FromArgb(255, 255, 192);
  Lview.FullRowSelect = true;
  Lview.View = System.Windows.Forms.View.Details;
	Lview.UseCompatibleStateImageBehavior = false;
  Lview.TabIndex = 0;
  Lview.GridLines = true;
  Lview.MouseClick += new MouseEventHandler(Lview_MouseClick);
  Lview.MouseDoubleClick +=new MouseEventHandler(Lview_MouseDoubleClick);
  this.Controls.Add(Lview);
	Lview.Visible = false;

  Bview.Columns.AddRange(new ColumnHeader[]{bheader1,bheader2});
	bheader1.Text	= "Math Functions";
	bheader2.Text = "Remarks";
  Bview.Name = "Bview";
  Bview.BackColor = Color.FromArgb(255, 255, 192);
  Bview.FullRowSelect = true;
  Bview.View = System.Windows.Forms.View.Details;
	Bview.UseCompatibleStateImageBehavior = false;
  Bview.TabIndex = 0;
  Bview.GridLines = true;     
  Bview.MouseClick += new MouseEventHandler(Bview_MouseClick);
  Bview.MouseDoubleClick +=new MouseEventHandler(Bview_MouseDoubleClick);  
  this.Controls.Add(Bview);
	Bview.Visible = false;

  Pane.BackColor = System.Drawing.Color.Black;
  Pane.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
  Pane.Visible = false;
  Pane.MouseClick += new MouseEventHandler(this.Pane_MouseClick);
  this.Controls.Add(Pane);

	for(int i=0; i<nbox; i++)
	 	{
      tbox[i] = new RichTextBox();
      tbox[i].BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      tbox[i].BackColor = Color.FromArgb(255, 255, 225);   
      this.Controls.Add(tbox[i]);
			tbox[i].Visible = false;  			
		}
		// The output box is read-only. Text reaches it through Dis and AppendText, and file drags
		// start from it.
		tbox[0].ReadOnly = true;  
		tbox[0].MouseDown += new MouseEventHandler(box0_MouseDown);	
		tbox[0].MouseMove += new MouseEventHandler(box0_MouseMove);
		tbox[0].AllowDrop = true;		// drag/drop txt to box 0;
		tbox[0].DragDrop += new DragEventHandler (DragDrop);
		tbox[0].DragEnter += new DragEventHandler(DragEnter);	

		// Expression line: a right-click opens the edit menu and Enter runs the expression.
		tbox[9].MouseDown += new MouseEventHandler(box9_MouseDown);  
    tbox[9].KeyUp += new KeyEventHandler(box9_KeyUp);  
		// Kept to one line; box9_KeyUp treats Enter as the run command.
		tbox[9].Multiline = false;
    
    for(int i=0; i<nbut; i++)
    {
    	// Every button shares ButtonClick, which tells them apart by reference.
    	butn[i] = new VistaButton();
    	butn[i].ButtonText = lab[i];
    	this.Controls.Add(butn[i]);
     	butn[i].Click += new System.EventHandler(this.ButtonClick);
    	butn[i].Visible = false;	
    }
    for(int i=0; i<3; i++)
    {
      rb[i] = new RadioButton();
      rb[i].Text = labrb[i];
      rb[i].CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
      rb[i].Click += new System.EventHandler(this.RbClick); 
      rb[i].Visible = false;
      rb[i].UseVisualStyleBackColor = true; // only important for Vista (XP+)
      this.Controls.Add(rb[i]);
    }

        
    Led.Font = new Font("Microsoft Sans Serif", 24F);
    Led.Text = "*";
    Led.ForeColor = Color.Green;        
    this.Controls.Add(Led);

    // Setting Checked in code raises no Click, so AC stays 0 until the user clicks a radio button;
    // RbClick then sets -1, 1 or 3.
    AC = 0;     
    rb[0].Checked = true;     
		
}//InitCntls


/// <summary>
/// Rebuilds all tooltips for the current mode. The tip arrays hold one entry per button in butn
/// order, so index i describes butn[i]. ButtonClick calls this after toggling mode, and Form1_Load
/// calls it once at start.
/// </summary>
private void SetTips()
{
   string[] Main = {"Volts","Current","Resistance","Power (Watts)","Power Factor","Volt Amperes","Horsepower","Efficiency",
   "List Variables","List Constants","List Electrical Functions","List Math Functions",
   "List User Functions","Save User Function","Clear all","Run (solve) function","Graph function",
   "Set Graph Preferences","Invoke Help","Default Size","Close Eweretta", "Show screens", "Register this program"};
   string[] Math = {"Variable a","Variable b","Variable c","Variable d","Variable e","Variable x","Variable y","Variable z",
   "List Variables","List Constants","List Electrical Functions","List Math Functions",
   "List User Functions","Save User Function","Clear all","Run (solve) function","Graph function",
   "Set Graph Preferences","Invoke Help","Default Size","Close Eweretta","Show screens", "Register this program"};
   string[] rbtips = {"Direct Current","Single Phase AC","Three Phase AC"};
   string ledtip = "Busy Indicator";
  
// Drops the previous ToolTip's tips before a new one replaces it.
if(tip!=null) tip.RemoveAll();

tip = new ToolTip();
tip.AutoPopDelay = 7000;	//Default == 5000
tip.InitialDelay = 1000;	//Default == 500  Time before first.
tip.ReshowDelay = 500;		//Default == 100  Time before subsequent.
tip.ShowAlways = true;

 try  
  {
   if(mode == 1) 
    {
    for(int i=0; i<nbut; i++)
     {
      tip.SetToolTip(butn[i],Main[i]);
     }
    }
  if(mode == 2) 
    {
    for(int i=0; i<nbut; i++)
     {
      tip.SetToolTip(butn[i],Math[i]);
     }
    }
  for(int i=0; i<3; i++)
    {
      tip.SetToolTip(rb[i],rbtips[i]);
    }
   tip.SetToolTip(Led,ledtip);     
    
    
  }  
  catch{ }


  
}

/// <summary>
/// Runs on Bread. It swaps Led between green and red every 300 ms until Blink turns false, which
/// Plot and Clear do, then leaves it green.
/// </summary>
private void Blinker()
  {
    while(Blink)
     {
      if(Led.ForeColor == Color.Green) Led.ForeColor = Color.Red;
      else Led.ForeColor = Color.Green;
      Thread.Sleep(300);
     } 
    Led.ForeColor = Color.Green; 
    Bread.Abort();   
  }

private bool GotHelp = false;

/// <summary>
/// Sizes and places every control from the window size; siz false first resets the window to 500 by
/// 700. At that size bwid is 8, gutrs 4, maxwid 468, bht 233, butwid (468-32)/8 = 54 and butht 41.
/// </summary>
public void Rewin(bool siz)
{
 // Main interface creation

 int b1,b,butwid,butht; 
 
 if(!siz)
  {
   Width = 500;
   Height = 700;
  }

 int bwid = 8;
 int gutrs = bwid/2;
 int maxwid = Width-(bwid*4);
 // The top third of the window goes to the shared display area holding tbox[0], the list views and
 // Pane.
 int bht = Height/3;
 Point pt = new Point(bwid,bwid);
    
 tbox[0].Width = maxwid;
 tbox[0].Height = bht;
 tbox[0].Location = pt;
 tbox[0].Visible = true;
 Lview.Location = pt;
 Lview.Width = maxwid;
 Lview.Height = bht;
 cheader1.Width = maxwid/2;
 cheader2.Width = maxwid/2;

 Bview.Location = pt;
 Bview.Width = maxwid;
 Bview.Height = bht;
 bheader1.Width = (maxwid/4) + (bwid*2);
 bheader2.Width = maxwid-(bheader1.Width+bwid+bwid);

 Pane.Location = pt;
 Pane.Width = maxwid;
 Pane.Height = bht;

 b1 = bht + (bwid*6);
 b = bht + (gutrs*3);
 // Eight columns of buttons, each with a gutter.
 butwid = (maxwid-(8*gutrs))/8;
 butht = (int)(butwid/1.3f);
       
 int x = bwid;
 pt.X = x;
 pt.Y = b;
 for(int i=0; i<3; i++)
 {
  rb[i].Width = butwid+gutrs+butwid/3;
  rb[i].Height = (bwid*4)+gutrs;
  pt.X = x;
  pt.Y = b;
  rb[i].Location = pt;
  x += (butwid+(bwid*4));
  rb[i].Visible = true;
 }

  b = bht + bwid;
  x += butwid/3;
  
  pt.X = x;
  pt.Y = b+bwid;
  Led.Location = pt;
  Led.Visible = true;

  x = bwid;
  butn[21].Width = butwid;
  butn[21].Height = butht;
  pt.X = x+((butwid+gutrs)*7);
  pt.Y = b+bwid;
  butn[21].Location = pt;
  butn[21].Visible = true;
  
  x = bwid;
  butn[22].Width = butwid;
  butn[22].Height = butht;
  pt.X = x+((butwid+(gutrs*3))*5);
  pt.Y = b+bwid;
  butn[22].Location = pt;
  if(!reg)  butn[22].Visible = false;
  else butn[22].Visible = true; 
 
  // The rows below start under the S1 button: value boxes 1-8, quantity buttons 0-7, the thin
  // group box, the expression box, list buttons 8-15, then the wider buttons 16-20.
  b1 = pt.Y+butn[21].Height + bwid;
  
  x = bwid;
  for(int i=1; i<9; i++)
  {
      tbox[i].Width = butwid;
      tbox[i].Height = butht;
      pt.X = x;
      pt.Y = b1;
      tbox[i].Location = pt;
      x += butwid+gutrs;
      tbox[i].Visible = true;
  }
   
  x = bwid;
  b1 += butht+gutrs;
  
  for(int i=0; i<8; i++)
  {
   butn[i].Width = butwid;
   butn[i].Height = butht;
   pt.X = x;
   pt.Y = b1;
   butn[i].Location = pt;
   x += butwid+gutrs;
   butn[i].Visible = true;   
  }
  
   x = bwid;
   b1 += butht+(gutrs*3);
   pt.X = x;
   pt.Y = b1;
   groupBox1.Width = maxwid;
   groupBox1.Location = pt;
  
   x = bwid;
   b1 += butht;
   tbox[9].Width = maxwid;
   tbox[9].Height = butht+gutrs;
   pt.X = x;
   pt.Y = b1;
   tbox[9].Location = pt;
   tbox[9].Visible = true;
   
   x = bwid;
   b1 += butht+gutrs*4;
   
   for(int i=8; i<16; i++)
   {
    butn[i].Width = butwid;
    butn[i].Height = butht;
    pt.X = x;
    pt.Y = b1;
    butn[i].Location = pt;
    x += butwid+gutrs;
    butn[i].Visible = true;    
   }
   
   x = bwid;
   b1 += butht+(gutrs*8);
   // The last row has five buttons, each half again as wide: 54 becomes 81 at the default size.
   butwid = butwid+(butwid/2);

   for(int i=16; i<21; i++)
   {
    butn[i].Width = butwid;
    butn[i].Height = butht;
    pt.X = x;
    pt.Y = b1;
    butn[i].Location = pt;
    x += butwid+gutrs;
    butn[i].Visible = true;    
   }
}//rewin


Thread Tread;
Thread Bread;
ThreadStart Tstart;
ThreadStart Bstart;
public bool Blink = false;
public int Scrn = 0;
public int Ndx = 0;

/// <summary>
/// Builds a new context menu for the box chosen by Ndx each time it opens. WordWrap, Drag and Find
/// appear only for the output box, and their check marks follow wordwrap and dragf.
/// </summary>
public void ShowMenu(Control control, Point pt)
{
 // Focus goes to the box first so the menu actions act on it.
 tbox[Ndx].Focus();
 ContextMenu cm = new ContextMenu();       
 control.ContextMenu = cm;  
 MenuItem Undo = new MenuItem();
 MenuItem Select = new MenuItem();
 MenuItem Delete = new MenuItem();
 MenuItem Copy = new MenuItem();
 MenuItem Cut = new MenuItem();
 MenuItem Paste = new MenuItem();
 MenuItem Toggle = new MenuItem();
 MenuItem Find = new MenuItem();
 MenuItem Font = new MenuItem();
 MenuItem DRAG = new MenuItem();
 MenuItem Sep1 = new MenuItem();
 MenuItem Sep2 = new MenuItem();
  
 Undo.Text = "&Undo";
 Sep2.Text = "-";
 Toggle.Text = "&WordWrap";
 Select.Text = "&Select All";
 Delete.Text = "&Delete";
 Copy.Text = "&Copy";
 Cut.Text = "&Cut";
 Paste.Text = "&Paste";
 Sep1.Text = "-";
 DRAG.Text = "Drag";
 Font.Text = "Font";
 Find.Text = "&Find";
 
 
 cm.MenuItems.Add(Undo);
 Undo.Click+= new EventHandler(miUndo_Click);
 
 cm.MenuItems.Add(Sep2);
 if(Ndx == 0)
 {
  cm.MenuItems.Add(Toggle);
  Toggle.Click += new EventHandler(miWrap_Click);
 }
 cm.MenuItems.Add(Select); 
 Select.Click+= new EventHandler(miSelectAll_Click);
 cm.MenuItems.Add(Delete);
 Delete.Click+= new EventHandler(miDelete_Click);
 cm.MenuItems.Add(Copy);
 Copy.Click+= new EventHandler(miCopy_Click);
 cm.MenuItems.Add(Cut);
 Cut.Click+= new EventHandler(miCut_Click);
 cm.MenuItems.Add(Paste);
 Paste.Click+= new EventHandler(miPaste_Click);
 
 cm.MenuItems.Add(Sep1);
 
 if(Ndx == 0)
 {
  cm.MenuItems.Add(DRAG);
  DRAG.Click+= new EventHandler(miDrag_Click);
 }
 cm.MenuItems.Add(Font);
 Font.Click+= new EventHandler(miFont_Click);
 
 if(Ndx == 0)
 {
  cm.MenuItems.Add(Find);
  Find.Click+= new EventHandler(miFind_Click);
 }
 
 // Toggle and DRAG exist even when they are not added to the menu, so these lines run for either
 // box.
 if(wordwrap == 1) Toggle.Checked = true;
 else Toggle.Checked = false;

 if(dragf == 1) DRAG.Checked = true;
 else DRAG.Checked = false;

}//ShowMenu
 
private void miUndo_Click(Object sender, EventArgs e)
{
 if(tbox[Ndx].CanUndo) tbox[Ndx].Undo();
}

/// <summary>
/// Flips word wrap on the current box and records the state in wordwrap for the next menu.
/// </summary>
private void miWrap_Click(Object sender, EventArgs e)
{
     MenuItem MI = (MenuItem)sender;
     if(MI.Checked)
     { 
     wordwrap = 0;
     tbox[Ndx].WordWrap = false; 
     MI.Checked = false; 
     }
     else
     { 
     wordwrap = 1; 
     tbox[Ndx].WordWrap = true; 
     MI.Checked = true; 
     }
}

private void miSelectAll_Click(Object sender, EventArgs e)
{
 tbox[Ndx].SelectAll();
}

private void miDelete_Click(Object sender, EventArgs e)
{ 
 // Skipped when nothing is selected.
 if(tbox[Ndx].SelectionLength>0) SendMessage(tbox[Ndx].Handle, WM_CLEAR, 0, 0);
}
  
private void miCopy_Click(Object sender, EventArgs e)
{
 tbox[Ndx].Copy();
}

private void miCut_Click(Object sender, EventArgs e)
{
 if(tbox[Ndx].SelectionLength>0) tbox[Ndx].Cut();
}

private void miPaste_Click(Object sender, EventArgs e)
{ 
 tbox[Ndx].Paste();
}

/// <summary>
/// Turns file dragging from tbox[0] on or off.
/// </summary>
private void miDrag_Click(Object sender, EventArgs e)
{
    MenuItem MI = (MenuItem)sender;
    if(MI.Checked)
   {
    dragf = 0;
    MI.Checked = false;
   }
    else 
   {
    dragf = 1;
    MI.Checked = true;
   }
}

private void miFont_Click(Object sender, EventArgs e)
{
  
  // The same dialog is reused, so it opens with the last font chosen.
  if(fontDialog1.ShowDialog() == DialogResult.OK)
  {
   tbox[Ndx].Font = fontDialog1.Font;
  }
}

/// <summary>
/// Copies the selected text into the expression line and searches for its next occurrence.
/// </summary>
private void miFind_Click(Object sender, EventArgs e)
{
 string txt = tbox[0].SelectedText;
 tbox[9].Text = txt;
 Find(txt);
}



    /// <summary>
    /// Searches tbox[0] from fndx. On a hit, fndx moves one past the match start so the next call
    /// finds the following occurrence; on a miss it goes back to 0 so the search wraps. For "ab"
    /// found at 5, the next search starts at 6.
    /// </summary>
    private void Find(string txt)
    {
 if (txt == "") return;
 tbox[0].Focus();
 fndx=tbox[0].Find(txt,fndx,RichTextBoxFinds.None);

 if(fndx == -1) 
 {
   fndx = 0;
   return;
 }

 fndx++;

 return;
}
    
private void box9_MouseDown(Object sender, MouseEventArgs e)
    {
 Ndx=9;
    if (e.Button == MouseButtons.Right) ShowMenu((Control)sender,new Point(e.X, e.Y));
    }

    /// <summary>
    /// Enter switches the display to the output log before evaluating, so the result shows.
    /// </summary>
    private void box9_KeyUp(Object sender, KeyEventArgs e)
    {
    if(e.KeyCode != Keys.Return) return;
    Scrn = 0;
    Screen(false);
    Run();
    }

    

    
/// <summary>
/// With the left button and dragging on, writes the whole output text to a new temp file, deletes
/// the file from the previous click, and records a drag-size box around the pointer. The drag
/// itself starts in box0_MouseMove.
/// </summary>
private void box0_MouseDown(Object sender, MouseEventArgs e)
    {            
    Ndx=0;
    if (e.Button == MouseButtons.Right) 
    {
     ShowMenu((Control)sender,new Point(e.X, e.Y));
     return;
    }
    if (dragf==0) return;
    
    Size dragSize = SystemInformation.DragSize;
  try
   {
    dragBox = new Rectangle(new Point(e.X-(dragSize.Width/2),e.Y-(dragSize.Height/2)),dragSize);
    if (File.Exists(dpath))  File.Delete(dpath);   // the file of the last click
    // GetTempFileName creates an empty file, which is deleted before writing.
    dpath = Path.GetTempFileName();
    if (File.Exists(dpath))  File.Delete(dpath);
    this.Wfile(dpath);
   }
	 catch(System.Exception ex)
   {
   MessageBox.Show(ex.Message);
   }
    }

private void box0_MouseMove(Object sender, MouseEventArgs e)
    {
    // A drag starts only when dragging is on, the left button is held and the pointer has left
    // dragBox, so plain clicks and small moves do not drag.
    if (dragf==0 || e.Button != MouseButtons.Left || dragBox.Contains(e.X, e.Y)) return;
    tbox[0].DoDragDrop(new DataObject(DataFormats.FileDrop, new string[] {dpath}), DragDropEffects.Copy);
    }

		/// <summary>
		/// Takes the first dropped file if its path contains .txt and pastes its text into tbox[0]
		/// through the clipboard, replacing what the clipboard held. Errors are ignored.
		/// </summary>
		private void DragDrop(Object sender, DragEventArgs e)
		{ 
			try
      {
      Array S = (Array)e.Data.GetData(DataFormats.FileDrop);
    
      if(S != null)
      {
        string npath = S.GetValue(0).ToString();
        // The test is on the path text and matches ".txt" anywhere in it.
        if(npath.LastIndexOf(".txt") == -1) return;

        string msg = Rfile(npath);
        // For an empty or unreadable file nothing is pasted.
        if(msg == "") return;

        Clipboard.SetText(msg);
        tbox[0].Paste();       
      }
			}
			catch
			{
			}
		}

    private void DragEnter(Object sender, DragEventArgs e)
		{
			if(e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					const byte CTRL= 8;   
					// Bit 8 of KeyState is the Ctrl key in the drag-and-drop key state flags.
					if ((e.KeyState & CTRL) == CTRL )
					{
						// Ctrl was pressed. Return DragDropEffects.Copy
						e.Effect = DragDropEffects.Copy;
					}
					else
					{
						// Return move.
						e.Effect = DragDropEffects.Move;
					}

				}
                else e.Effect = DragDropEffects.None;
		}
  

/// <summary>
/// Writes the tbox[0] text to fnam and returns "ok" or "Error".
/// </summary>
string Wfile(string fnam)
{
 string msg = "ok";
 string txt = tbox[0].Text;    
 // RichTextBox text uses bare \n line ends; they become \r\n for the file.
 txt = txt.Replace("\n","\r\n");

    try
    {
      using(StreamWriter SW = new StreamWriter(fnam))
      {
      SW.Write(txt);
      }  
      return msg;    
    }
    catch
    {
     return "Error";
    }

}

/// <summary>
/// Returns the whole file, or "" if it cannot be read.
/// </summary>
string Rfile(string fnam)
{
 string dta = "";
 try
   {
     using(StreamReader SR = new StreamReader(fnam))
     {
       while (!SR.EndOfStream)
       {
       dta = SR.ReadToEnd();
       }
     }  

     return dta;
   } 
   catch
   {
    return dta; 
   } 
}


/// <summary>
/// Parser function behind Solve. Args are E, I, R, W, PF, VA, HP, EFF in that order, and the
/// unknown one equals sel. It finds the first block for the unknown, then the first formula whose
/// inputs are present, sets cexpr to it and returns the result, or else err. Example: E=sel, I=2,
/// R=5 gives 10 and "E = I*R".
/// </summary>
public double Ohms(double[] Args, int Size)
{

 string em;
 em = "Error: ";
 em += Size.ToString();
 em += "  args, function requires 8";
 
 if(Size !=  8)
  {
   Dis(em,Color.Red); 
   return err;
  }

Double E = Args[0];
Double I = Args[1];
Double R = Args[2];
Double W = Args[3];
Double PF = Args[4];
Double VA = Args[5];
Double HP = Args[6];
Double EFF = Args[7];

// 1.732 approximates the square root of 3, used for three-phase power; in other modes the factor
// is 1.
Double root3 = 1.0;

if(AC == 3.0) root3 = 1.732; 
  
 // Rejects the call, with the reason in cexpr, when the inputs for the unknown are missing.
 if(!OhmsOK(E,I,R,W,PF,VA,HP,EFF)) return err;
 

// E
if(E==sel)
    {   
      if(I>=0 && R>=0) 
      {
        E=I*R;
        cexpr = "E = I*R";
        return E;
      }
      if(W>=0 && I>0) 
      {
        E=W/I;
        cexpr = "E = W/I";
        return E;
      }
      if(W>=0 && R>=0) 
      {
        E=Math.Sqrt(W*R);
        cexpr = "E = sqrt(W*R)";
        return E;
      }
    }
    
  // I
if(I==sel)
    {
   if(E>=0 && R>0) 
        {
         I=E/R;
         cexpr = "I = E/R";
         return I;
       }
      if(W>=0 && E>0) 
      {
        I=W/E;
        cexpr = "I = W/E";
        return I;
      }
      if(W>=0 && R>0) 
      {
        I=Math.Sqrt(W/R);
        cexpr = "I = sqrt(W/R)";
        return I;  
      }
    }
 
    // R
 if(R==sel)
    { 
       if(E>=0 && I>0) 
        {
         R = E/I;   
         cexpr = "R = E/I"; 
         return R;
        }
       if(W>=0 && I>0) 
       {
        R = W/(I*I);   
        cexpr = "R = W/I*I"; 
        return R;
       }
       if(E>=0 && W>0) 
       {
        R= (E*E)/W;  
        cexpr = "R = (E*E)/W"; 
        return R; 
        } 
    }  

     // W
 if(W==sel)
    { 
       if(E>=0 && R>0) 
        {
         W = (E*E)/R; 
         cexpr = "W = (E*E)/R"; 
         return W;   
        }
       if(R>=0 && I>=0) 
       {
        W = R*(I*I);  
        cexpr = "W = R*(I*I)"; 
        return W;    
       }
       if(E>=0 && I>=0) 
       {
        W=E*I; 
        cexpr = "W = E*I"; 
        return W;  
       }
    }  

// pf   
     if(AC>0 && PF==sel)
    { 
       // PF is W divided by apparent power. With W=1500, E=240, I=10 in three phase:
       // 1500/(240*10*1.732) is about 0.361.
       if(E>=0 && I>0) 
        {
         PF = W / (E*I*root3); 
         cexpr = "PF = W / (E*I"+root3.ToString()+")";
         return PF;   
        }
       if(R>=0 && I>0) 
       {
        PF = W / (I*R*I*root3);   
        cexpr = "PF = W / (I*R*I *"+root3.ToString()+")"; 
        return PF;
       }
    }  
// va   
     if(AC > 0 && VA==sel)
    { 
       if(E>0 && I>0) 
        {
         VA = E*I*root3; 
         cexpr = "VA = E*I*"+root3.ToString();
         return VA;  
        }
       if(R>0 && I>0) 
       {
        VA = I*R*I*root3;
        cexpr = "VA = I*R*I*"+root3.ToString();   
        return VA;  
       }
    }  
// HP   
     if(AC>0 && HP==sel && EFF>0 && PF>0)
    { 
       // Uses 746 watts per horsepower. With E=240, I=10, EFF=0.9, PF=0.8 in single phase:
       // 240*10*0.9*0.8/746 is about 2.32 hp.
       if(E>0 && I>0) 
        {
         HP = E*I*EFF*PF*root3/746; 
         cexpr = "HP = (EI * EFF * PF *"+root3.ToString()+") / 746";
         return HP;  
        }
       if(W>0) 
       {
        HP = W*EFF*PF*root3/746;    
        cexpr = "HP = (W * EFF * PF *"+root3.ToString()+") / 746";
        return HP;  
       }
       if(I>0 && R>0) 
       {
        HP = I*R*I*EFF*PF*root3/746;
        cexpr = "HP = (IRI * EFF * PF * "+root3.ToString()+") / 746";   
        return HP;  
       }
    }  

// EFF 
if(AC>0 && EFF==sel && HP>0 && PF>0)
    { 
       // EFF inverts the HP formula, solving for efficiency from the given horsepower.
       if(E>0 && I>0) 
        {
         EFF = 746*HP/(E*I*PF*root3); 
         cexpr = "EFF = (746 * HP) / (EI * PF * "+root3.ToString()+")";
         return EFF;  
        }
       if(I>0 && R>0) 
       {
        EFF = 746*HP/(I*R*I*PF*root3);     
        cexpr = "EFF = (746 * HP) / (IR * I * PF * "+root3.ToString()+")";
        return EFF;  
       }
       if(W>0) 
       {
        EFF = 746*HP/(W*PF*root3);   
        cexpr = "EFF = (746 * HP) / (W * PF * "+root3.ToString()+")";
        return EFF;  
       }
    }  

 // Reached when no argument equals sel, or when every formula in the matching block fails its
 // tests.
 return err;
}//Ohms
 
/// <summary>
/// Checks that the quantities the unknown needs are positive; on failure it sets cexpr to what is
/// needed. It returns true when no argument equals sel.
/// </summary>
private Boolean OhmsOK(Double E, Double I, Double R, Double W, Double PF, 
Double VA, Double HP, Double EFF)
{
cexpr = "";

if(E==sel)
    {   
      if(I>0 && R>0) return true;
      if(W>0 && I>0)  return true;
      if(W>0 && R>0)  return true;
      cexpr = "E needs IR or WI or WR";
     return false;
    }
    
  // I
if(I==sel)
    {   
      if(E>0 && R>0) return true;
      if(W>0 && E>0)  return true;
      if(W>0 && R>0)  return true;
      cexpr = "I needs ER or WE or WR";
     return false;
    }
 
    // R
 if(R==sel)
    {   
      if(E>0 && I>0) return true;
      if(W>0 && I>0)  return true;
      if(E>0 && W>0)  return true;
      cexpr = "R needs EI or WI or WE";
     return false;
    }  

     // W
 if(W==sel)
    { 
      if(E>0 && R>0) return true;
      if(R>0 && I>0)  return true;
      if(E>0 && I>0)  return true;
      cexpr = "W needs ER or RI or EI";
    return false;
    }  
// va
if(VA==sel)
    { 
      if(E>0 && I>0 && AC>0) return true;
      if(I>0 && R>0 && AC>0)  return true;
      cexpr = "VA needs AC mode and EI or IR";
     return false;
    }     
// pf
 
     if(PF==sel)
    { 
      if(W>0 && E>0 && I>0 && AC>0) return true;
      if(W>0 && I>0 && R>0 && AC>0)  return true;
      cexpr = "PF needs AC mode and WEI or WIR";
     return false;
    }

// HP
  
     if(HP==sel)
    { 
      if(AC>0 && E>0 && I>0 && EFF>0 && PF>0) return true;
      if(AC>0 && W>0 && EFF>0 && PF>0)  return true;
      if(AC>0 && I>0 && R>0 && EFF>0 && PF>0)  return true;
      cexpr = "HP needs AC mode and (EI or RI or W) and EFF, PF";
      return false;
    }

// EFF
  
     if(EFF==sel)
    { 
      if(AC>0 && HP>0 && PF>0 && E>0 && I>0) return true;
      if(AC>0 && HP>0 && PF>0 && W>0)  return true;
      if(AC>0 && HP>0 && PF>0 && I>0 && R>0)  return true;
      cexpr = "EFF needs AC mode and (EI or RI or W) and HP, PF";
      return false;
    }
return true;
}//ohmsok

  /// <summary>
  /// Clears every box and marks all quantities as missing with -1, the same value GetVal gives an
  /// empty box.
  /// </summary>
  private void InitVar()
  {    
    for(int i=0;i<nbox;i++) tbox[i].Text = "";
 
    E = I = R = W = PF = VA = HP = EFF = -1;
    AC = 0;
  }

  /// <summary>
  /// Parses txt with the current culture's number format. On success it records "name = value" in
  /// History and returns it; otherwise it sets val to -1 and returns "Error". For "12" and E the
  /// result is "E = 12".
  /// </summary>
  private string GetVal(string sval, ref Double val, string txt)
  {
    string rstr = "Error";
    try
    {
    val = Convert.ToDouble(txt.Trim());
    rstr = sval+" = "+val;
    History.Add(rstr);
    return rstr;
    }
    catch
    {
     val = -1;
     History.Add(rstr);     
    return rstr;
    }
  }

  /// <summary>
  /// Reads boxes 1 to 8 into E..EFF (nbut-15 is 8). Readings that are set and are not the marker
  /// are echoed to the log.
  /// </summary>
  private void GetAllVals()
  {
   Double[] val = new Double[12];
   string[] rslt = new string[12];
   for(int i=0;i<nbut-15;i++) 
   {
     rslt[i] = GetVal(lab[i], ref val[i], tbox[i+1].Text);
     if(val[i] != -1 && val[i] != sel)
     Dis(rslt[i],Color.Black);
   }                                    
 
  E = val[0];
  I = val[1];
  R = val[2];
  W = val[3];
  PF = val[4];
  VA = val[5];
  HP = val[6];
  EFF = val[7];

  } 

/// <summary>
/// -1 is DC, 1 single-phase, 3 three-phase, and 0 means no radio button has been clicked yet. Ohms
/// treats only positive values as AC and only 3 as three-phase.
/// </summary>
private double AC;

/// <summary>
/// Keeps one radio button checked and sets AC from it; if none remains checked, DC is checked again
/// and AC set to 0.
/// </summary>
private void RbClick(object sender, System.EventArgs e)
    { 
     
     if(rb[0].Checked) 
     {
      AC = -1.0;
     rb[1].Checked = false;
     rb[2].Checked = false;
     }
     if(rb[1].Checked) 
     {
      AC = 1.0;
     rb[0].Checked = false;
     rb[2].Checked = false;  
     }
     if(rb[2].Checked) 
     {
      AC = 3.0;
     rb[0].Checked = false;
     rb[1].Checked = false;
     }    
     if(!rb[0].Checked && !rb[1].Checked && !rb[2].Checked)
     { 
      AC = 0.0;
     rb[0].Checked = true;
     }
 }//rbClick


/// <summary>
/// Parses hex text as an unsigned 32-bit value, so "FF" gives 255; a failure returns err. WhParse
/// uses it for the _x suffix.
/// </summary>
public double HexD (string hex)
{
  UInt32 u = 0;
  double d = 0.0;
  try
   {
    u=Convert.ToUInt32(hex,16);
    d = Convert.ToDouble(u);
   }
  catch
   {
    return err;
   }
 return d;
}//hexd

/// <summary>
/// Shows the value in hex in the log and returns it unchanged, so the expression result stays
/// decimal; 10 shows "a". The value is truncated to an unsigned integer first.
/// </summary>
public double DecH (double val)
{
  UInt32 u = (uint )val;  
  string h = String.Format("{0:x}",u);
  Dis(h,Color.Blue);

 return val;
}//dech

 /// <summary>
 /// Reads the decimal digits of the value as octal: 17 becomes "17", then 15. A digit 8 or 9 makes
 /// the conversion fail; the message is logged and 0 is returned.
 /// </summary>
 public double Oct (double oct)
  {
    double d = 0;
    UInt32 val = 0;  
    try 	
    {
    val = (uint)oct;
    val = Convert.ToUInt32(val.ToString(),8);
    d = Convert.ToDouble(val);
    }	
    catch (Exception Ex)  
    {
    Dis(Ex.Message, Color.Red);
    } 
    return d;
  }
  
  /// <summary>
  /// Works like Oct in base 2: 101 gives 5, and any other digit logs an error and returns 0.
  /// </summary>
  public double Bin (double bin)
  {
    double d = 0;
    UInt32 val = 0; 
    try 	
    {
    val = (uint)bin;
    val = Convert.ToUInt32(val.ToString(),2);
    d = Convert.ToDouble(val);
    }	
    catch (Exception Ex)
    {
    Dis(Ex.Message, Color.Red);
    } 
    return d;
  }


/// <summary>
/// The C# remainder keeps the sign of the dividend: -7 % 3 is -1, and 7.5 % 2 is 1.5.
/// </summary>
public double Mod (double val1, double val2)
{
  return val1%val2;
}


/// <summary>
/// Dispatches by the button that raised the event. Buttons 0-7 solve or assign a variable depending
/// on mode, 8-13 fill the display area, 14 clears, 15 switches mode and 16 graphs. Buttons 17-20
/// open preferences, open help, reset the size and close; 21 cycles screens and 22 registers.
/// </summary>
private void ButtonClick(object sender, System.EventArgs e)
    {      
    Utility U = new Utility();
    VistaButton but = (VistaButton) sender;
    if(but == butn[0]) {if(mode == 1) Solve("E",ref E);else SetV("a",tbox[1].Text);}
    if(but == butn[1]) {if(mode == 1) Solve("I",ref I);else SetV("b",tbox[2].Text);}
    if(but == butn[2]) {if(mode == 1) Solve("R",ref R);else SetV("c",tbox[3].Text);}
    if(but == butn[3]) {if(mode == 1) Solve("W",ref W);else SetV("d",tbox[4].Text);}
    if(but == butn[4]) {if(mode == 1) Solve("PF",ref PF);else SetV("e",tbox[5].Text);}
    if(but == butn[5]) {if(mode == 1) Solve("VA",ref VA);else SetV("x",tbox[6].Text);}
    if(but == butn[6]) {if(mode == 1) Solve("HP",ref HP);else SetV("y",tbox[7].Text);}
    if(but == butn[7]) {if(mode == 1) Solve("EFF",ref EFF);else SetV("z",tbox[8].Text);}
    if(but == butn[8]) {Scrn = 0; Screen(false); Vars();}
    if(but == butn[9]) {Scrn = 0; Screen(false); Cnst();}
    if(but == butn[10]) {Scrn = 3; Screen(false); FncE();}
    if(but == butn[11]) {Scrn = 3; Screen(false); FncI();}
    if(but == butn[12]) {Scrn = 1; Screen(false); U.LoadFile("MyFuncs.txt");}
    if(but == butn[13]) {Scrn = 1; Screen(false); AddItem(Lview, tbox[9].Text);}
    if(but == butn[14]) Clear();
    // Relabels the first eight buttons and switches the tooltips to match.
    if(but == butn[15]) {if(mode == 1) {for(int i=0; i<nbut-15; i++) { butn[i].ButtonText = lab2[i];} mode = 2;} 
    else {for(int i=0; i<nbut-15; i++) { butn[i].ButtonText = lab[i];} mode = 1;} SetTips();} 
    if(but == butn[16]) 
    { 
     Scrn = 2; 
     Screen(false);
     // A previous graph thread is aborted before the new one starts; Graph itself hands its work
     // back to the window thread.
     if(Tread != null) Tread.Abort();
     Tstart = new ThreadStart(Graph); 
     Tread = new Thread(Tstart); Tread.Start();
    }
    if(but == butn[17]) { using(Form FH = new Form2()) {FH.ShowDialog();}}
    if(but == butn[18]) 
    {
      if(GotHelp)
      {
       Help.ShowHelp(this,"ResEwer.chm");
      }
      else
      {
       MessageBox.Show("Help not available");
      }
    }
    if(but == butn[19]) Rewin(false);
    if(but == butn[20]) Close();
    if(but == butn[21]) Screen(true);
    if(but == butn[22]) Register();
    }
    
/// <summary>
/// Shows one of four views in the shared area and labels button 21 S1 to S4; toggle advances Scrn,
/// wrapping from 3 to 0. 0 is the log, 1 the user functions, 2 the graph pane and 3 the built-in
/// functions.
/// </summary>
void Screen(bool toggle)
{
 if(toggle) 
 {
 Scrn++;
 if(Scrn > 3) Scrn = 0;
 }
 if(Scrn == 0)
  {
   Lview.Visible = false;
   Bview.Visible = false;
   Pane.Visible = false;
   tbox[0].Visible = true;
   butn[21].ButtonText = "S1";
  }
 if(Scrn == 1)
  {
   Lview.Visible = true;
   Bview.Visible = false;
   Pane.Visible = false;
   tbox[0].Visible = false;
   butn[21].ButtonText = "S2";
  }
 if(Scrn == 2)
  {
   Lview.Visible = false;
   Bview.Visible = false;
   Pane.Visible = true;
   tbox[0].Visible = false;
   butn[21].ButtonText = "S3";
  }
  if(Scrn == 3)
  {
   Lview.Visible = false;
   Bview.Visible = true;
   Pane.Visible = false;
   tbox[0].Visible = false;
   butn[21].ButtonText = "S4";
  }
}//screen
  
/// <summary>
/// Clears only the visible view plus all input boxes, and stops the busy light.
/// </summary>
void Clear()
{
 Blink = false;   
 if(tbox[0].Visible) tbox[0].Text = "";
 if(Lview.Visible) Lview.Items.Clear();
 if(Bview.Visible) Bview.Items.Clear();
 if(Pane.Visible) Pane.Image = null;
 for(int i=1; i<nbox; i++)
 {
  tbox[i].Text = "";
 }
}//clear

/// <summary>
/// Multiplies by pi/180 rounded to 0.0174532925; 90 gives about 1.5708.
/// </summary>
double DtoR(double deg)
{
 if(deg == 180) deg --;  
 return deg * 0.0174532925;
}

/// <summary>
/// Divides by the same factor, so 1.5708 gives about 90.
/// </summary>
double RtoD(double rad)
{ 
 return rad * (1 / 0.0174532925);
}

//############################Graphics####################################### 
      
      public void Graph()
      {
      if(InvokeRequired) { Invoke(new ThreadStart(Graph)); return; }   // the controls and the parser are the window thread's
      // Replaces any running blink thread with a new one for this graph.
      if(Bread != null) Bread.Abort();
      Blink = true;  
      Bstart = new ThreadStart (Blinker);
     
      Bread = new Thread(Bstart);
      Bread.Start();
            
      string expr = "";
      //-----------Input parameters-----------
      double Xmin = Form1.Xmin; 
      double Xmax = Form1.Xmax;
      double Xint = Form1.Xint;
      //--------------------------------------
      double x = Xmin;                  
      try
      {
      // Number of samples, truncated: 0 to 320 by 10 gives 32 points, x = 0 through 310.
      double maxPts = (Xmax - Xmin)/Xint; 
      double[] X = new double[(int)maxPts];
      double[] Y = new double[(int)maxPts];
    	for(int i=0; i<Y.Length; i++)
	    {                       
      X[i] = x;              
      // Assigns x through the parser with invariant formatting so the decimal point parses in any
      // locale; the expression in tbox[9] then reads the new x.
      expr = "x = "+x.ToString(CultureInfo.InvariantCulture);
      m_parser.SetExpr(expr);
      m_parser.Eval();
      
      expr = tbox[9].Text.Trim();
      m_parser.SetExpr(expr);
      // Results are narrowed to float precision.
      Y[i] = (float) m_parser.Eval();

      x += Xint;                                        
      tbox[0].Text += X[i] + "  " + Y[i] + "\r\n"; 
      
      }//for
      
      DrawGraph(X, Y, Pane);
      timer1.Enabled = true;   // re-plots once the pane just shown has painted
     }
    catch (Exception Ex) 
    {
      // Any failure, including a range that yields no samples, stops the light and shows the
      // message in the log.
      Blink = false;
      tbox[0].Text += "\r\n" + Ex.Message + "\r\n";
      Pane.Visible = false; Lview.Visible = false; tbox[0].Visible = true;
    }  
}//Graph 

 /// <summary>
 /// Turns the data into pixel points, with y running from min at the bottom to max at the top and x
 /// from the smallest to the largest value across the width. With dy 200, min -50 and max 50, span2
 /// is 2, so y = 0 maps to 200 - 100 = 100. Then calls Plot.
 /// </summary>
 public void DrawGraph(double[] x, double[] y, PictureBox pane)
 {
  // Disposes the previous graph's drawing objects before making new ones.
  if(GR != null) { GR.Dispose(); Lpeny.Dispose(); Lpenx.Dispose(); Zpen.Dispose(); Gpen.Dispose();
                  Lbrushy.Dispose(); Lbrushx.Dispose(); Lfont.Dispose(); }
  GR = pane.CreateGraphics();
  Lpeny = new Pen(Color.Red, 1.0f);
  Lpenx = new Pen(Color.Yellow, 1.0f);
  Zpen = new Pen(Color.Red, 1.0f);
  Gpen = new Pen(Color.Yellow, 1.0f);
  Lbrushy = new SolidBrush(Color.Red);
  Lbrushx= new SolidBrush(Color.Yellow);
  Lfont = new Font("Times New Roman",8.0f);
  Pbor = Lfont.Height+2;
  Pwidth = pane.Width;
  Pheight = pane.Height;  
  PT = new Point[y.Length];

  int i;
  double max, min, span, span2,maxx,minx,offs,xspan;
  
  double [] yl = new double[y.Length];     // temp arrays for sorting
    for ( i = 0; i<y.Length;i++)
    {
     yl[i] = y[i];
    }
    
    Array.Sort(yl);
    min = yl[0];
    // offs shifts every value so that min maps to 0 before scaling.
    offs = min*-1;   
    max = yl[yl.Length - 1]; 
   // Max is the largest value whose text is not "Infinity"; the loop stops before index 0.
   for(int l=yl.Length-1; l>0; l--)
   {
   max = yl[l];
   string smax = Convert.ToString(max);
   if(smax != "Infinity") break;
   }
 
    span = max - min;
    if(span == 0) span = 1;    // a constant: one flat line
    double[] xl = new double[x.Length];     // temp arrays for sorting
    for ( i = 0; i<x.Length;i++)
    {
     xl[i] = x[i];
    }
    Array.Sort(xl);
    minx = xl[0];
    maxx = xl[x.Length -1]; 
    xspan = maxx - minx;
    Lpts = new String[y.Length];              // labels for each point
    int dy = pane.Height-Pbor;
    // Pixels per unit of y.
    span2 = dy/span;
    int dx = pane.Width-Pbor;    
    // Middle of the plot, labelled with the midpoint of the y range, which is not necessarily
    // zero.
    Zline = dy/2;
    
    double vert =  (max+min)/2;   // draw labels
    Laby[0] = min.ToString("F3");
    Laby[1] = vert.ToString("F3");     
    Laby[2] = max.ToString("F3");
    vert =  (maxx+minx)/2;
    Labx[0] = minx.ToString("F3");
    Labx[1] = vert.ToString("F3");     
    Labx[2] = maxx.ToString("F3");
    for(i=0; i<y.Length; i++)
    {      
      Lpts[i] = y[i].ToString("F3");    // plot labels
      // Example: with x from 0 to 310 and dx 300, x = 155 lands at pixel 150.
      PT[i].X = (int)(((x[i]-minx)*dx)/xspan);
      PT[i].Y  = (int)((y[i]+offs)*span2);    // plot points
      PT[i].Y = dy - PT[i].Y;              
      // Plot skips flagged points.
      if(y[i] > Ymax || y[i] < Ymin) PT[i].Y = -999;
      string sy = Convert.ToString(y[i]);
      if(sy == "Infinity") PT[i].Y = -999;
    } 
   Plot();
 }//drawGraph

 /// <summary>
 /// Draws the axis labels, both middle lines, the segments between consecutive kept points and the
 /// point labels. It reuses state from DrawGraph, so a DrawGraph call must come first. Any drawing
 /// error is written on the pane, and it ends by stopping the light.
 /// </summary>
 private void Plot()
 {
  Point pt;
  pt = new Point();  
  try
  {
  pt.Y = (Pheight-(Lfont.Height*2+2));
  pt.X = 2;
  GR.DrawString(Labx[0], Lfont, Lbrushx, pt);
  pt.Y = (Pheight-(Lfont.Height+2));
  pt.X = Pwidth/2;
  GR.DrawString(Labx[1], Lfont, Lbrushx, pt);
  GR.DrawLine(Lpenx,pt.X,0,pt.X,Pheight);
  pt.X = Pwidth-40;
  GR.DrawString(Labx[2], Lfont, Lbrushx, pt);
  pt.Y = (Pheight-(Lfont.Height+2));
  pt.X = 2;
  GR.DrawString(Laby[0], Lfont, Lbrushy, pt);
  pt.Y = Zline;
  pt.X = 2;
  GR.DrawString(Laby[1], Lfont, Lbrushy, pt);
  pt.Y = 2;
  pt.X = 2;
  GR.DrawString(Laby[2], Lfont, Lbrushy, pt);
  GR.DrawLine(Zpen,2,Zline,Pwidth,Zline);
   
   for(int i=0; i<PT.Length-1; i++)
   {
    // A segment is drawn only when both ends are kept, leaving gaps at dropped points.
    if(PT[i].Y != -999 && PT[i+1].Y != -999)
    GR.DrawLine(Lpeny, PT[i], PT[i+1]);  //draw points
   }
   if(Labpts && Labint>0)
   {   
    for(int i=0; i<PT.Length; i += Labint)
    {   
     // Labels this close to the bottom edge would overlap the x labels.
     if(PT[i].Y > Pheight-(Lfont.Height*1.5)) continue;
     if(PT[i].X < 10) continue;   // clips left labels
     GR.DrawString(Lpts[i], Lfont, Lbrushy, PT[i]);
    }//for
   }//labels
  }
  catch (Exception Ex) 
  {
    pt.Y = Pheight-(Lfont.Height+2);
    pt.X = 40;
    GR.DrawString(Ex.Message, Lfont, Lbrushx, pt);
  }

  Blink = false;
 }

/// <summary>
/// One-shot: turns itself off and redraws from the stored points; the default interval is 100 ms.
/// </summary>
private void timer1_Tick(object sender, System.EventArgs e)
    {
     timer1.Enabled = false;      
     Plot();
    }

    /// <summary>
    /// A double-click copies the function text into the expression line.
    /// </summary>
    private void Lview_MouseDoubleClick(Object sender, MouseEventArgs e)
    {
    ListViewItem LVI;
    LVI = Lview.GetItemAt(e.X,e.Y);
    if(LVI == null) return;
    tbox[9].Text = LVI.Text;
    }

    private void Bview_MouseDoubleClick(Object sender, MouseEventArgs e)
    {
    ListViewItem LVI;
    LVI = Bview.GetItemAt(e.X,e.Y);
    if(LVI == null) return;
    tbox[9].Text = LVI.Text;
    }

    /// <summary>
    /// A right-click over a selection asks to delete the selected entries. They are removed from
    /// the end backward so the indexes stay valid, and then the list file is saved.
    /// </summary>
    private void Lview_MouseClick(Object sender, MouseEventArgs e)
    {
    Utility U = new Utility();
    ListView.SelectedListViewItemCollection SI = Lview.SelectedItems;
    if(SI.Count == 0) return;
    
    string sr = "Delete these "+SI.Count.ToString()+" entries?";
    if(SI.Count == 1) sr = "Delete "+SI[0].Text+"?";
	
    if (e.Button == MouseButtons.Right) 
      { 
        DialogResult DR = MessageBox.Show(sr,"Delete log entry",MessageBoxButtons.YesNoCancel);
      if(DR != DialogResult.Yes) 
       {
       return;
       }
       for (int i = Lview.Items.Count-1; i > -1; i--)
       {
       if(Lview.Items[i].Selected)
        {
         Lview.Items[i].Remove();
        } 
       }
       U.SaveFile("MyFuncs.txt");              
     }//if right
   }//lviewmouseclick

    private void Bview_MouseClick(Object sender, MouseEventArgs e)
    {
    Utility U = new Utility();
    ListView.SelectedListViewItemCollection SI = Bview.SelectedItems;
    }

/// <summary>
/// A right-click asks for a JPEG name. timer2 takes the image 200 ms later, after timer1's 100 ms
/// redraw has restored the graph.
/// </summary>
private void Pane_MouseClick(Object sender, MouseEventArgs e)
      {
      if (e.Button != MouseButtons.Right) return;         
      saveFileDialog1.FileName = "Graph1";
      saveFileDialog1.DefaultExt = "jpg";
      saveFileDialog1.Filter = "Image files (*.jpg)|*.jpg";
      DialogResult DR = saveFileDialog1.ShowDialog();
      if(DR != DialogResult.OK)return;   
      if(GR != null) timer1.Enabled = true;   // re-plots the pane the dialog erased
      timer2.Enabled = true;

    }//pane mouse click

    /// <summary>
    /// One-shot: grabs the pane's screen area and saves it as JPEG under the chosen name.
    /// </summary>
    private void timer2_Tick(object sender, System.EventArgs e)
    {
        timer2.Enabled = false; 
        Rectangle RC = Pane.RectangleToScreen(Pane.ClientRectangle);   
        Image img = capture(Pane, RC);
        img.Save(saveFileDialog1.FileName,System.Drawing.Imaging.ImageFormat.Jpeg);           
        img.Dispose();
        
    }

  /// <summary>
  /// Copies the screen pixels inside rc, given in screen coordinates, into a new bitmap; anything
  /// covering the control on screen is captured too.
  /// </summary>
  private Bitmap capture(Control window, Rectangle rc) 
   {
    Bitmap bmp = null;
    using(Graphics gr = window.CreateGraphics())
    {
    bmp = new Bitmap(rc.Width, rc.Height, gr);
    using(Graphics grp = Graphics.FromImage(bmp))
    {
    grp.CopyFromScreen(rc.X,rc.Y,0,0,rc.Size,CopyPixelOperation.SourceCopy); 
    
    }
    }
    return bmp;
   }//BitMap


  /// <summary>
  /// Adds "name;remark" as a row, splitting at the first ';'; without a ';' the remark is blank.
  /// "Peak / 1.414;RMS" gives "Peak / 1.414" and "RMS". For Lview it also scrolls to the new row
  /// and saves the list file.
  /// </summary>
  private void AddItem(ListView View, string func)     // for entering funcs
  {     
    Utility U = new Utility();
    string str = func.Trim();
     if(str == "") return;
    
    char[] split = {';'};
    if(str.IndexOf(';') == -1) str += ";  ";
    string[] strs = str.Split(split,2);
    
    ListViewItem LVI = new ListViewItem(strs[0],0);
    LVI.SubItems.Add(strs[1]);
    View.Items.Add(LVI);
    if(View == Bview)return;    
    int cnt = Lview.Items.Count; 
    if(cnt != 0) Lview.EnsureVisible(cnt-1);
    Lview.FocusedItem = LVI;  
    U.SaveFile("MyFuncs.txt");            
  }//additem



  
  /// <summary>
  /// Fills the built-in list with electrical formulas, each written as "formula;remark" for AddItem
  /// to split.
  /// </summary>
  void FncE() 
  { 
 string[] Items = {"ELECTRICAL;FUNCTIONS","R1 + R2 + ...;R total - resistance in series",
 "1 / (1/R1 + 1/R2 + ...);R total - resistance in parallel",
 "1 / (1/C1 + 1/C2 + ...);C total - capitance in series",
 "C1 + C2 + ...;C total - capitance in parallel",
 "(Vs - Vr) /lf;R required - Led series resistance...","Vs - volts;given Vr and lf from manufacturer",
 "C / F;Wv - wavelength from light speed, frequency",
 "C / Wv;F - frequency from light speed, wavelength",
 "1 / ( 2 * pi *F *C);XC - capacative reactance",
 "2 * pi * F * L;XL - inductive reactance",
 "C * V;Q - charge stored in a capacitor",
 "(C * (V^2) ) /2;E - energy stored in a capacitor",
 "1 / (2 * pi * R * C);Fo - RC filter cut-off frequency",
 "Peak / 1.414;RMS - amplitude of a signal"};  
   Bview.Items.Clear();  
   for(int i=0; i<Items.Length; i++)
   {
     AddItem(Bview, Items[i]);
   }
  }
  
  void FncI()
  {
 string[] Items = 
 { "MATH;NUMERICAL FUNCTIONS",
 "sin(a);sine, eg sin(1) -> .8414...",
 "cos(a);cosine",
 "tan(a);tangent",
 "asin(a);arc sine",  
 "acos(a);arc cosine",
 "atan(a);arc tangent",
 "sinh(a);hyperbolic sine",
 "cosh(a);hyperbolic cosine",
 "tanh(a);hyperbolic tangent",
 "asinh(a);hyperbolic arc sine",
 "acosh(a);hyperbolic arc cosine",
 "atanh(a);hyperbolic arc tangent",
 "log2(n);logarithm base 2",
 "log10(n);logarithm base 10",
 "ln(n);logarithm base e(2.71828..)",
 "exp(n);e raised to the power of x",
 "sqrt(n);square root",
 "sign(n);-1 if n<0, 1 if n>0",
 "rint(n);round to nearest integer",
 "abs(n);absolute value",
 "if(...);3 args (if..then..else)",
 "min(n1,n2,n3...);min of all n",
 "max(n1,n2,n3...);max of all n",
 "sum(n1,n2,n3...);sum of all n",
 "avg(n1,n2,n3...);mean of all args",
 "DtoR(d);convert degrees ro radians",
 "RtoD(r);convert radians to degrees",
 "=;assignment",
 "and;logical AND eg 5 and 3 -> 1",
 "or;logical OR eg 5 or 3 -> 7",
 "xor;logical XOR eg 5 xor 3 -> 6",
 "<=;less or equal",
 ">=;greater or equal",
 "!=;not equal",
 "==;equal",
 ">;greater than",
 "<;less than",
 "+;addition ",
 "-;subtraction ",
 "*;multiplication",
 "/;division",
 "^;raise x to the power of y, eg 2 ^ 3 ->8",
 " ; ",
 "BASE;N_n convert N as follows",
 "_o;octal to dec, eg 17_o -> 15",
 "_b;binary to dec, eg 101_b -> 5",
 "_x;hex to dec, eg FF_x -> 255",
 "_dr;dec to radians, eg 2.97_dr -> 0.052",
 "_rd;radians to dec, eg 0.052_rd -> 2.97..",
 " ; ",
 "DISPLAY;STRING FUNCTIONS",
 "DecH(n);Dec->hex,DecH(10)->n,displays \"a\""};
  
   Bview.Items.Clear();  
   for(int i=0; i<Items.Length; i++)
   {
     AddItem(Bview, Items[i]);
   }
 }


/// <summary>
/// Assigns val to variable v through the parser, after WhParse expands hex, and logs the result; an
/// empty value is reported as an error instead.
/// </summary>
void SetV(string v, string val)
{
  try
  {
    string rslt = "";
    val = val.Trim();
    if(val == "")
    {
      rslt = "Error: "+ v +" = ?";
	    Dis(rslt,Color.Red);
      return;
    }     
    
    string expr = v + "=" + val;

    m_parser.SetExpr(WhParse(expr));
    m_ans.Value = m_parser.Eval();
    
    rslt = Convert.ToString(m_ans.Value);
	  Dis(rslt,Color.Blue);
  }
  catch (ParserException Ex) 
  {
    DumpException(Ex);
  }
}
	

  /// <summary>
  /// Evaluates the expression line and logs the result in blue; parser errors go to DumpException.
  /// </summary>
  void Run()
  {
  try
  {    
    string rslt = "";
    string expr = tbox[9].Text.Trim();
    if(expr == "")
    {
      rslt = "Error: Empty expression";
	    Dis(rslt,Color.Red);
      return;
    }
    m_parser.SetExpr(WhParse(expr));
    m_ans.Value = m_parser.Eval();
    
    rslt = Convert.ToString(m_ans.Value);
	  Dis(rslt,Color.Blue);
  }
  catch (ParserException Ex) 
  {
    DumpException(Ex);
  }
}//Run
  
 /// <summary>
 /// Replaces every space-separated token ending in _x with its decimal value before parsing, so
 /// "FF_x + 1" becomes "255 + 1". Tokens must stand alone: "FF_x+1" is one token that does not end
 /// in _x and stays as it is. Invalid hex is left unchanged, and Replace acts on every occurrence
 /// of the token text.
 /// </summary>
 string WhParse(string expr)
 {
  Double d = 0;
  char[] spl = {' '};
  string s = expr;   
  string[] items = s.Split(spl, StringSplitOptions.RemoveEmptyEntries);
  
  for(int i=0; i<items.Length; i++)
   {
    if(items[i].EndsWith("_x"))
    {
     string st = items[i];
     st = st.Replace("_x","");
     d = HexD(st);

     if (d != err)
     {
     s = s.Replace(items[i],d.ToString());
     }
    }
  }
  return s;
}

 /// <summary>
 /// Lists each parser variable by evaluating its name; the first parser error stops the list.
 /// </summary>
 private void Vars()
  {
    string sStr = "";
    
    Dictionary<string, ParserVariable>.Enumerator item = m_parser.GetVar().GetEnumerator();
    while (item.MoveNext()) 
     {
      try
      {
        sStr = item.Current.Key + " = ";
        m_parser.SetExpr(item.Current.Key);
        m_ans.Value = m_parser.Eval();
        string st = Convert.ToString(m_ans.Value);
        sStr += st;
	      Dis(sStr,Color.Blue);
      }
      catch (ParserException Ex) 
      {
        DumpException(Ex);
        return;
      }
 	}
  }//vars

 
  /// <summary>
  /// Lists the constants straight from the dictionary, without evaluating them.
  /// </summary>
  private void Cnst()
  {
    string sStr = "";
    Dictionary<string, double>.Enumerator item = m_parser.GetConst().GetEnumerator();
    while (item.MoveNext()) 
    {
      sStr = item.Current.Key + " = ";
      sStr += item.Current.Value;
	  Dis(sStr,Color.Blue);
 	}
  }

 /// <summary>
 /// Works like SetV but reports any failure as a missing or invalid value.
 /// </summary>
 void Setvar(string var, string txt)
 {    
   string st;
 try
  {
   st = var + " = " + txt.Trim();
   st = WhParse(st);
   m_parser.SetExpr(st);
   m_ans.Value = m_parser.Eval();
   string rslt = Convert.ToString(m_ans.Value);
	  Dis(var+" = "+rslt,Color.Blue);
  }
  catch
  {
   st = "ERROR: Invalid or no value for "+var;
   Dis(st,Color.Red);
  }
 }

/// <summary>
/// Reads all inputs, marks the requested quantity with sel and evaluates the Ohms call built by
/// sOhms. The formula or reason in cexpr is shown every time; the value is shown only when it is
/// not err.
/// </summary>
private void Solve(string sval, ref Double val)
{
  GetAllVals();
  // val is a ref to one of E..EFF, so the marker goes into the field that sOhms reads.
  val = sel;
  string expr = sOhms();

   try
   { 
     m_parser.SetExpr(expr);
     m_ans.Value = m_parser.Eval();
	 string rslt = Convert.ToString(m_ans.Value);
     if(m_ans.Value == err) rslt = "Error";
	 Dis(cexpr,Color.Blue);
     if(rslt != "Error") Dis(sval+" = "+rslt,Color.Red);
   }
   catch
   {
   tbox[0].AppendText("ERROR\r\n");
   Dis("ERROR",Color.Red);
   }
 }//solve
 
 /// <summary>
 /// Builds the Ohms call with invariant culture so decimals use a dot and do not clash with the
 /// commas between arguments. With E=sel, I=2, R=5 and the other boxes empty it gives
 /// "Ohms(-99.1,2,5,-1,-1,-1,-1,-1)".
 /// </summary>
 private string sOhms()
 {
   string expr = "Ohms("  
               + E.ToString(CultureInfo.InvariantCulture) + "," 
               + I.ToString(CultureInfo.InvariantCulture) + ","
               + R.ToString(CultureInfo.InvariantCulture) + "," 
               + W.ToString(CultureInfo.InvariantCulture) + ","
               + PF.ToString(CultureInfo.InvariantCulture)+ ","
               + VA.ToString(CultureInfo.InvariantCulture)+ ","
               + HP.ToString(CultureInfo.InvariantCulture)+ ","
               + EFF.ToString(CultureInfo.InvariantCulture)
               + ")";
  return expr;
}

/// <summary>
/// Logs the parser's expression, message, token and position in red.
/// </summary>
private void DumpException(ParserException exc) 
{
		string sMsg;
	
		sMsg =  "  ERROR:\n";
		sMsg += string.Format("  Expression:  \"{0}\"\n", exc.Expression);
		sMsg += string.Format("  Message:     \"{0}\"\n", exc.Message);
		sMsg += string.Format("  Token:       \"{0}\"\n", exc.Token);
		sMsg += string.Format("  Position:      {0}\n", exc.Position);
		Dis(sMsg,Color.Red);
	
}

private List<string> History;

/// <summary>
/// Sets the selection color before appending so the new line takes that color, and records the line
/// in History.
/// </summary>
private void Dis(string str, Color col)
{
 tbox[0].SelectionColor = col; 
 tbox[0].AppendText(str+"\r\n");
 History.Add(str);
}

/// <summary>
/// Calls U.GetReg with the window and log, then runs the key check. An unknown key, an empty result
/// or any result containing "Invalid" closes the window, and a permanent key hides the Register
/// button. It then extracts the license text and help file, sets the tooltips and lays out the
/// controls.
/// </summary>
private void Form1_Load(object sender, System.EventArgs e)
{
 Utility U = new Utility(); 
 U.GetReg(this, tbox[0]);
 string kpath = "Software\\Comport Enterprises Inc.\\Eweretta\\Version";
 string regkey = "Software\\Image CP110\\Version";
 string pkey = "PRODUCT_KEY_PLACEHOLDER";
 string evnum = Rkey.GenEvnum(pkey);
 string pass = "PRODUCT_PASS_PLACEHOLDER";
 string rslt = Rkey.VerifyKey(kpath, regkey,pkey,evnum,pass,30,50);//runs trial
 if(rslt == "Invalid unknown key")
  {
   Close();
  }
  if(rslt == "Valid - Permanent")
  {
  reg = false;
      butn[22].Visible = reg;
  } 
  if(rslt == "Valid - Trial Period")
  {
  Rkey.TrialWarning(false,3,6);//Skip Register button by pass false
  }
  if(rslt == "") Close(); // trial over 
  if(rslt.IndexOf("Invalid") != -1) Close();

  ExtractLic();
  SetTips();
  LoadHlp();
  Rewin(true);
}//form load

 /// <summary>
 /// Writes an embedded text resource to license.txt; failures are ignored.
 /// </summary>
 private void ExtractLic()
 {
   try
   {
    Resourcer RR = new Resourcer(LoadMethod.FromCurrentCode);
    RR.ExtractAndSaveToFile("licenser.txt","license.txt");
   }
   catch
   {
   }
 }

 /// <summary>
 /// Asks for a key through Rkey. "" or "Cancel" ends it, and "Valid" stores the key as permanent,
 /// thanks the user and hides the Register button.
 /// </summary>
 private void Register()
  {
  string kpath = "Software\\Comport Enterprises Inc.\\Eweretta\\Version";
  string pkey = "PRODUCT_KEY_PLACEHOLDER";
  string evnum = Rkey.GenEvnum(pkey);
  string pass = "PRODUCT_PASS_PLACEHOLDER";
  Rkey.SetPass(pass);
  Rkey.SetKpath(kpath);
  Rkey.SetPkey(pkey);
  Rkey.SetEvnum(evnum);
  Rkey.SetMaxCnt(50);//Max number of designs defines version
  string rslt1 = Rkey.AskForKey();
  if(rslt1 == "" || rslt1 == "Cancel") return;
  string mpkey = Rkey.ReadKey();
  if(rslt1 == "Valid")
  {//Set part parses encrypted pieces from key, chars in instance number
   mpkey = Rkey.SetKeyPart(mpkey, Rkey.m_unam,4);
   Rkey.PermKey(mpkey);
   MessageBox.Show("Thank you for registering Eweretta");      
   reg = false;
   butn[22].Visible = reg;
  }
  if(rslt1 != "Valid")
  {//Key part == "" || modified key, get the number of charts to determine version
    string s= Rkey.GetKeyPart(mpkey, 4);
  }
 }//Register

 /// <summary>
 /// Calls U.SetReg with the window and log box on closing, the counterpart of the GetReg call in
 /// Form1_Load.
 /// </summary>
 private void Form1_FormClosing(object sender, FormClosingEventArgs e)
 {
 Utility U = new Utility(); 
 U.SetReg(this, tbox[0]);//Called on window close, save reg
 }//FormClosing

 /// <summary>
 /// Extracts the help file to ResEwer.chm; GotHelp records whether that worked, and the Help button
 /// checks it.
 /// </summary>
 private void LoadHlp()
 {
 try
  {
   Resourcer RR = new Resourcer(LoadMethod.FromCurrentCode);
   RR.ExtractAndSaveToFile("Ewer.chm","ResEwer.chm");
   GotHelp = true;
  }
 catch
  {
   GotHelp = false;
  }
 }

/// <summary>
/// Lays out the controls again at the new size without resetting it.
/// </summary>
private void Form1_ResizeEnd(object sender, System.EventArgs e)
{
 Rewin(true);
}//form resize

	}//class

}//namespace
