// File InputCurveForm.cs

using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;

namespace InputCurve
{

	/// <summary>
	/// Stored in each column's ExtendedProperties under "ColType"; date and datetime both map to
	/// DateTime and differ only in grid format and width.
	/// </summary>
	public enum ColType { number, date, time, datetime };
	
	/// <summary>
	/// Dialog to edit tabular curve data alongside a graph.
	/// </summary>
	public class InputCurveForm : Form, IInputCurveForm
	{
		private DataSet dataSet1;
		private DataView dataView1;
		private DataTable dataTable1;
		private DataGridView dataGridView;
		private Splitter splitter1;
		private InputCurveControl inputCurveControl;
		private Panel panel0;
		private Button button1;
		private Button button2;
		private StatusStrip statusStrip1;
		private System.ComponentModel.Container components=null;
		/// <summary>
		/// Keys are DataRow objects, not indexes, so a highlight stays with its row when other rows
		/// are deleted; stays null until highlighting is needed.
		/// </summary>
		private System.Collections.Hashtable highlights=null;
		private bool m_dataChanged=false;
		private bool m_confirmClosing=false;
		private int m_requiredHighlights=0;

		public InputCurveForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Gives the grid the form's binding context, so the grid and the form share one
			// currency manager for dataView1.
			dataGridView.BindingContext=this.BindingContext;
			
   			dataTable1.ColumnChanged+=new System.Data.DataColumnChangeEventHandler(dataTable_ColumnChanged);
   			dataTable1.RowChanged+=new System.Data.DataRowChangeEventHandler(dataTable_RowChanged);
   			dataTable1.RowDeleted+=new System.Data.DataRowChangeEventHandler(dataTable_RowDeleted);
			// Keeps the graph axis labels in step with the first two column names.
			dataTable1.Columns.CollectionChanged+=new CollectionChangeEventHandler(ColumnsCollectionChanged);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputCurveForm));
			this.dataSet1 = new System.Data.DataSet();
			this.dataTable1 = new System.Data.DataTable();
			this.dataView1 = new System.Data.DataView();
			this.dataGridView = new System.Windows.Forms.DataGridView();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel0 = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.inputCurveControl = new InputCurve.InputCurveControl();
			((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.panel0.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataSet1
			// 
			this.dataSet1.DataSetName = "only to hold the DataTable";
			this.dataSet1.Locale = new System.Globalization.CultureInfo("en-US");
			this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.dataTable1});
			// 
			// dataTable1
			// 
			this.dataTable1.TableName = "Table1";
			// 
			// dataView1
			// 
			this.dataView1.Table = this.dataTable1;
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AutoGenerateColumns = true;
			this.dataGridView.DataSource = this.dataView1;
			this.dataGridView.Dock = System.Windows.Forms.DockStyle.Left;
			this.dataGridView.Location = new System.Drawing.Point(0, 0);
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.Size = new System.Drawing.Size(240, 224);
			this.dataGridView.TabIndex = 1;
			this.dataGridView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dataGridView_MouseDoubleClick);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(240, 0);
			this.splitter1.Name = "splitter";
			this.splitter1.Size = new System.Drawing.Size(4, 224);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// panel0
			// 
			this.panel0.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.panel0.Controls.Add(this.inputCurveControl);
			this.panel0.Controls.Add(this.splitter1);
			this.panel0.Controls.Add(this.dataGridView);
			this.panel0.Location = new System.Drawing.Point(8, 8);
			this.panel0.Name = "panel0";
			this.panel0.Size = new System.Drawing.Size(488, 224);
			this.panel0.TabIndex = 0;
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button1.Location = new System.Drawing.Point(328, 240);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 24);
			this.button1.TabIndex = 5;
			this.button1.Text = "&OK";
			// 
			// button2
			// 
			this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button2.Location = new System.Drawing.Point(416, 240);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(80, 24);
			this.button2.TabIndex = 6;
			this.button2.Text = "&Annulla";
			// 
			// statusStrip1
			// 
			this.statusStrip1.Location = new System.Drawing.Point(0, 264);
			this.statusStrip1.Name = "statusStrip";
			this.statusStrip1.Size = new System.Drawing.Size(504, 22);
			this.statusStrip1.TabIndex = 7;
			// 
			// inputCurveControl
			// 
			this.inputCurveControl.Cursor = System.Windows.Forms.Cursors.Cross;
			this.inputCurveControl.DataTable = this.dataTable1;
			this.inputCurveControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.inputCurveControl.Location = new System.Drawing.Point(244, 0);
			this.inputCurveControl.Name = "inputCurveControl";
			this.inputCurveControl.Size = new System.Drawing.Size(244, 224);
			this.inputCurveControl.TabIndex = 3;
			this.inputCurveControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.inputCurveControl_MouseClick);
			// 
			// InputCurveForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(504, 286);
			this.Controls.Add(this.panel0);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.statusStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(400, 200);
			this.Name = "InputCurveForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InputCurveForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.panel0.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Turns the grid's new-row line on only once the dialog loads (AllowNew still decides whether
		/// it shows): while it was on, the first AddData into the empty table made the grid start a
		/// blank row on dataView1, which the next move to another row committed.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			dataGridView.AllowUserToAddRows=true;
			base.OnLoad(e);
		}
		
		/// <summary>
		/// Permits the user to delete rows from the underlying DataView.
		/// </summary>
    public bool AllowDelete 
    { 
      get 
      { 
        return dataView1.AllowDelete; 
      }
      set 
      { 
        dataView1.AllowDelete=value;
      }
    }

    /// <summary>
		/// Permits the user to edit data in the underlying DataView.
		/// </summary>
    public bool AllowEdit 
    { 
      get 
      { 
        return dataView1.AllowEdit; 
      }
      set 
      { 
        dataView1.AllowEdit=value;
      }
    }

    /// <summary>
    /// Permits the user to add rows in this DataView.
    /// </summary>
    public bool AllowNew 
    { 
      get 
      { 
        return dataView1.AllowNew; 
      }
      set 
      { 
        dataView1.AllowNew=value;
      }
    }

    /// <summary>
    /// Gets and sets m_dataChanged.
    /// </summary>
    public bool DataChanged
    {
      get { return m_dataChanged; }
      set { m_dataChanged=value; }
    }

		/// <summary>
    /// Gets and sets m_confirmClosing.
    /// </summary>
    public bool ConfirmClosing
    {
      get { return m_confirmClosing; }
      set { m_confirmClosing=value; }
    }

  	/// <summary>
    /// Gets and sets m_requiredHighlights.
    /// </summary>
    [System.ComponentModel.DefaultValue(0)]
    public int RequiredHighlights
    {
      get { return m_requiredHighlights; }
      set 
      { 
        m_requiredHighlights=value; 
        // Creating the table here lets clicks toggle highlights at once, because highlightRow does
        // nothing while highlights is null.
        if (m_requiredHighlights!=0 && highlights==null)
        {
          highlights=new Hashtable();
          inputCurveControl.Highlights=highlights;
        }
      }
    }

    /// <summary>
		/// Resets m_requiredHighlights to zero (for unlimited selection).
    /// </summary>
		public void ResetRequiredHighlights()
    { 
			// Unlike ResetHighlights, this keeps the existing highlight table and its marks.
			m_requiredHighlights=0;
		}
		
		/// <summary>
		/// Gets the DataGridView control linked to this dialog.
		/// </summary>
    public DataGridView DataGridView
    {
      get { return dataGridView; }
    }
		
		/// <summary>
    /// Adds an additional column to the data table.
    /// </summary>
		public void AddColumn(string name)
		{
			DataColumn column=dataTable1.Columns.Add(name,typeof(double));
			setupColumn(column,ColType.number);
		}

		/// <summary>
    /// Adds an additional column to the data table.
    /// </summary>
		public void AddColumn(string name, System.Type type)
		{
			DataColumn column=dataTable1.Columns.Add(name,type);
			if (type==typeof(double))
				setupColumn(column,ColType.number);
			else if (type==typeof(System.DateTime))
				setupColumn(column,ColType.date);
			else if (type==typeof(System.TimeSpan))
				setupColumn(column,ColType.time);
			else throw new System.NotSupportedException();
		}

		/// <summary>
    /// Adds an additional column to the data table.
    /// </summary>
		public void AddColumn(string name, InputCurve.ColType colType)
		{
			DataColumn column=null;
			switch(colType) 
			{
				case InputCurve.ColType.number:
					column=dataTable1.Columns.Add(name,typeof(double));
					break;
				case InputCurve.ColType.date: case InputCurve.ColType.datetime:
					column=dataTable1.Columns.Add(name,typeof(System.DateTime));
					break;
				case InputCurve.ColType.time:
					column=dataTable1.Columns.Add(name,typeof(System.TimeSpan));
					break;
			}
			// An undefined colType leaves column null, and setupColumn then throws.
			setupColumn(column,colType);
		}

		private void setupColumn(DataColumn column, ColType colType)
		{
			column.ExtendedProperties.Add("ColType",colType);
			// AutoGenerateColumns may already have made a text box column named after the data
			// column, else one is added here; it is cast directly, so any other column type throws.
			DataGridViewTextBoxColumn dgvColumn=(DataGridViewTextBoxColumn) dataGridView.Columns[column.ColumnName];
			if (dgvColumn==null) dataGridView.Columns.Add(dgvColumn=new DataGridViewTextBoxColumn());
      dgvColumn.DataPropertyName=column.ColumnName;
      dgvColumn.Name=column.ColumnName;
      dgvColumn.HeaderText=column.ColumnName;
			dgvColumn.SortMode=DataGridViewColumnSortMode.NotSortable;
			if (colType==ColType.datetime) 
			{
        dgvColumn.DefaultCellStyle.Format="G";
				dgvColumn.Width=120;
			}
			else dgvColumn.Width=80;
		}

		/// <summary>
    /// Gets the rows of the data table.
    /// </summary>
		public DataRowCollection Data
    {
      get { return dataTable1.Rows; }
    }

    /// <summary>
    /// Adds a new row to the data table, where the first column is an object.
    /// </summary>
    public void AddData(object x, double y)
    {
      DataRow newRow=dataTable1.NewRow();
      newRow[0]=x;
      newRow[1]=y;
      dataTable1.Rows.Add(newRow);
    }

    /// <summary>
    /// Adds a new row to the data table, where both columns are double.
    /// </summary>
    public void AddData(double x, double y)
    {
      DataRow newRow=dataTable1.NewRow();
      // A double x is read as an OLE Automation date for DateTime columns and as seconds for
      // TimeSpan columns, e.g. 90 becomes 00:01:30.
      if (dataTable1.Columns[0].DataType==typeof(System.DateTime))
				newRow[0]=System.DateTime.FromOADate(x);
			else if (dataTable1.Columns[0].DataType==typeof(System.TimeSpan))
				newRow[0]=System.TimeSpan.FromSeconds(x);
			else newRow[0]=x;
      newRow[1]=y;
      dataTable1.Rows.Add(newRow);
    }
		
		/// <summary>
    /// Adds a new row to the data table.
    /// </summary>
    public void AddData(params double[] data)
		{
			DataRow newRow=dataTable1.NewRow();
      // Fills columns from index 0 in order; more values than columns throws.
      for (int i=0;i<data.Length; i++)	newRow[i]=data[i];
      dataTable1.Rows.Add(newRow);
    }

    /// <summary>
    /// Gets the row with the specified index.
    /// </summary>
    public DataRow GetRow(int index)
    { 
      return dataTable1.Rows[index]; 
    }

    /// <summary>
    /// Gets the specified number in the index row and specified column.
    /// </summary>
    public double GetData(int index, int column)
    {
			// Columns added without setupColumn have no "ColType" entry, and the cast throws.
			ColType colType=(ColType)dataTable1.Columns[column].ExtendedProperties["ColType"];
			switch(colType) 
			{
				default: throw new System.NotSupportedException();
				case InputCurve.ColType.number:
					return (double)dataTable1.Rows[index][column];
				case InputCurve.ColType.date: case InputCurve.ColType.datetime:
					// Dates become whole seconds since local midnight of 1 January 1970, e.g.
					// 1970-01-02 00:00:30 local gives 86430.
					DateTime d=new DateTime(1970, 1, 1, 0, 0, 0, 0,System.DateTimeKind.Local);
					TimeSpan span=((DateTime)dataTable1.Rows[index][column])-d;
					// Floor drops the fractional second, and dates before the base give negative
					// values.
					return System.Math.Floor(span.TotalSeconds);
				case InputCurve.ColType.time:
					// Fractional seconds are kept here, unlike the date case.
					return ((TimeSpan)dataTable1.Rows[index][column]).TotalSeconds;
			}
    }

    /// <summary>
    /// Gets the number of rows.
    /// </summary>
    public int GetDataCount()
    {
      return dataTable1.Rows.Count; 
    }

    /// <summary>
    /// Gets the associated InputCurveControl.
    /// </summary>
    public InputCurveControl Graph
    {
      get { return inputCurveControl; }
    }
		
		/// <summary>
    /// Marks the data as changed and redraws the graph control.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void dataTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
    {
			// Any edit, including rows added through AddData, sets the flag that ConfirmClosing
			// later checks.
			m_dataChanged=true;
      inputCurveControl.Invalidate();
    }

	
    public void dataTable_RowChanged(object sender, DataRowChangeEventArgs e)
    {
			m_dataChanged=true;
      inputCurveControl.Invalidate();
    }

    public void dataTable_RowDeleted(object sender, DataRowChangeEventArgs e)
    {
			// e.Row has already been deleted
			if (highlights!=null) highlights.Remove(e.Row);
      m_dataChanged=true; 
      inputCurveControl.Invalidate();
    }

    private void ColumnsCollectionChanged(object sender, CollectionChangeEventArgs e)
    {
      DataColumnCollection collection=(DataColumnCollection) sender;
			inputCurveControl.XLabel=(collection.Count>0) ? collection[0].ColumnName : "";
      inputCurveControl.YLabel=(collection.Count>1) ? collection[1].ColumnName : "";
    }

    private void InputCurveForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      string str;
      // if hilights are required, make sure there are sufficient hilights
      if (RequiredHighlights!=0 && DialogResult==DialogResult.OK)
      {
				int count=0;
				for (int i=0, n=dataTable1.Rows.Count; i<n; i++)
					if (GetHighlight(i)) count++;
				
        // Needs exactly the required number; too many blocks closing as well as too few.
        if (count!=RequiredHighlights)
        {
          if (RequiredHighlights==1)
            str="Evidenziare un punto.";
          else
            str=string.Format("Evidenziare {0} punti.",RequiredHighlights);
				System.Windows.Forms.MessageBox.Show(str,"Errore",MessageBoxButtons.OK,MessageBoxIcon.Error);
          e.Cancel = true; // cancel closing operation
					return;
        }
      }
      // if data has changed, offer option of confirm or cancel
      if (m_confirmClosing && m_dataChanged)
      {
        if (DialogResult==DialogResult.OK)
          str="I dati sono stati modificati. Confermi le modifiche?";
        else
          str="I dati sono stati modificati. Vuoi annullare?";
        // Answering No keeps the dialog open for either button.
        if (System.Windows.Forms.MessageBox.Show(str,"Conferma",
						MessageBoxButtons.YesNo,MessageBoxIcon.Question) != DialogResult.Yes)
          e.Cancel = true; // cancel closing operation
      }
    }	

    /// <summary>
    /// Get the highlight value for the specified row index.
    /// </summary>
    public bool GetHighlight(int index)
    {
      if (highlights!=null)
      {
        // The index is looked up in the table's row order, not in the grid's display order.
        object key=dataTable1.Rows[index];
        if (highlights.Contains(key))
          return (bool) highlights[key];
      }
      return false;
    }

    /// <summary>
    /// Set the highlight value for the specified row index.
    /// </summary>
    public void SetHighlight(int index, bool flag)
    {
      object key=dataTable1.Rows[index];
      // Creates the table on demand even when RequiredHighlights is zero, and hands it to the
      // graph so the graph sees the same marks.
      if (highlights==null) 
      {
        highlights=new Hashtable();
      }
      highlights[key]=flag;
      m_dataChanged=true;  
      inputCurveControl.Highlights=highlights;
    }  
		
		/// <summary>
    /// Resets all highlights.
    /// </summary>
    public void ResetHighlights()
    {
      // Also sets RequiredHighlights back to zero, so the closing check no longer applies.
      highlights=null; 
			m_requiredHighlights=0;
			inputCurveControl.ResetHighlights();
    }
    
		private void highlightRow(int index)
    {
      // Toggling is allowed only while edits are allowed and a highlight table exists.
      if (highlights!=null && dataView1.AllowEdit)
      {
				object key=dataTable1.Rows[index];
        if (highlights.Contains(key))
				{
					highlights[key]=!(bool)highlights[key]; // toggle highlight
				}
        else highlights.Add(key, true);
        m_dataChanged=true;
        inputCurveControl.Invalidate();
      }
    }

    private void dataGridView_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      DataGridView.HitTestInfo hitTestInfo;
      hitTestInfo=dataGridView.HitTest(e.X, e.Y);
      // The upper bound skips the new-row placeholder at the bottom of the grid, which has no
      // DataRow.
      if (hitTestInfo.Type==DataGridViewHitTestType.RowHeader &&
      	hitTestInfo.RowIndex>=0 && hitTestInfo.RowIndex<dataTable1.Rows.Count)
        highlightRow(hitTestInfo.RowIndex);
    }

    private void inputCurveControl_MouseClick(object sender, MouseEventArgs e)
    {
      // Takes a 5 pixel tolerance; a negative index means no point was hit.
      int index=inputCurveControl.HitTest(e.Location, 5);
      if (index>=0)
      {
        highlightRow(index);
        dataGridView.ClearSelection();
        // Assumes the grid row index equals the table row index, because sorting is disabled on
        // every column.
        dataGridView.Rows[index].Selected=true;
      }
    }

    /// <summary>
		/// ShowDialog implementation.
    /// </summary>
    DialogResult IInputCurveForm.ShowDialog()
    {
      return this.ShowDialog();
    }
		
		/// <summary>
		/// ShowDialog implementation.
    /// </summary>
    DialogResult IInputCurveForm.ShowDialog(IWin32Window Owner)
    {
      return this.ShowDialog(Owner);
    }

    DialogResult IInputCurveForm.DialogResult
    {
      get { return this.DialogResult; }
      set { this.DialogResult=value;  }
    }

    Icon IInputCurveForm.Icon
    {
      get { return this.Icon; }
      set { this.Icon=value;  }
    }
  }
}
