/*
 * Exercises the graph control by plotting small tables, painting it into a bitmap and finding what
 * it drew by color. Axis and grid get colors of their own, so an exact-color scan of a row or
 * column finds their pixels. The curve lines are antialiased, so they are found by the loose Red
 * and Blue tests, searched around the spot they should pass through. Each test gets a fresh form
 * and control from the constructor and disposes them afterwards. Plot replaces the control's
 * table, and the tests paint before calling Gui.Where, since HitTest looks up points as last
 * painted.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace InputCurve.Tests
{
  public class InputCurveControlTests : IDisposable
  {
    /// <summary>
    /// Fully saturated colors are used so exact-color scans can tell axis and grid pixels from
    /// marks and curves.
    /// </summary>
    static readonly Color Axis = Color.FromArgb(255, 0, 255), Grid = Color.FromArgb(0, 255, 255);
    readonly Form form = new Form();
    readonly InputCurveControl graph = new InputCurveControl();

    public InputCurveControlTests()
    {
      // A fixed client size keeps pixel counts comparable, and showing the form gives the control
      // its real size and a handle before the tests paint it.
      form.ClientSize = new Size(300, 240);
      graph.Dock = DockStyle.Fill;
      graph.AxisColor = Axis;
      graph.GridColor = Grid;
      form.Controls.Add(graph);
      form.Show();
    }

    public void Dispose()
    {
      form.Dispose();
    }

    /// <summary>
    /// Gives the graph a table of x and y columns, x of the type that colType stores.
    /// </summary>
    DataTable Plot(ColType colType, Type xType, params object[] xy)
    {
      DataTable table = new DataTable();
      // The kind of x is given through the column's ColType extended property, the same key the
      // form's AddColumn fills.
      table.Columns.Add("x", xType).ExtendedProperties["ColType"] = colType;
      table.Columns.Add("y", typeof(double));
      // xy holds x, y pairs in order, so its length must be even.
      for (int i = 0; i < xy.Length; i += 2)
        table.Rows.Add(xy[i], xy[i + 1]);
      graph.DataTable = table;
      return table;
    }

    DataTable Plot(params double[] xy)
    {
      // The doubles are boxed one by one so they fill the object array; a double[] would not
      // convert to object[].
      return Plot(ColType.number, typeof(double), xy.Cast<object>().ToArray());
    }

    /// <summary>
    /// The thresholds accept antialiased blends; red is the ordinary curve and the parabola, blue
    /// the line from a highlighted point onward.
    /// </summary>
    static bool Red(Color c) { return c.R > 150 && c.G < 120 && c.B < 120; }
    static bool Blue(Color c) { return c.B > 150 && c.R < 120 && c.G < 120; }

    static Point Middle(Point a, Point b) { return new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2); }

    [Fact]
    public void PlotsRoundedAxesGridMarksTitleAndLabels()
    {
      // Both x (0.5 to 9.5) and y (1 to 4) rise, so on screen the points move right and up, which
      // means Y decreases.
      Plot(0.5, 1, 5, 2, 9.5, 4);
      Bitmap plain = Gui.Paint(graph);
      Point p0 = Gui.Where(graph, 0), p1 = Gui.Where(graph, 1), p2 = Gui.Where(graph, 2);
      Assert.True(p0.X < p1.X && p1.X < p2.X && p0.Y > p1.Y && p1.Y > p2.Y);
      // x runs from 0.5 to 9.5 and its axis is rounded outward to 0..10, with a grid line at each unit.
      int left = Gui.Xs(plain, p1.Y, Axis).First(), right = Gui.Xs(plain, p1.Y, Axis).Last();
      // With the axis rounded to 0..10, x = 0.5 lies a twentieth of the axis width from its left
      // end; for a 200 px axis that is about 10 px. The range allows for pixel rounding.
      Assert.InRange(p0.X - left, (right - left) / 20 - 2, (right - left) / 20 + 1);
      // Grid lines stand at 1 through 9; the lines at 0 and 10 are axes and have the axis color.
      Assert.Equal(9, Gui.Xs(plain, p2.Y + 3, Grid).Count);
      // A mark of the default size reaches at least 2 px left of its point's center.
      Assert.True(Gui.Near(plain, new Point(p1.X - 2, p1.Y), 1, c => c.ToArgb() == graph.MarkColor.ToArgb()));
      int top = Gui.Ys(plain, p1.X, Axis).First(), bottom = Gui.Ys(plain, p1.X, Axis).Last();
      // In the vertical axis's column, axis pixels run TickSize below the horizontal axis: the
      // tick under it.
      Assert.Equal(bottom + graph.TickSize, Gui.Ys(plain, left, Axis).Last());

      // The title, labels and larger ticks take room, so the plot area shrinks on each side that
      // gains text, as checked below.
      graph.Text = "Curva";
      graph.XLabel = "x";
      graph.YLabel = "y";
      graph.BorderStyle = BorderStyle.None;
      graph.TickSize = 10;
      graph.MarkSize = 5;
      Bitmap titled = Gui.Paint(graph);
      p1 = Gui.Where(graph, 1);
      int titledLeft = Gui.Xs(titled, p1.Y, Axis).First(), titledBottom = Gui.Ys(titled, p1.X, Axis).Last();
      Assert.True(Gui.Ys(titled, p1.X, Axis).First() > top + 5 && titledBottom < bottom - 5 && titledLeft > left + 10);
      // The tick under the axis now measures the new TickSize of 10.
      Assert.Equal(titledBottom + 10, Gui.Ys(titled, titledLeft, Axis).Last());
      // MarkSize 5 makes the mark reach 5 px left of its center.
      Assert.True(Gui.Near(titled, new Point(p1.X - 5, p1.Y), 1, c => c.ToArgb() == graph.MarkColor.ToArgb()));
      // With no border the corner pixel shows the background; the default border paints it in
      // another color.
      Assert.Equal(graph.BackColor.ToArgb(), titled.GetPixel(0, 0).ToArgb());
      Assert.NotEqual(graph.BackColor.ToArgb(), plain.GetPixel(0, 0).ToArgb());
    }

    [Fact]
    public void DateAndTimeAxesStepByTheIntervalTables()
    {
      DateTime day = new DateTime(2024, 3, 1);
      // Seven hours of datetime take a tick an hour: six grid lines inside 0..7 h.
      Plot(ColType.datetime, typeof(DateTime), day, 1.0, day.AddHours(3), 1.0, day.AddHours(7), 1.0);
      Bitmap dates = Gui.Paint(graph);
      Point p0 = Gui.Where(graph, 0);
      int top = Gui.Ys(dates, p0.X + 1, Axis).First(), bottom = Gui.Ys(dates, p0.X + 1, Axis).Last();
      // Hours 1 through 6 give six grid lines; 0 and 7 are the axis ends.
      Assert.Equal(6, Gui.Xs(dates, top + 2, Grid).Count);
      // The tick labels stand rotated under the axis, taking more room than a line of text.
      Assert.True(graph.Height - bottom > 3 * graph.Font.Height);

      // 100 seconds take a tick each 10 s: nine grid lines inside 0..100 s.
      Plot(ColType.time, typeof(TimeSpan), TimeSpan.Zero, 1.0, TimeSpan.FromSeconds(40), 1.0, TimeSpan.FromSeconds(100), 1.0);
      Bitmap times = Gui.Paint(graph);
      // top comes from the datetime plot, so the plot's top edge must stay where it was for this
      // row to fall just inside the plot.
      Assert.Equal(9, Gui.Xs(times, top + 2, Grid).Count);

      // One time in whole seconds leaves no range after rounding to the tick; the axis still gets one.
      Plot(ColType.time, typeof(TimeSpan), TimeSpan.FromSeconds(30), 1.0);
      Bitmap one = Gui.Paint(graph);
      Point p = Gui.Where(graph, 0);
      // The lone point lies strictly between the ends of the horizontal axis, so the axis spans a
      // nonzero range around 30 s.
      Assert.True(Gui.Xs(one, p.Y, Axis).First() < p.X && p.X < Gui.Xs(one, p.Y, Axis).Last());
    }

    [Fact]
    public void ParabolaThroughThreePointsAndToItsZero()
    {
      // y = 4x - x^2 through (0,0), (1,3), (4,0): at x = 2 it peaks at 4, the top of the plot.
      graph.Parabola = true;
      Plot(0, 0, 1, 3, 4, 0);
      Bitmap b = Gui.Paint(graph);
      Point p0 = Gui.Where(graph, 0), p1 = Gui.Where(graph, 1);
      int top = Gui.Ys(b, p1.X, Axis).First();
      // p0 is x = 0 and p1 is x = 1, so p0.X + 2 * (p1.X - p0.X) is the column of x = 2; the peak
      // value 4 is the maximum of y, on the top axis row.
      Point peak = new Point(p0.X + 2 * (p1.X - p0.X), top);
      Assert.True(Gui.Near(b, peak, 2, Red));

      // Through (0,0), (1,3), (2,4) the same curve ends at x = 2; to its zero, it goes on to 4.
      Plot(0, 0, 1, 3, 2, 4);
      // Painting moves the points for the new data; end is the column of x = 2, where the curve
      // stops at the last point.
      Gui.Paint(graph);
      int end = Gui.Where(graph, 2).X;
      graph.ParabolaToZero = true;
      b = Gui.Paint(graph);
      p0 = Gui.Where(graph, 0);
      // The plot's width does not change and x now runs 0..4, so x = 2 falls about halfway between
      // p0 and the old end column.
      Assert.InRange(Gui.Where(graph, 2).X - p0.X, (end - p0.X) / 2 - 2, (end - p0.X) / 2 + 2);
      // The old end column now stands for x = 4, where the curve meets y = 0 at p0's height.
      Assert.True(Gui.Near(b, new Point(end, p0.Y), 2, Red));
    }

    [Fact]
    public void OnePointParabolaPeaksAtZeroAndEndsAtTwiceX()
    {
      // Through (3, 6): y = 8 - 6x^2/27, so x runs 0..6 and y 0..8.
      graph.Parabola = true;
      Plot(3, 6);
      Bitmap b = Gui.Paint(graph);
      Point p = Gui.Where(graph, 0);
      int left = Gui.Xs(b, p.Y, Axis).First(), right = Gui.Xs(b, p.Y, Axis).Last();
      int top = Gui.Ys(b, p.X, Axis).First(), bottom = Gui.Ys(b, p.X, Axis).Last();
      // x = 3 is the middle of 0..6.
      Assert.InRange(p.X, (left + right) / 2 - 2, (left + right) / 2 + 2);
      // y = 6 is three quarters of the way up 0..8; on a 160 px plot that is 120 px above the
      // bottom.
      Assert.InRange(p.Y, bottom - (bottom - top) * 3 / 4 - 2, bottom - (bottom - top) * 3 / 4 + 2);
      // The curve starts at its peak (0, 8), top left, and ends at (6, 0), bottom right.
      Assert.True(Gui.Near(b, new Point(left, top), 2, Red));
      Assert.True(Gui.Near(b, new Point(right, bottom), 2, Red));
    }

    [Fact]
    public void HitTestFindsPaintedPointsOnly()
    {
      DataTable table = Plot(1, 1, 2, 3);
      Gui.Paint(graph);
      Point p = Gui.Where(graph, 1);
      // A point 3 px off in both directions is within the tolerance of 5 and still finds point 1.
      Assert.Equal(1, graph.HitTest(new Point(p.X + 3, p.Y - 3), 5));
      // 9 px away is beyond the tolerance, giving -1.
      Assert.Equal(-1, graph.HitTest(new Point(p.X + 9, p.Y), 5));
      table.Rows.Clear();
      Gui.Paint(graph);
      // After clearing and repainting, the old position finds nothing: HitTest goes by the last
      // paint.
      Assert.Equal(-1, graph.HitTest(p, 5));
    }

    [Fact]
    public void HighlightsEnlargeTheMarkAndSwitchTheLineColor()
    {
      DataTable table = Plot(0, 0, 1, 1, 2, 0, 3, 1);
      // Highlights is keyed by DataRow; here only row 1 is highlighted.
      graph.Highlights = new Hashtable { { table.Rows[1], true } };
      Bitmap b = Gui.Paint(graph);
      Point[] p = Enumerable.Range(0, 4).Select(i => Gui.Where(graph, i)).ToArray();
      Func<Color, bool> mark = c => c.ToArgb() == graph.MarkColor.ToArgb();
      // A highlighted mark is larger and reaches 4 px from its center; an ordinary one does not.
      Assert.True(Gui.Near(b, new Point(p[1].X - 4, p[1].Y), 1, mark));
      Assert.False(Gui.Near(b, new Point(p[2].X - 4, p[2].Y), 1, mark));
      // The segment before the highlighted point stays red; the segments from it onward are blue.
      Assert.True(Gui.Near(b, Middle(p[0], p[1]), 2, Red));
      Assert.True(Gui.Near(b, Middle(p[1], p[2]), 2, Blue));
      Assert.True(Gui.Near(b, Middle(p[2], p[3]), 2, Blue));
    }

    [Fact]
    public void FailureWhilePlottingIsDrawnAsText()
    {
      graph.Parabola = true;
      // Two points share x = 1 with different y, so no parabola passes through all three and
      // plotting fails; the control draws no axes and writes text near the top left in ForeColor.
      Plot(1, 1, 1, 2, 3, 0);
      Bitmap b = Gui.Paint(graph);
      Assert.Empty(Gui.Xs(b, b.Height / 2, Axis));
      Assert.True(Gui.Near(b, new Point(40, 12), 10, c => c.ToArgb() == graph.ForeColor.ToArgb()));
    }
  }
}
