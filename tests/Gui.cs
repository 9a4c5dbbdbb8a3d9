using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The forms share one display and one message loop, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InputCurve.Tests
{
  /// <summary>
  /// Paints controls, finds what they painted and drives modal dialogs as a user would.
  /// </summary>
  static class Gui
  {
    public static Bitmap Paint(Control c)
    {
      Bitmap b = new Bitmap(c.Width, c.Height);
      c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
      return b;
    }

    /// <summary>
    /// The painted position of a point, to a pixel, as HitTest finds it.
    /// </summary>
    public static Point Where(InputCurveControl c, int index)
    {
      for (int y = 0; y < c.Height; y++)
        for (int x = 0; x < c.Width; x++)
          if (c.HitTest(new Point(x, y), 1) == index)
            return new Point(x, y);
      throw new Exception("Point " + index + " is not painted.");
    }

    /// <summary>
    /// The columns of row y painted exactly in color.
    /// </summary>
    public static List<int> Xs(Bitmap b, int y, Color color)
    {
      return Enumerable.Range(0, b.Width).Where(x => b.GetPixel(x, y).ToArgb() == color.ToArgb()).ToList();
    }

    /// <summary>
    /// The rows of column x painted exactly in color.
    /// </summary>
    public static List<int> Ys(Bitmap b, int x, Color color)
    {
      return Enumerable.Range(0, b.Height).Where(y => b.GetPixel(x, y).ToArgb() == color.ToArgb()).ToList();
    }

    /// <summary>
    /// Whether a pixel within range of p fits the test (antialiased lines are blends).
    /// </summary>
    public static bool Near(Bitmap b, Point p, int range, Func<Color, bool> test)
    {
      for (int y = p.Y - range; y <= p.Y + range; y++)
        for (int x = p.X - range; x <= p.X + range; x++)
          if (x >= 0 && y >= 0 && x < b.Width && y < b.Height && test(b.GetPixel(x, y)))
            return true;
      return false;
    }

    /// <summary>
    /// Raises the control's own mouse event (OnMouseClick, OnMouseDoubleClick) at p.
    /// </summary>
    public static void Mouse(Control c, string onEvent, Point p, int clicks)
    {
      MethodInfo method = typeof(Control).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance);
      method.Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, clicks, p.X, p.Y, 0) });
    }

    public static Button Button(Form form, string text)
    {
      return form.Controls.OfType<Button>().First(b => b.Text == text);
    }

    /// <summary>
    /// Shows the dialog through show and, a timer tick apart, takes each step: an Action is posted
    /// to the dialog; a string answers the open message box with the button of that text. Each
    /// box's caption goes into captions, and a box no step expects gets its first button. A dialog
    /// still open a few seconds after the last step is closed with Abort.
    /// </summary>
    public static DialogResult Drive(Form form, Func<DialogResult> show, List<string> captions, params object[] steps)
    {
      int step = 0, ticks = 0;
      Timer timer = new Timer();
      timer.Interval = 50;
      timer.Tick += delegate
      {
        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Modal);
        object next = step < steps.Length ? steps[step] : null;
        if (box != null)
        {
          captions.Add(box.Text);
          string answer = next is string ? (string)steps[step++] : box.Controls.OfType<Button>().First().Text;
          box.Controls.OfType<Button>().First(b => b.Text == answer).PerformClick();
        }
        else if (next is Action)
        {
          step++;
          form.BeginInvoke((Action)next);
        }
        else if (++ticks > 60)
          form.DialogResult = DialogResult.Abort;
      };
      timer.Start();
      try
      {
        return show();
      }
      finally
      {
        timer.Dispose();
      }
    }
  }
}
