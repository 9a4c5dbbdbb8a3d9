/*
 * Lets callers drive the curve graph without its concrete type: colors, axis labels, mark and tick
 * sizes, parabola options, the DataTable it plots and a point hit test.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;

namespace InputCurve {

	public interface IInputCurveControl {
		
		// InputCurveControl
		string Text { get; set; }
		IntPtr Handle { get; }
		Color LineColor {get; set;}
    Color LineColor2 {get; set;}
    Color MarkColor {get; set;}
		Color AxisColor {get;set;}
    DataTable DataTable {get;set;}
    Hashtable Highlights {get;set;}
    BorderStyle BorderStyle {get; set;}
    string XLabel {get;set;}
    string YLabel {get;set;}
    int MarkSize {get;set;}
    int TickSize {get;set;}
    bool Parabola {get; set;}
    bool ParabolaToZero {get; set;}

		/// <summary>
		/// InputCurveForm treats a non-negative result as a row index.
		/// </summary>
		int HitTest(Point position, int range);
  }
}
