// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using Microsoft.AspNetCore.Components;

namespace Velranex.Core.Views.Components.DataGrid.Columns;

/// <summary>What the grid keeps of a column.</summary>
public interface IDataGridColumn<T>
{
    /// <summary>The member name of the column's property: the key of its filter and its sort label.</summary>
    string Key { get; }

    string? Title { get; }

    bool Sortable { get; }

    bool Filterable { get; }

    bool Visible { get; }

    RenderFragment<T>? CellTemplate { get; }
}
