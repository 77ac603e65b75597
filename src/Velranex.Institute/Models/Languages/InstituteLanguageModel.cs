/*
 * Holds the English default texts of the institute module, grouped into nested classes by where
 * they appear: menus, dialogs, data grid columns, messages and the names of attribute value kinds.
 * Every property is settable and starts with its English text, so a freshly built instance has a
 * text everywhere, even where nothing was set.
 */
namespace Velranex.Institute.Models.Languages;

/// <summary>Texts of the institute module (English).</summary>
public class InstituteLanguageModel
{
    /// <summary>
    /// Texts of the module's menu entries; the base data pages sit one level deeper, in
    /// SubMenuBaseDatas.
    /// </summary>
    public MenuTexts Menu { get; set; } = new();

    public DialogTexts Dialogs { get; set; } = new();

    public DataGridTexts DataGrid { get; set; } = new();

    public MessageTexts Messages { get; set; } = new();

    /// <summary>Texts of the values of <see cref="Shared.InstituteAttributeValueType"/>.</summary>
    public ValueTypeTexts InstituteAttributeValueType { get; set; } = new();

    public class MenuTexts
    {
        public string Root { get; set; } = "Institutes";
        public string User { get; set; } = "Institute users";
        public string OwnInstitute { get; set; } = "My institutes";
        /// <summary>
        /// Labels of the three base data pages: attributes, types and positions.
        /// </summary>
        public BaseDataTexts SubMenuBaseDatas { get; set; } = new();
    }

    public class BaseDataTexts
    {
        public string Attribute { get; set; } = "Institute attributes";
        public string Type { get; set; } = "Institute types";
        public string Position { get; set; } = "Institute positions";
    }

    /// <summary>
    /// Dialog titles come first, one per edited model, followed by the field labels that the
    /// dialogs share.
    /// </summary>
    public class DialogTexts
    {
        public string InstituteDialogTitle { get; set; } = "Institute";
        public string TypeDialogTitle { get; set; } = "Institute type";
        public string PositionDialogTitle { get; set; } = "Position";
        /// <summary>
        /// Title of the dialog that assigns a user to a position at an institute.
        /// </summary>
        public string PositionUserDialogTitle { get; set; } = "Position holder";
        public string AttributeDialogTitle { get; set; } = "Attribute";
        public string Name { get; set; } = "Name";
        public string Description { get; set; } = "Description";
        public string ParentInstitute { get; set; } = "Parent institute";
        public string TypeOfAttribute { get; set; } = "Type of value";
        public string Attributes { get; set; } = "Attributes";
        public string Positions { get; set; } = "Positions";
    }

    /// <summary>
    /// Column headers of the lists; not every page shows every column.
    /// </summary>
    public class DataGridTexts
    {
        public string NameColumn { get; set; } = "Name";
        public string DescriptionColumn { get; set; } = "Description";
        public string CreatedAtColumn { get; set; } = "Created at";
        public string TypeColumn { get; set; } = "Type";
        public string FromColumn { get; set; } = "From";
        public string ToColumn { get; set; } = "To";
        public string PositionColumn { get; set; } = "Position";
        public string InstituteColumn { get; set; } = "Institute";
        public string Remark { get; set; } = "Remark";
    }

    public class MessageTexts
    {
        public string ConfirmDeleteMessage { get; set; } = "Do you really want to delete this entry?";
    }

    /// <summary>
    /// Holds one text per member of InstituteAttributeValueType, each property named exactly like
    /// its member.
    /// </summary>
    public class ValueTypeTexts
    {
        public string Number { get; set; } = "Whole number";
        public string Float { get; set; } = "Decimal number";
        public string String { get; set; } = "Text";
        public string Date { get; set; } = "Date";
    }
}
