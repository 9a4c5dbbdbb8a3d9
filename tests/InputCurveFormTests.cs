/*
 * Drives the input dialog through its public members: columns and rows added by code, the grid and
 * graph it shows, highlights set by clicks or by calls, and the rules checked when it closes.
 * Modal tests go through Gui.Drive, which posts button clicks on a timer, answers message boxes by
 * button text and records their captions, so a test can assert which boxes appeared and in what
 * order. Each test gets a fresh form, disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace InputCurve.Tests
{
  public class InputCurveFormTests : IDisposable
  {
    readonly InputCurveForm form = new InputCurveForm();
    /// <summary>
    /// Captions of the message boxes met while driving the dialog, in the order they appeared.
    /// </summary>
    readonly List<string> captions = new List<string>();

    public void Dispose()
    {
      form.Dispose();
    }

    /// <summary>
    /// Two number columns and three rows, the data most tests start from.
    /// </summary>
    void AddPoints()
    {
      form.AddColumn("x");
      form.AddColumn("y");
      form.AddData(1, 1);
      form.AddData(2, 3);
      form.AddData(3, 2);
    }

    /// <summary>
    /// The click is posted by Gui.Drive while ShowDialog runs, so it reaches the open dialog.
    /// </summary>
    Action Click(string button)
    {
      return () => Gui.Button(form, button).PerformClick();
    }

    DialogResult ShowDialog(params object[] steps)
    {
      // Gui.Drive calls form.ShowDialog itself, so its timer ticks inside the modal loop.
      return Gui.Drive(form, form.ShowDialog, captions, steps);
    }

    [Fact]
    public void AddColumnSetsUpTheGridColumnAndTheAxisLabels()
    {
      form.AddColumn("x");
      // As asserted below, typeof(DateTime) gives the date kind and ColType.datetime the datetime
      // kind.
      form.AddColumn("t", typeof(DateTime));
      form.AddColumn("d", ColType.datetime);
      form.AddColumn("y");
      form.Show();
      DataGridViewColumn[] columns = form.DataGridView.Columns.Cast<DataGridViewColumn>().ToArray();
      Assert.Equal(new[] { "x", "t", "d", "y" }, columns.Select(c => c.Name));
      Assert.All(columns, c => Assert.Equal(DataGridViewColumnSortMode.NotSortable, c.SortMode));
      // The datetime column is wider, 120 against 80, and uses the general format "G".
      Assert.Equal(new[] { 80, 80, 120, 80 }, columns.Select(c => c.Width));
      Assert.Equal("G", columns[2].DefaultCellStyle.Format);
      Assert.Equal(new object[] { ColType.number, ColType.date, ColType.datetime, ColType.number },
        form.Graph.DataTable.Columns.Cast<DataColumn>().Select(c => c.ExtendedProperties["ColType"]));
      // The axis labels come from the first two columns added, even with four columns present.
      Assert.Equal("x", form.Graph.XLabel);
      Assert.Equal("t", form.Graph.YLabel);
    }

    [Fact]
    public void AddColumnRejectsOtherTypes()
    {
      Assert.Throws<NotSupportedException>(() => form.AddColumn("s", typeof(string)));
    }

    [Fact]
    public void AddDataAndGetDataOfNumbers()
    {
      form.AddColumn("x");
      form.AddColumn("y");
      form.AddColumn("z");
      form.AddData(1, 2);
      // The object cast takes another AddData overload, which must store the same numbers.
      form.AddData((object)3.0, 4);
      form.AddData(5, 6, 7);
      Assert.Equal(3, form.GetDataCount());
      Assert.Equal(3, form.Data.Count);
      // i / 2 picks the row and i % 2 the column: i = 3 reads row 1, column 1, giving 4.
      Assert.Equal(new[] { 1.0, 2, 3, 4, 5, 6 }, Enumerable.Range(0, 6).Select(i => form.GetData(i / 2, i % 2)));
      Assert.Equal(7.0, form.GetData(2, 2));
      Assert.Equal(6.0, form.GetRow(2)[1]);
    }

    [Fact]
    public void DatesAreOleDatesInAndSecondsSince1970LocalOut()
    {
      form.AddColumn("t", typeof(DateTime));
      form.AddColumn("y");
      // A number given for a date column is read as an OLE date; the .5 is half a day, so the row
      // holds noon.
      form.AddData(25569.5, 1);
      form.AddData((object)new DateTime(1970, 1, 2, 0, 0, 30, 700), 2);
      Assert.Equal(new DateTime(1970, 1, 1, 12, 0, 0), form.GetRow(0)[0]);
      // GetData gives local seconds, so noon reads 43200 and a day plus 30.7 s later reads 86430,
      // without the 0.7 s.
      Assert.Equal(43200.0, form.GetData(0, 0));
      Assert.Equal(86430.0, form.GetData(1, 0));
    }

    [Fact]
    public void TimesAreSecondsInAndOut()
    {
      form.AddColumn("t", ColType.time);
      form.AddColumn("y");
      form.AddData(90.5, 1);
      form.AddData((object)TimeSpan.FromMinutes(2), 2);
      // Times go in and out as seconds, fractions kept: 90.5 s is 1 min 30.5 s.
      Assert.Equal(new TimeSpan(0, 0, 1, 30, 500), form.GetRow(0)[0]);
      Assert.Equal(90.5, form.GetData(0, 0));
      Assert.Equal(120.0, form.GetData(1, 0));
    }

    [Fact]
    public void ShowDialogThroughTheInterfaceClosesWithOkOrAnnulla()
    {
      AddPoints();
      IInputCurveForm dialog = form;
      dialog.Text = "Curva";
      // The dialog carries an icon without the caller setting one.
      Assert.NotNull(dialog.Icon);
      Assert.Equal(DialogResult.OK, Gui.Drive(form, dialog.ShowDialog, captions, Click("&OK")));
      Assert.Equal(DialogResult.OK, dialog.DialogResult);
      using (Form owner = new Form())
      {
        owner.Show();
        // The overload with an owner closes the same way, and &Annulla gives Cancel.
        Assert.Equal(DialogResult.Cancel, Gui.Drive(form, () => dialog.ShowDialog(owner), captions, Click("&Annulla")));
      }
      // Neither close raised a message box.
      Assert.Empty(captions);
    }

    [Fact]
    public void HighlightsByGraphClickRowHeaderDoubleClickAndSetHighlight()
    {
      AddPoints();
      // A nonzero RequiredHighlights is set first; without it a double-click highlights nothing,
      // as a later test shows.
      form.RequiredHighlights = 1;
      form.Show();
      // Painting first lets Gui.Where find point 1; clicking it highlights the row and selects it
      // in the grid.
      Gui.Paint(form.Graph);
      Gui.Mouse(form.Graph, "OnMouseClick", Gui.Where(form.Graph, 1), 1);
      Assert.True(form.GetHighlight(1));
      Assert.True(form.DataGridView.Rows[1].Selected);

      DataGridView grid = form.DataGridView;
      Rectangle row = grid.GetRowDisplayRectangle(2, false);
      // The middle of row 2's header.
      Point header = new Point(grid.RowHeadersWidth / 2, row.Top + row.Height / 2);
      Gui.Mouse(grid, "OnMouseDoubleClick", header, 2);
      Assert.True(form.GetHighlight(2));
      // With editing off, a double-click leaves the highlight as it is; with editing back on, it
      // toggles it off.
      form.AllowEdit = false;
      Gui.Mouse(grid, "OnMouseDoubleClick", header, 2);
      Assert.True(form.GetHighlight(2));
      form.AllowEdit = true;
      Gui.Mouse(grid, "OnMouseDoubleClick", header, 2);
      Assert.False(form.GetHighlight(2));

      // A committed row stays in the table once deleted, and its highlight goes.
      form.Graph.DataTable.AcceptChanges();
      form.Data[1].Delete();
      Assert.False(form.GetHighlight(1));
      // ResetHighlights clears every highlight and also sets RequiredHighlights back to 0.
      form.SetHighlight(0, true);
      Assert.True(form.GetHighlight(0));
      form.ResetHighlights();
      Assert.False(form.GetHighlight(0));
      Assert.Equal(0, form.RequiredHighlights);
    }

    [Fact]
    public void FillingBeforeShowStartsNoPendingRow()
    {
      AddPoints();
      form.Show();
      DataGridView grid = form.DataGridView;
      // The view holds the three rows and the grid adds its new-row line; moving the current cell
      // must not start a pending row, so the count stays 3 and point 2 stays painted.
      Assert.Equal(3, ((DataView)grid.DataSource).Count);
      Assert.Equal(4, grid.Rows.Count);
      grid.CurrentCell = grid.Rows[2].Cells[1];
      Assert.Equal(3, form.GetDataCount());
      Gui.Paint(form.Graph);
      Gui.Where(form.Graph, 2);
    }

    [Fact]
    public void DoubleClickWithoutHighlightTableDoesNothing()
    {
      AddPoints();
      form.Show();
      Rectangle row = form.DataGridView.GetRowDisplayRectangle(0, false);
      // x = 5 falls inside the row header; with no highlights required, the double-click changes
      // nothing.
      Gui.Mouse(form.DataGridView, "OnMouseDoubleClick", new Point(5, row.Top + row.Height / 2), 2);
      Assert.False(form.GetHighlight(0));
    }

    [Fact]
    public void ClickWhereADeletedPointWasDoesNothing()
    {
      AddPoints();
      form.RequiredHighlights = 1;
      form.Show();
      Gui.Paint(form.Graph);
      Point last = Gui.Where(form.Graph, 2);
      // Data shrinks as its rows are deleted, so index 0 is taken each time until it is empty.
      while (form.Data.Count > 0)
        form.Data[0].Delete();
      Gui.Paint(form.Graph);
      // The click lands where point 2 was painted; with no rows left it must find no point.
      Gui.Mouse(form.Graph, "OnMouseClick", last, 1);
      Assert.Equal(0, form.GetDataCount());
    }

    [Fact]
    public void OkNeedsTheRequiredHighlights()
    {
      AddPoints();
      form.RequiredHighlights = 2;
      form.SetHighlight(0, true);
      // OK with one of two required highlights raises an "Errore" box, answered OK; the second
      // highlight is then set and OK closes.
      DialogResult result = ShowDialog(Click("&OK"), "OK", (Action)(() => form.SetHighlight(2, true)), Click("&OK"));
      Assert.Equal(DialogResult.OK, result);
      Assert.Equal(new[] { "Errore" }, captions);
    }

    [Fact]
    public void TooManyHighlightsKeepTheDialogOpenUntilTheRuleIsReset()
    {
      AddPoints();
      form.RequiredHighlights = 1;
      form.SetHighlight(0, true);
      form.SetHighlight(1, true);
      // Two highlights where one is required is also an error; ResetRequiredHighlights lifts the
      // rule, so the next OK closes.
      DialogResult result = ShowDialog(Click("&OK"), "OK", (Action)form.ResetRequiredHighlights, Click("&OK"));
      Assert.Equal(DialogResult.OK, result);
      Assert.Equal(new[] { "Errore" }, captions);
    }

    [Fact]
    public void ConfirmClosingAsksAfterAChangeAndNoKeepsTheDialogOpen()
    {
      AddPoints();
      form.ConfirmClosing = true;
      // Adding data counts as a change.
      Assert.True(form.DataChanged);
      // Annulla asks for confirmation and No keeps the dialog open; OK asks again and Yes closes
      // it with OK.
      DialogResult result = ShowDialog(Click("&Annulla"), "No", Click("&OK"), "Yes");
      Assert.Equal(DialogResult.OK, result);
      Assert.Equal(new[] { "Conferma", "Conferma" }, captions);

      // With DataChanged cleared, Annulla closes without asking, so captions stays at two.
      form.DataChanged = false;
      Assert.Equal(DialogResult.Cancel, ShowDialog(Click("&Annulla")));
      Assert.Equal(2, captions.Count);
    }

    [Fact]
    public void AllowFlagsReachTheViewAndAGridEditRedrawsTheGraph()
    {
      AddPoints();
      form.AllowNew = false;
      form.AllowDelete = false;
      DataView view = (DataView)form.DataGridView.DataSource;
      // The flags reach the DataView the grid is bound to.
      Assert.False(view.AllowNew || view.AllowDelete || !view.AllowEdit);
      form.AllowEdit = false;
      Assert.False(view.AllowEdit);
      form.AllowEdit = true;

      form.Show();
      // With AllowNew off the grid has no new-row line, so it shows just the three rows.
      Assert.Equal(3, form.DataGridView.Rows.Count);
      int paints = 0;
      form.Graph.Paint += delegate { paints++; };
      // Pending paints are flushed and the counter reset, so only a paint caused by the edit
      // counts.
      form.Graph.Update();
      Application.DoEvents();
      paints = 0;
      // Writing a cell updates the table and invalidates the graph; Update then paints it at once.
      form.DataGridView.Rows[0].Cells[1].Value = 10.0;
      form.Graph.Update();
      Assert.Equal(10.0, form.GetData(0, 1));
      Assert.True(paints > 0);
    }
  }
}
