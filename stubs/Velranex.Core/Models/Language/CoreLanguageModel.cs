// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.Language;

/// <summary>Texts of the platform core (English).</summary>
public class CoreLanguageModel
{
    public GeneralTexts General { get; set; } = new();

    public LanguageSelectorTexts LanguageSelector { get; set; } = new();

    public class GeneralTexts
    {
        public string PleaseSelect { get; set; } = "Please select";
        public string MustBeFilled { get; set; } = "Must be filled";
        public string Save { get; set; } = "Save";
        public string Cancel { get; set; } = "Cancel";
        public string Edit { get; set; } = "Edit";
        public string Delete { get; set; } = "Delete";
        public string Yes { get; set; } = "Yes";
        public string No { get; set; } = "No";
        public string Ok { get; set; } = "OK";
    }

    public class LanguageSelectorTexts
    {
        public string LanguageTitle { get; set; } = "Languages";
    }
}
