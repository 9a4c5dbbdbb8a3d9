/*
 * Exposes the curve editor dialog: Form members for showing it modally, plus the data rows, grid,
 * graph, edit permissions, change and closing flags, typed columns, row data and per-row
 * highlights.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace InputCurve {
	public interface IInputCurveForm {
		
		// Form
		string Text { get;set; }
		IntPtr Handle { get; }
		DialogResult DialogResult {get; set;}
		Icon Icon {get; set;}
		DialogResult ShowDialog();
		DialogResult ShowDialog(IWin32Window Owner);
		// InputCurveForm
    DataRowCollection Data {get;}
    DataGridView DataGridView {get;}
    InputCurveControl Graph {get;}
    bool AllowDelete {get; set;}
    bool AllowEdit {get; set;}
    bool AllowNew {get; set;}
    bool DataChanged {get; set;}
    bool ConfirmClosing {get; set;}
    /// <summary>
    /// When nonzero, closing with OK is refused unless exactly this many rows are highlighted.
    /// </summary>
    int RequiredHighlights {get; set;}
    void AddColumn(string name);
    void AddData(double x, double y);
		void AddData(params double[] data);
    DataRow GetRow(int index);
    /// <summary>
    /// Returns date columns as whole seconds since 1970 local time and time columns in seconds.
    /// </summary>
    double GetData(int index, int column);
    int GetDataCount();
    void AddColumn(string name, System.Type type);
    void AddData(object x, double y);
    void AddColumn(string name, InputCurve.ColType colType);
    bool GetHighlight(int index);
    void SetHighlight(int index, bool flag);
    void ResetHighlights();		
	}
}
