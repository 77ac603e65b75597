// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Velranex.Core.Views.Components.DataGrid.Columns;

namespace Velranex.Core.Views.Components.DataGrid;

/// <summary>A column of the surrounding DataGrid; renders nothing itself.</summary>
public class DataGridColumn<T> : ComponentBase, IDataGridColumn<T>
{
    [CascadingParameter] private IDataGrid<T>? Grid { get; set; }

    [Parameter] public Expression<Func<T, object>>? Property { get; set; }

    [Parameter] public string? Title { get; set; }

    [Parameter] public bool Sortable { get; set; }

    [Parameter] public bool Filterable { get; set; }

    [Parameter] public bool Groupable { get; set; }

    [Parameter] public bool IsResizable { get; set; }

    [Parameter] public bool IsDefaultVisible { get; set; } = true;

    [Parameter] public bool IsDefaultHidden { get; set; }

    [Parameter] public RenderFragment<T>? CellTemplate { get; set; }

    public string Key => Property is null ? "" : MemberName(Property);

    public bool Visible => IsDefaultVisible && !IsDefaultHidden;

    protected override void OnInitialized() => Grid?.AddColumn(this);

    internal static string MemberName(LambdaExpression property) => property.Body switch
    {
        MemberExpression member => member.Member.Name,
        UnaryExpression { Operand: MemberExpression member } => member.Member.Name,
        _ => ""
    };
}
