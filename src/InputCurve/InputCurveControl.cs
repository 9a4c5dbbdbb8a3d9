/*
 * A Windows Forms control that plots the rows of a DataTable as a graph with marked points, a
 * grid, axes and tick labels, and can draw a parabola in place of the polyline. Each property
 * setter stores its value and calls Invalidate, so the change appears on the next paint. OnPaint
 * draws the border, the title, the X label and the rotated Y label, shrinking the client rectangle
 * after each one, then passes what is left to drawPoints. drawPoints fills the points field with
 * data values, works out ranges and ticks, draws the graph, and then overwrites points with pixel
 * positions that HitTest searches until the next paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.ComponentModel;
using ExtMath;

namespace InputCurve
{
  public class InputCurveControl: Control, IInputCurveControl
  {
    /// <summary>
    /// Tick steps in OLE date units (days): one minute, one hour, one day and one week. The
    /// trailing 0 stops the search loop in drawPoints.
    /// </summary>
    private static double[] DateIntervals = new double[] { 1.0 / 24.0 / 60.0, 1.0 / 24.0, 1, 7, 0 };
    /// <summary>
    /// Tick steps in seconds: 1 s, 10 s, 1 min, 10 min, 1 h, 6 h and 1 day. The trailing 0 stops
    /// the search loop in drawPoints.
    /// </summary>
    private static double[] TimeIntervals = new double[] { 1, 1 * 10, 1 * 60, 1 * 60 * 10, 60 * 60, 6 * 60 * 60, 24 * 60 * 60, 0 };
    public InputCurveControl()
    {
    }

    /// <summary>
    /// Column 0 supplies x and column 1 supplies y, which is cast straight to double. The X type
    /// comes from the "ColType" entry in column 0's ExtendedProperties and defaults to number when
    /// that entry is absent.
    /// </summary>
    private DataTable m_dataTable;
    [Category("Data")]
    public DataTable DataTable
    {
      get
      {
        return m_dataTable;
      }

      set
      {
        m_dataTable = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Designer reset hook. It clears the field directly, so unlike the setter it does not request
    /// a repaint.
    /// </summary>
    public void ResetDataTable()
    {
      m_dataTable = null;
    }

    public bool ShouldSerializeDataTable()
    {
      return m_dataTable != null;
    }

    /// <summary>
    /// Maps DataRow objects to bool values. A row found here with true gets a larger mark and
    /// switches the line color for the segments that follow it. A value that is not a bool fails
    /// the cast during paint.
    /// </summary>
    private Hashtable m_highlights = null;
    [Browsable(false)]
    public Hashtable Highlights
    {
      get
      {
        return m_highlights;
      }

      set
      {
        m_highlights = value;
        Invalidate();
      }
    }

    public void ResetHighlights()
    {
      m_highlights = null;
    }

    public bool ShouldSerializeHighlights()
    {
      return m_highlights != null;
    }

    private string m_xLabel = "";
    [Category("Axes")]
    [DefaultValue("")]
    [Description("The X axis label.")]
    public string XLabel
    {
      get
      {
        return m_xLabel;
      }
      set
      {
        if (m_xLabel != value)
        {
          m_xLabel = value;
          Invalidate();
        }
      }
    }

    private string m_yLabel = "";
    [Category("Axes"), DefaultValue("")]
    [Description("The Y axis label.")]
    public string YLabel
    {
      get
      {
        return m_yLabel;
      }
      set
      {
        if (m_yLabel != value)
        {
          m_yLabel = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Half the side of each point's square mark, in pixels. A highlighted point gets a second
    /// square twice this size.
    /// </summary>
    private int m_markSize = 2;
    [Category("Appearance"), DefaultValue(2)]
    [Description("The mark size for the points.")]
    public int MarkSize
    {
      get
      {
        return m_markSize;
      }
      set
      {
        if (m_markSize != value)
        {
          m_markSize = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Pixels by which ticks and grid lines reach past the plot frame. It is also the gap kept
    /// between the frame and the X tick labels.
    /// </summary>
    private int m_tickSize = 4;
    [Category("Axes"), DefaultValue(4)]
    [Description("The tick size for the axes.")]
    public int TickSize
    {
      get
      {
        return m_tickSize;
      }
      set
      {
        if (m_tickSize != value)
        {
          m_tickSize = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Fixed3D draws a sunken border, any other value except None draws a flat one, and None draws
    /// no border.
    /// </summary>
    private BorderStyle m_borderStyle = BorderStyle.Fixed3D;
    [Category("Appearance"), DefaultValue(BorderStyle.Fixed3D)]
    public BorderStyle BorderStyle
    {
      get
      {
        return m_borderStyle;
      }

      set
      {
        if (m_borderStyle != value)
        {
          m_borderStyle = value;
          Invalidate();
        }
      }
    }

    private Color m_lineColor = Color.Red;
    [Category("Appearance"), Description("The line color used to draw the graph.")]
    public virtual Color LineColor
    {
      get
      {
        return m_lineColor;
      }

      set
      {
        if (m_lineColor != value)
        {
          m_lineColor = value;
          Invalidate();
        }
      }
    }
    /// <summary>
    /// The default here must match the field initializer, or the designer will serialize or reset
    /// to the wrong color.
    /// </summary>
    public void ResetLineColor()
    {
      LineColor = Color.Red;
    }

    public bool ShouldSerializeLineColor()
    {
      return LineColor != Color.Red;
    }

    private Color m_lineColor2 = Color.Blue;
    [Category("Appearance"), Description("Alternate line color for segments between highlighted points.")]
    public virtual Color LineColor2
    {
      get
      {
        return m_lineColor2;
      }

      set
      {
        if (m_lineColor2 != value)
        {
          m_lineColor2 = value;
          Invalidate();
        }
      }
    }
    public void ResetLineColor2()
    {
      LineColor2 = Color.Blue;
    }

    public bool ShouldSerializeLineColor2()
    {
      return LineColor2 != Color.Blue;
    }

    private Color m_markColor = Color.Green;
    [Category("Appearance"), Description("The mark color used to draw the input points.")]
    public virtual Color MarkColor
    {
      get
      {
        return m_markColor;
      }

      set
      {
        if (m_markColor != value)
        {
          m_markColor = value;
          Invalidate();
        }
      }
    }
    public void ResetMarkColor()
    {
      MarkColor = Color.Green;
    }

    public bool ShouldSerializeMarkColor()
    {
      return MarkColor != Color.Green;
    }

    private Color m_axisColor = Color.Gray;
    [Category("Appearance"), Description("The axis color used to draw the axes.")]
    public virtual Color AxisColor
    {
      get
      {
        return m_axisColor;
      }

      set
      {
        if (m_axisColor != value)
        {
          m_axisColor = value;
          Invalidate();
        }
      }
    }
    public void ResetAxisColor()
    {
      AxisColor = Color.Gray;
    }

    public bool ShouldSerializeAxisColor()
    {
      return AxisColor != Color.Gray;
    }

    private Color m_gridColor = Color.LightGray;
    [Category("Appearance"), Description("The grid color.")]
    public virtual Color GridColor
    {
      get
      {
        return m_gridColor;
      }

      set
      {
        if (m_gridColor != value)
        {
          m_gridColor = value;
          Invalidate();
        }
      }
    }
    public void ResetGridColor()
    {
      GridColor = Color.LightGray;
    }

    public bool ShouldSerializeGridColor()
    {
      return GridColor != Color.LightGray;
    }

    /// <summary>
    /// A curve appears only with three rows, with one row whose x and y are both positive, or in
    /// design mode with no rows. For any other count the coefficient a stays 0, and the polyline is
    /// drawn instead.
    /// </summary>
    private bool m_flagParabola = false;
    [Category("Behavior"), DefaultValue(false)]
    [Description("Draw a parabola when there are 3 points or 1 point? (with 1 point, infer the other two)")]
    public bool Parabola
    {
      get {
        return m_flagParabola;
      }
      set {
        if (m_flagParabola != value)
        {
          m_flagParabola = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Applies only when the parabola comes from three rows (or the design preview). The one-row
    /// curve already ends at its root.
    /// </summary>
    private bool m_flagParabolaToZero = false;
    [Category("Behavior"), DefaultValue(false)]
    [Description("Extend the X range to include the rightmost 0 of the parabola?")]
    public bool ParabolaToZero
    {
      get {
        return m_flagParabolaToZero;
      }
      set {
        if (m_flagParabolaToZero != value)
        {
          m_flagParabolaToZero = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Uses the pixel positions saved by the last paint and returns the first row index whose mark
    /// lies within range pixels on both axes, so the hit area is a square. It returns -1 before any
    /// paint, after painting an empty table, or when nothing is close enough.
    /// </summary>
    public int HitTest(Point position, int range)
    {
      if (points != null)
      {
        for (int index = 0, length = points.GetLength(0); index < length; index++)
        {
          if (Math.Abs(position.X - points[index, 0]) <= range &&
            Math.Abs(position.Y - points[index, 1]) <= range)
            return index;
        }
      }
      return -1;
    }

    /// <summary>
    /// Holds data values while drawPoints computes the ranges, then is overwritten with screen
    /// coordinates for HitTest. Each paint clears it first, so an empty or missing table leaves no
    /// positions.
    /// </summary>
    double[,] points;

    /// <summary>
    /// Snaps min down and max up to multiples of 10^floor(log10(range)-0.7) and sets tick to
    /// 10^floor(log10(range)-0.2). For 3..47 the range is 44, the factor is 1, so the bounds stay
    /// 3..47 and the tick is 10. For a range of 5 the factor is 0.1 and the tick is 1. A zero range
    /// such as 5..5 widens to 4..6 with tick 0, which means no grid lines are drawn.
    /// </summary>
    static void adjust(ref double min, ref double max, ref double tick)
    {
      double range = max - min;
      if (range > 0)
      {
        double magnitude = Math.Log10(range);
        double factor = Math.Pow(10, Math.Floor(magnitude - 0.7));
        min = Math.Floor(min / factor) * factor;
        max = Math.Ceiling(max / factor) * factor;
        tick = Math.Pow(10, Math.Floor(magnitude - 0.2));
      }
      else
      {
        min = Math.Floor(min - 0.001);
        max = Math.Ceiling(max + 0.001);
        tick = 0;
      }
    }

    /// <summary>
    /// Solves the 3x3 system a x² + b x + c = y for the first three rows of points, using the
    /// ExtMath Matrix type. The result is the parabola through those three points.
    /// </summary>
    static void evalParabola(double[,] points, ref double a, ref double b, ref double c)
    {
      Matrix m = new Matrix(3, 3);
      Matrix v = new Matrix(3, 1);
      for (int row = 0; row <= 2; row++)
      {
        m[row, 0] = points[row, 0] * points[row, 0];
        m[row, 1] = points[row, 0];
        m[row, 2] = 1;
        v[row, 0] = points[row, 1];
      }
      Matrix answer = m.Solve(v);
      a = answer[0, 0];
      b = answer[1, 0];
      c = answer[2, 0];
    }

    /// <summary>
    /// Date values use the short date pattern, and time values are seconds shown as a TimeSpan.
    /// Datetime values use the general pattern with spaces turned into line breaks, so the date and
    /// the time stack.
    /// </summary>
    static string formatLabel(double value, ColType colType)
    {
      switch (colType)
      {
        case ColType.number:
          break;
        case ColType.date:
          return DateTime.FromOADate(value).ToString("d");
        case ColType.time:
          return TimeSpan.FromSeconds(value).ToString();
        case ColType.datetime:
          return DateTime.FromOADate(value).ToString("G").Replace(' ', '\n');
      }
      return value.ToString();
    }

    /// <summary>
    /// Numbers are drawn horizontally, centered on x. Other types are rotated -90 degrees: drawing
    /// at (-y, x) in the rotated space lands on screen point (x, y). Far alignment makes the text
    /// run downward from the tick, and ResetTransform undoes the rotation.
    /// </summary>
    private void drawLabel(Graphics g, string label, SolidBrush textBrush, float x, float y, ColType colType)
    {
      StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap);
      if (colType == ColType.number)
      {
        stringFormat.Alignment = StringAlignment.Center;
        g.DrawString(label, this.Font, textBrush, x, y, stringFormat);
      }
      else
      {
        stringFormat.Alignment = StringAlignment.Far;
        stringFormat.LineAlignment = StringAlignment.Center;
        g.RotateTransform(-90);
        g.DrawString(label, this.Font, textBrush, -y, x, stringFormat);
        g.ResetTransform();
      }
      stringFormat.Dispose();
    }

    /// <summary>
    /// Collects the data, derives the axis ranges and ticks, draws the grid, labels and frame, then
    /// the marks and lines. Every pen and StringFormat created here is disposed at the end, unless
    /// an exception skips that step.
    /// </summary>
    private void drawPoints(Graphics g, Rectangle r, SolidBrush textBrush)
    {
      Pen[] linePens = new Pen[2];
      linePens[0] = new Pen(m_lineColor);
      linePens[1] = new Pen(m_lineColor2);
      Pen markPen = new Pen(m_markColor);
      Pen axisPen = new Pen(m_axisColor);
      Pen gridPen = new Pen(m_gridColor);
      int i;
      int n = 0;
      double x = 0, minX = 0, maxX = 0, y = 0;
      double minY = 0, maxY = 0, xTick = 0, yTick = 0;
      double a = 0, b = 0, c = 0;
      ColType colType = ColType.number;
      bool[] highlighted = null;
      // Cleared first so that HitTest finds nothing when the table is missing or empty.
      points = null;
      if (m_dataTable != null)
      {
        if (m_dataTable.Columns.Count > 0)
        {

          System.Object o = m_dataTable.Columns[0].ExtendedProperties["ColType"];
          if (o != null)
            colType = (ColType)o;
        }

        n = m_dataTable.Rows.Count;
        if (n > 0)
        {
          points = new double[n, 2];
          highlighted = new bool[n];
        }
      }
      for (i = 0; i < n; i++)
      {
        DataRow dr = m_dataTable.Rows[i];
        switch (colType)
        {
          case ColType.number:
            // Column 0 must hold double, DateTime or TimeSpan to match the ColType, or the cast
            // throws. OnPaint catches the exception and shows it.
            x = (double)dr[0];
            break;
          case ColType.date:
          case ColType.datetime:
            x = ((DateTime)dr[0]).ToOADate();
            break;
          case ColType.time:
            x = ((TimeSpan)dr[0]).TotalSeconds;
            break;
          default:
            throw new NotSupportedException();
        }
        y = (double)dr[1];
        points[i, 0] = x;
        points[i, 1] = y;
        // Rows that are absent from Highlights count as not highlighted.
        if (m_highlights != null && m_highlights.Contains(dr))
          highlighted[i] = (bool)m_highlights[dr];
        else
          highlighted[i] = false;
        // The first row seeds all four bounds. Later rows only widen them.
        if (i == 0)
        {
          minX = maxX = x;
          minY = maxY = y;
        }
        else
        {
          if (x < minX)
            minX = x;
          if (y < minY)
            minY = y;
          if (x > maxX)
            maxX = x;
          if (y > maxY)
            maxY = y;
        }
      }
      if (m_flagParabola)
      {
        switch (n)
        {
          // Design-time preview curve y = -x² + x + 1 over -1..1, so the control shows a parabola
          // before any data is bound.
          case 0:
            if (DesignMode)
            {
              a = -1;
              b = 1;
              c = 1;
              minX = -1;
              maxX = 1;
              minY = -1;
              maxY = 1;
            }
            break;
          case 1:
            // With one point (x, y), the parabola y' = 4y/3 - y x'^2/(3x^2) passes through it,
            // peaks at x = 0 and meets zero at 2x. For (3, 6): a = -6/27, c = 8, range 0..6.
            if (x > 0 && y > 0)
            {
              a = -y / (3 * x * x);
              b = 0;
              c = 4 * y / 3;
              minX = 0;
              maxX = 2 * x;
              minY = 0;
              maxY = c;
            }
            break;
          // With any other row count, a, b and c stay 0 unless set above.
          case 3:
            evalParabola(points, ref a, ref b, ref c);
            break;
        }
        // The one-row curve already has its range set, so it skips the root and vertex
        // adjustments.
        if (a != 0 && n != 1)
        {
          if (m_flagParabolaToZero)
          {
            // If the parabola has no real root, Math.Sqrt returns NaN. The comparison with maxX is
            // then false, and the range is left as it was.
            double e2 = Math.Sqrt(b * b - 4 * a * c);
            double z0 = (-b + e2) / (2 * a);
            double z1 = (-b - e2) / (2 * a);
            x = Math.Max(z0, z1);
            if (x > maxX)
            {
              maxX = x;
              if (minY > 0)
                minY = 0;
              if (maxY < 0)
                maxY = 0;
            }
          }
          // The vertex at x = -b/2a is added to the Y range only when it lies strictly inside the
          // X range. For a=-1, b=1, c=1 the vertex is (0.5, 1.25).
          x = -b / (2 * a);
          if (x > minX && x < maxX)
          {
            y = c - b * b / (4 * a);
            if (y < minY)
              minY = y;
            if (y > maxY)
              maxY = y;
          }
        }
      }
      if (colType == ColType.number)
        adjust(ref minX, ref maxX, ref xTick);
      else
      {
        // Picks the first step whose tenfold covers the span. A 20-day date span passes over
        // minute, hour and day, since 10 days is too short, and takes 7 days. A 300-second time
        // span takes 60 s. Spans beyond every step keep the fallback: about an eighth of the span,
        // counted in whole days.
        double diff = maxX - minX;
        double[] intervals = null;
        switch (colType)
        {
          case ColType.date:
          case ColType.datetime:
            xTick = Math.Ceiling(diff / 8);
            intervals = DateIntervals;
            break;
          case ColType.time:
            minX = Math.Floor(minX);
            maxX = Math.Ceiling(maxX);
            xTick = Math.Ceiling(diff / (8.0 * 86400.0)) * 86400.0;
            intervals = TimeIntervals;
            break;
        }
        i = 0;
        while (intervals[i] != 0)
        {
          if (diff <= intervals[i] * 10)
          {
            xTick = intervals[i];
            break;
          }
          i++;
        }
        // Aligns both ends on whole multiples of the chosen step.
        minX = Math.Floor(minX / xTick) * xTick;
        maxX = Math.Ceiling(maxX / xTick) * xTick;
        // A range still zero (one time in whole seconds, or no rows) is widened by a tick each way.
        if (maxX == minX)
        {
          minX -= xTick;
          maxX += xTick;
        }
      }
      // The Y axis is always numeric and goes through adjust.
      adjust(ref minY, ref maxY, ref yTick);

      string s1 = formatLabel(minX, colType);
      string s2 = formatLabel(maxX, colType);
      string s3 = minY.ToString();
      string s4 = maxY.ToString();
      SizeF sz1 = g.MeasureString(s1, this.Font, r.Width);
      SizeF sz2 = g.MeasureString(s2, this.Font, r.Width);
      SizeF sz3 = g.MeasureString(s3, this.Font, r.Width);
      SizeF sz4 = g.MeasureString(s4, this.Font, r.Width);
      // The widest Y end label decides how far the plot starts from the left.
      float leftOffset = Math.Max(sz3.Width, sz4.Width);
      StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
      StringFormat sf2 = new StringFormat(StringFormatFlags.NoWrap);
      sf.Alignment = StringAlignment.Center;
      sf2.Alignment = StringAlignment.Far;
      // sf2 right-aligns the Y labels against the axis and centers each one vertically on its
      // tick.
      sf2.LineAlignment = StringAlignment.Center;

      // (cx0, cy0) is the plot's top-left corner and (cx1, cy1) its bottom-right. The margins
      // leave room for the end labels and the ticks.
      float cx0 = r.Left + leftOffset + this.m_tickSize;
      float cy0 = r.Top + sz4.Height / 2f;
      float cx1 = r.Right - sz2.Width / 2 - 4;
      float cy1 = r.Bottom - sz1.Height - this.m_tickSize;
      // Rotated X labels swap their dimensions on screen, so the text height sets the right margin
      // and the longer label's width sets the bottom margin.
      if (colType != ColType.number)
      {
        cx1 = r.Right - sz2.Height / 2 - 4;
        cy1 = r.Bottom - Math.Max(sz1.Width, sz2.Width) - this.m_tickSize;
      }
      drawLabel(g, s1, textBrush, cx0, cy1 + this.m_tickSize, colType); // x tick label
      drawLabel(g, s2, textBrush, cx1, cy1 + this.m_tickSize, colType); // x tick label
      g.DrawString(s3, Font, textBrush, r.Left + leftOffset, cy1, sf2); // y tick label
      g.DrawString(s4, Font, textBrush, r.Left + leftOffset, cy0, sf2); // y tick label
      // The x range is never zero here, as adjust or the widening above sees to it; sfx and sfy map
      // data units to pixels with y growing downward.
      double sfx = (cx1 - cx0) / (maxX - minX);
      // The Y range is never zero either, because adjust widens a flat range.
      double sfy = (cy1 - cy0) / (maxY - minY);
      // Grid lines step outward from 0, or from the range end nearest 0. For -20..50 with tick 10,
      // the first loop draws 10 through 40 and the second draws -10. The strict comparisons leave
      // the frame edges alone, and 0 gets its own axis line below.
      if (xTick != 0)
      {
        x = Math.Max(minX, 0) + xTick;
        while (x < maxX)
        {
          float tx = (float)(cx0 + (x - minX) * sfx);
          drawLabel(g, formatLabel(x, colType), textBrush, tx, cy1 + this.m_tickSize, colType); // x tick label
          g.DrawLine(gridPen, tx, cy0, tx, cy1 + this.m_tickSize); // tick
          x += xTick;
        }
        x = Math.Min(maxX, 0) - xTick;
        while (x > minX)
        {
          float tx = (float)(cx0 + (x - minX) * sfx);
          drawLabel(g, formatLabel(x, colType), textBrush, tx, cy1 + this.m_tickSize, colType); // x tick label
          g.DrawLine(gridPen, tx, cy0, tx, cy1 + this.m_tickSize); // tick
          x -= xTick;
        }
      }
      if (yTick != 0)
      {
        y = Math.Max(minY, 0) + yTick;
        while (y < maxY)
        {
          float ty = (float)(cy1 - (y - minY) * sfy);
          // Casting to decimal rounds away the floating-point residue that builds up from adding
          // yTick repeatedly, so labels read as 0.3 and not as a long fraction.
          g.DrawString(((decimal)y).ToString(), Font, textBrush, r.Left + leftOffset, ty, sf2); // y tick label
          g.DrawLine(gridPen, cx0 - this.m_tickSize, ty, cx1, ty); // tick
          y += yTick;
        }
        y = Math.Min(maxY, 0) - yTick;
        while (y > minY)
        {
          float ty = (float)(cy1 - (y - minY) * sfy);
          g.DrawString(((decimal)y).ToString(), Font, textBrush, r.Left + leftOffset, ty, sf2); // y tick label
          g.DrawLine(gridPen, cx0 - this.m_tickSize, ty, cx1, ty); // tick
          y -= yTick;
        }
      }
      // The frame is drawn after the grid so it stays on top.
      g.DrawLine(axisPen, cx0, cy0, cx0, cy1 + this.m_tickSize); // left line
      g.DrawLine(axisPen, cx0 - this.m_tickSize, cy0, cx1, cy0); // top line
      g.DrawLine(axisPen, cx1, cy0, cx1, cy1 + this.m_tickSize); // right line
      g.DrawLine(axisPen, cx0 - this.m_tickSize, cy1, cx1, cy1); // bottom line
      // The zero line and label are drawn in the axis color, but only when 0 lies strictly inside
      // the range.
      if (minX < 0 && maxX > 0)
      {
        x = cx0 + (0 - minX) * sfx;
        drawLabel(g, formatLabel(0, colType), textBrush, (float)x, cy1 + this.m_tickSize, colType); // 0 tick label
        g.DrawLine(axisPen, (float)x, cy0, (float)x, cy1 + this.m_tickSize); // 0 tick
      }
      if (minY < 0 && maxY > 0)
      {
        y = cy1 - (0 - minY) * sfy;
        g.DrawString("0", Font, textBrush, r.Left + leftOffset, (float)y, sf2); // 0 tick label
        g.DrawLine(axisPen, cx0 - this.m_tickSize, (float)y, cx1, (float)y); // 0 tick
      }

      // From here on, points holds pixel positions, which is what HitTest reads.
      for (i = 0; i < n; i++)
      {
        points[i, 0] = cx0 + (points[i, 0] - minX) * sfx;
        points[i, 1] = cy1 - (points[i, 1] - minY) * sfy;
        g.DrawRectangle(markPen, (float)points[i, 0] - m_markSize, (float)points[i, 1] - m_markSize, m_markSize * 2, m_markSize * 2);
        if (highlighted[i])
          g.DrawRectangle(markPen, (float)points[i, 0] - m_markSize * 2, (float)points[i, 1] - m_markSize * 2, m_markSize * 4, m_markSize * 4);
      }
      // Antialiasing is used only for the curve or lines and is set back to Default afterward.
      g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
      // Samples the curve every 8 pixels of X and converts back to data units. The clip keeps any
      // part outside the Y range inside the plot. On the first pass tx equals lx, so that pass
      // only records the starting point.
      if (m_flagParabola && a != 0)
      {
        double lx = cx0;
        double ly = 0;
        double tx;
        double ty = 0;
        g.SetClip(RectangleF.FromLTRB(cx0, cy0, cx1 + 1, cy1 + 1));
        for (tx = cx0; tx < cx1; tx += 8)
        {
          x = (tx - cx0) / sfx + minX;
          y = a * x * x + b * x + c;
          ty = cy1 - (y - minY) * sfy;
          if (tx != lx)
            g.DrawLine(linePens[0], (float)lx, (float)ly, (float)tx, (float)ty);
          lx = tx;
          ly = ty;
        }
        // The last segment ends exactly at the right edge, where the x value is maxX.
        if (lx < cx1)
        {
          y = a * maxX * maxX + b * maxX + c;
          ty = cy1 - (y - minY) * sfy;
          g.DrawLine(linePens[0], (float)lx, (float)ly, cx1, (float)ty);
        }
      }
      else
      {
        // Each highlighted point flips the pen for the segments after it. With rows 1 and 3
        // highlighted, segment 0-1 uses LineColor, segments 1-2 and 2-3 use LineColor2, and
        // segment 3-4 uses LineColor again. With fewer than two rows nothing is drawn.
        int j = 0;
        for (i = 0; i < n - 1; i++)
        {
          if (highlighted[i])
            j++;
          g.DrawLine(linePens[j % 2], (float)points[i, 0], (float)points[i, 1], (float)points[i + 1, 0], (float)points[i + 1, 1]);
        }
      }
      g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
      foreach (Pen pen in linePens)
        pen.Dispose();
      markPen.Dispose();
      axisPen.Dispose();
      gridPen.Dispose();
      sf.Dispose();
      sf2.Dispose();
    }

    /// <summary>
    /// Each decoration takes its space out of rect before the plot is drawn: the border, the title
    /// at the top, the X label at the bottom, then the Y label on the left.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      SolidBrush textBrush = new SolidBrush(this.ForeColor);
      Rectangle rect = this.ClientRectangle;
      RectangleF r;
      SizeF sz;
      StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
      sf.Alignment = StringAlignment.Center;
      sf.Trimming = StringTrimming.EllipsisCharacter;

      // Paint border
      if (m_borderStyle != BorderStyle.None)
      {
        int borderWidth = SystemInformation.Border3DSize.Width;
        int borderHeight = SystemInformation.Border3DSize.Height;
        ControlPaint.DrawBorder3D(e.Graphics, rect, m_borderStyle == BorderStyle.Fixed3D ? Border3DStyle.Sunken : Border3DStyle.Flat);
        // Moves inward by the system's 3D border size on each side, even for the flat style.
        rect = Rectangle.FromLTRB(rect.Left + borderWidth, rect.Top + borderHeight, rect.Right - borderWidth, rect.Bottom - borderHeight);
      }

      // Paint title
      if (this.Text.Length > 0)
      {
        // The title is centered and trimmed with an ellipsis when too wide, and the plot area
        // starts below its measured height.
        sz = e.Graphics.MeasureString(this.Text, this.Font, rect.Width, sf);
        e.Graphics.DrawString(this.Text, this.Font, textBrush, rect, sf);
        rect = Rectangle.FromLTRB(rect.Left, rect.Top + (int)sz.Height, rect.Right, rect.Bottom);
      }
      // Paint bottom label
      if (m_xLabel != null && m_xLabel.Length > 0)
      {
        sz = e.Graphics.MeasureString(m_xLabel, this.Font, rect.Width, sf);
        r = new RectangleF(rect.Left + (rect.Width - sz.Width) / 2, rect.Bottom - sz.Height, sz.Width, sz.Height);
        e.Graphics.DrawString(m_xLabel, this.Font, textBrush, r, sf);
        rect = Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom - (int)sz.Height);
      }
      // Paint left label
      if (m_yLabel != null && m_yLabel.Length > 0)
      {
        sz = e.Graphics.MeasureString(m_yLabel, this.Font, rect.Height);
        // In the -90 degree rotated space, x is the negated screen y. This offset centers the text
        // vertically in the remaining area, and the text's height becomes the strip taken from the
        // left.
        r = new RectangleF((rect.Height - sz.Width) / 2 - rect.Bottom, rect.Left, sz.Width, sz.Height);
        e.Graphics.RotateTransform(-90);
        e.Graphics.DrawString(m_yLabel, this.Font, textBrush, r);
        e.Graphics.ResetTransform();
        rect = Rectangle.FromLTRB(rect.Left + (int)sz.Height, rect.Top, rect.Right, rect.Bottom);
      }
      // Any failure while plotting is written into the plot area as its message and stack trace,
      // and the exception does not propagate.
      try
      {
        drawPoints(e.Graphics, rect, textBrush);
      }
      catch (Exception ex)
      {
        e.Graphics.DrawString(ex.Message + "\n" + ex.StackTrace, this.Font, textBrush, rect);
      }
      textBrush.Dispose();
      sf.Dispose();
    }

    /// <summary>
    /// The whole layout depends on the client size, so every resize repaints.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      Invalidate();
    }

    /// <summary>
    /// Text is drawn as the title, so a change must repaint.
    /// </summary>
    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      Invalidate();
    }
  }
}
