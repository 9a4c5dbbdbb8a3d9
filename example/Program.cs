using System;
using System.Windows.Forms;
using InputCurve;

namespace Example
{
  /// <summary>
  /// The library's example: a caller fills the dialog, shows it and reads the curve back.
  /// </summary>
  static class Program
  {
    [STAThread]
    static void Main()
    {
      InputCurveForm form = new InputCurveForm();
      form.Text = "Curva";
      form.AddColumn("x");
      form.AddColumn("y");
      form.AddData(1, 2);
      form.AddData(2, 3);
      form.AddData(3, 2.5);
      form.Graph.Parabola = true;

      DialogResult result = form.ShowDialog();
      Console.WriteLine(result);
      for (int i = 0; i < form.GetDataCount(); i++)
        Console.WriteLine("{0} {1} {2}", form.GetData(i, 0), form.GetData(i, 1), form.GetHighlight(i));
    }
  }
}
