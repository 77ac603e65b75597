/*
 * Three generic helpers each add one DataGridColumn<T> to a render tree, so that T is inferred
 * from the property expression and cell template passed in. Each opens the column component at the
 * given sequence, sets Sortable, Filterable, Property, Title and CellTemplate at their own
 * sequence numbers, and closes it. CreateDataGridColumn_1 forwards its arguments unchanged to
 * CreateDataGridColumn_0. CreateDataGridColumn_2 takes the same values in another argument order
 * and adds them in that order. The sequence numbers arrive as variables rather than literals,
 * which the ASP0006 analyzer warns about, so that warning is switched off here.
 */
#pragma warning disable ASP0006
namespace __Blazor.Velranex.Institute.Views.Pages.InstituteType
{
    /// <summary>
    /// Opens the grid columns of the InstituteType page with their type inferred from the arguments,
    /// in the form of the helper that the Razor compiler writes for generic components.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// T has to fit both property and cellTemplate, so passing an expression over one type and
        /// a template over another fails to compile.
        /// </summary>
        public static void CreateDataGridColumn_0<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence,
            int sortableSequence, bool sortable, int filterableSequence, bool filterable, int propertySequence, global::System.Linq.Expressions.Expression<global::System.Func<T, object>> property,
            int titleSequence, string title, int cellTemplateSequence, global::Microsoft.AspNetCore.Components.RenderFragment<T> cellTemplate)
        {
            // Every AddComponentParameter call must come between this OpenComponent and the
            // CloseComponent below, and the sequence numbers a call site passes must stay the same
            // across renders so the diff can match frames.
            builder.OpenComponent<global::Velranex.Core.Views.Components.DataGrid.DataGridColumn<T>>(sequence);
            builder.AddComponentParameter(sortableSequence, "Sortable", sortable);
            builder.AddComponentParameter(filterableSequence, "Filterable", filterable);
            builder.AddComponentParameter(propertySequence, "Property", property);
            builder.AddComponentParameter(titleSequence, "Title", title);
            builder.AddComponentParameter(cellTemplateSequence, "CellTemplate", cellTemplate);
            builder.CloseComponent();
        }

        public static void CreateDataGridColumn_1<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence,
            int sortableSequence, bool sortable, int filterableSequence, bool filterable, int propertySequence, global::System.Linq.Expressions.Expression<global::System.Func<T, object>> property,
            int titleSequence, string title, int cellTemplateSequence, global::Microsoft.AspNetCore.Components.RenderFragment<T> cellTemplate) =>
            CreateDataGridColumn_0(builder, sequence, sortableSequence, sortable, filterableSequence, filterable, propertySequence, property, titleSequence, title, cellTemplateSequence, cellTemplate);

        public static void CreateDataGridColumn_2<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence,
            int propertySequence, global::System.Linq.Expressions.Expression<global::System.Func<T, object>> property, int titleSequence, string title,
            int sortableSequence, bool sortable, int filterableSequence, bool filterable, int cellTemplateSequence, global::Microsoft.AspNetCore.Components.RenderFragment<T> cellTemplate)
        {
            builder.OpenComponent<global::Velranex.Core.Views.Components.DataGrid.DataGridColumn<T>>(sequence);
            builder.AddComponentParameter(propertySequence, "Property", property);
            builder.AddComponentParameter(titleSequence, "Title", title);
            builder.AddComponentParameter(sortableSequence, "Sortable", sortable);
            builder.AddComponentParameter(filterableSequence, "Filterable", filterable);
            builder.AddComponentParameter(cellTemplateSequence, "CellTemplate", cellTemplate);
            builder.CloseComponent();
        }
    }
}
