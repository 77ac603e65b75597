// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using System.Globalization;
using System.Linq.Expressions;
using Velranex.Core.Models.General;
using Velranex.Core.Models.Language;

namespace Velranex.Core.Interfaces.Services;

public interface ILocalizationService
{
    /// <summary>The languages configured under Velranex:Languages.</summary>
    IEnumerable<CultureInfo> AvailableLanguages { get; }

    /// <summary>A text of a language model, e.g. <c>GetString&lt;CoreLanguageModel&gt;(x =&gt; x.General.Save)</c>.</summary>
    string GetString<TModel>(Expression<Func<TModel, string>> text) where TModel : new();

    /// <summary>The text in the current UI culture, else the first text, else "".</summary>
    string GetString(LocalizedString? text);

    string GetStringOrDefault(LocalizedString? text, string defaultValue = "");

    string GetDateTimeAsString(DateTime value, DateTimeType type);

    /// <summary>The language model's text of an enum value (property named like the enum type), else the value's name.</summary>
    string GetEnumAsString<TModel>(Type enumType, object value) where TModel : new();

    string GetLanguageFlagImagePath(CultureInfo culture);
}
