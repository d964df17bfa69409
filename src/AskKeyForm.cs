/*
 * A fixed-size dialog with one key box: its OK handler, which Enter also runs through
 * AcceptButton, saves the trimmed text before closing, while Escape works as Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Eweretta
{

 // Asks for the registration key: m_res is "Cancel" when cancelled or closed,
 // else the key typed ("" when none)
 public class AskKeyForm : System.Windows.Forms.Form
 {
  public string m_res = "Cancel";
  public TextBox Key = new TextBox();
  public Button OK = new Button();
  public Button Cancel = new Button();

  public AskKeyForm()
  {
   InitializeComponent();
  }

  private void InitializeComponent()
  {
   Key.Location = new Point(10,10);
   Key.Width = 300;
   this.Controls.Add(Key);
   OK.Text = "OK";
   OK.Location = new Point(10,44);
   OK.Click += new System.EventHandler(this.OK_Click);
   this.Controls.Add(OK);
   Cancel.Text = "Cancel";
   Cancel.Location = new Point(110,44);
   Cancel.DialogResult = DialogResult.Cancel;
   this.Controls.Add(Cancel);
   this.AcceptButton = OK;
   this.CancelButton = Cancel;
   this.ClientSize = new System.Drawing.Size(320, 80);
   this.FormBorderStyle = FormBorderStyle.FixedDialog;
   this.StartPosition = FormStartPosition.CenterParent;
  }

  private void OK_Click(object sender, System.EventArgs e)
  {
   m_res = Key.Text.Trim();
   DialogResult = DialogResult.OK;
   Close();
  }
 }

}
