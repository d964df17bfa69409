// Stand-in for the third-party button control that Form1 uses: a plain Windows Forms
// Button whose ButtonText, the one member Form1 calls beyond Button's own, is its Text.
namespace Eweretta
{
  public class VistaButton : System.Windows.Forms.Button
  {
    public string ButtonText
    {
      get { return Text; }
      set { Text = value; }
    }
  }
}
