#pragma warning disable ASP0006
namespace __Blazor.Velranex.Institute.Views.Pages.InstituteType
{
    /// <summary>
    /// The helper that the Razor compiler writes beside a page whose generic components infer their type;
    /// InstituteType.razor.cs was generated from such a page and opens its grid columns through it.
    /// </summary>
    internal static class TypeInference
    {
        public static void CreateDataGridColumn_0<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq,
            int __seq0, bool __arg0, int __seq1, bool __arg1, int __seq2, global::System.Linq.Expressions.Expression<global::System.Func<T, object>> __arg2,
            int __seq3, string __arg3, int __seq4, global::Microsoft.AspNetCore.Components.RenderFragment<T> __arg4)
        {
            __builder.OpenComponent<global::Velranex.Core.Views.Components.DataGrid.DataGridColumn<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Sortable", __arg0);
            __builder.AddComponentParameter(__seq1, "Filterable", __arg1);
            __builder.AddComponentParameter(__seq2, "Property", __arg2);
            __builder.AddComponentParameter(__seq3, "Title", __arg3);
            __builder.AddComponentParameter(__seq4, "CellTemplate", __arg4);
            __builder.CloseComponent();
        }

        public static void CreateDataGridColumn_1<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq,
            int __seq0, bool __arg0, int __seq1, bool __arg1, int __seq2, global::System.Linq.Expressions.Expression<global::System.Func<T, object>> __arg2,
            int __seq3, string __arg3, int __seq4, global::Microsoft.AspNetCore.Components.RenderFragment<T> __arg4) =>
            CreateDataGridColumn_0(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4);

        public static void CreateDataGridColumn_2<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq,
            int __seq0, global::System.Linq.Expressions.Expression<global::System.Func<T, object>> __arg0, int __seq1, string __arg1,
            int __seq2, bool __arg2, int __seq3, bool __arg3, int __seq4, global::Microsoft.AspNetCore.Components.RenderFragment<T> __arg4)
        {
            __builder.OpenComponent<global::Velranex.Core.Views.Components.DataGrid.DataGridColumn<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Property", __arg0);
            __builder.AddComponentParameter(__seq1, "Title", __arg1);
            __builder.AddComponentParameter(__seq2, "Sortable", __arg2);
            __builder.AddComponentParameter(__seq3, "Filterable", __arg3);
            __builder.AddComponentParameter(__seq4, "CellTemplate", __arg4);
            __builder.CloseComponent();
        }
    }
}
