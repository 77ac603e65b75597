// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using Velranex.Core.Views.Components.DataGrid.Columns;

namespace Velranex.Core.Views.Components.DataGrid;

public interface IDataGrid<T>
{
    /// <summary>Loads the current page again from the data source.</summary>
    Task RefreshData();

    /// <summary>Called by each column inside the grid's DataGridColumns.</summary>
    void AddColumn(IDataGridColumn<T> column);
}
