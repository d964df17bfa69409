/*
 * Shows Form1's static graph settings in six labelled boxes and two check boxes and writes them
 * back only from the OK handler, so Cancel, Escape or closing leave Form1 untouched.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Eweretta
{

 // Graph preferences: edits Form1's static graph settings
 public class Form2 : System.Windows.Forms.Form
 {
  public string[] lab = {"Xmin","Xmax","Xint","Ymin","Ymax","Labint"};
  public TextBox[] box = new TextBox[6];
  public CheckBox Labpts = new CheckBox();
  public CheckBox Grid = new CheckBox();
  public Button OK = new Button();
  public Button Cancel = new Button();

  public Form2()
  {
   InitializeComponent();
  }

  private void InitializeComponent()
  {
   double[] val = {Form1.Xmin, Form1.Xmax, Form1.Xint, Form1.Ymin, Form1.Ymax, Form1.Labint};
   Point pt = new Point(10,10);
   for(int i=0; i<box.Length; i++)
   {
    Label L = new Label();
    L.Text = lab[i];
    L.Width = 60;
    L.Location = pt;
    this.Controls.Add(L);
    box[i] = new TextBox();
    box[i].Text = val[i].ToString();
    box[i].Location = new Point(pt.X+70, pt.Y);
    this.Controls.Add(box[i]);
    pt.Y += 28;
   }
   Labpts.Text = "Labpts";
   Labpts.Checked = Form1.Labpts;
   Labpts.Location = pt;
   this.Controls.Add(Labpts);
   Grid.Text = "Grid";
   Grid.Checked = Form1.Grid;
   Grid.Location = new Point(pt.X+110, pt.Y);
   this.Controls.Add(Grid);
   pt.Y += 34;
   OK.Text = "OK";
   OK.Location = pt;
   OK.Click += new System.EventHandler(this.OK_Click);
   this.Controls.Add(OK);
   Cancel.Text = "Cancel";
   Cancel.Location = new Point(pt.X+110, pt.Y);
   Cancel.DialogResult = DialogResult.Cancel;
   this.Controls.Add(Cancel);
   this.AcceptButton = OK;
   this.CancelButton = Cancel;
   this.ClientSize = new System.Drawing.Size(220, pt.Y+40);
   this.FormBorderStyle = FormBorderStyle.FixedDialog;
   this.StartPosition = FormStartPosition.CenterParent;
   this.Text = "Graph Preferences";
  }

  private void OK_Click(object sender, System.EventArgs e)
  {
   double[] val = new double[5];
   int labint;
   // Every entry is parsed with the current culture before any Form1 field is set, so one bad
   // entry such as "abc" shows a message, keeps the dialog open and changes nothing.
   for(int i=0; i<5; i++)
   {
    if(!Double.TryParse(box[i].Text.Trim(), out val[i]))
    {
     MessageBox.Show(lab[i]+" is not a number, nothing changed");
     return;
    }
   }
   if(!Int32.TryParse(box[5].Text.Trim(), out labint))
   {
    MessageBox.Show(lab[5]+" is not a whole number, nothing changed");
    return;
   }
   Form1.Xmin = val[0];
   Form1.Xmax = val[1];
   Form1.Xint = val[2];
   Form1.Ymin = val[3];
   Form1.Ymax = val[4];
   Form1.Labint = labint;
   Form1.Labpts = Labpts.Checked;
   Form1.Grid = Grid.Checked;
   DialogResult = DialogResult.OK;
   Close();
  }
 }

}
