// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.Extensions.Configuration;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General;
using Velranex.Core.Models.Language;

namespace Velranex.Core.Services;

/// <summary>
/// Serves texts from a single shared, lazily created instance for each language-model type, held in
/// a concurrent cache. A localized string is looked up by the UI culture's full name, then by its
/// two-letter language code, and then falls back to its first entry. Enum texts come from a
/// property on the model named after the enum type, or from the value's own name. Available
/// languages are read from configuration on each access, and flag paths are built from the
/// two-letter language code.
/// </summary>
public class LocalizationService(IConfiguration configuration) : ILocalizationService
{
    private readonly ConcurrentDictionary<Type, object> models = new();

    public IEnumerable<CultureInfo> AvailableLanguages =>
        (configuration.GetSection("Velranex:Languages").Get<string[]>() ?? []).Select(CultureInfo.GetCultureInfo);

    public string GetString<TModel>(Expression<Func<TModel, string>> text) where TModel : new() =>
        text.Compile()(Model<TModel>());

    public string GetString(LocalizedString? text) => GetStringOrDefault(text);

    public string GetStringOrDefault(LocalizedString? text, string defaultValue = "")
    {
        if (text is null || text.Count == 0)
            return defaultValue;
        var culture = CultureInfo.CurrentUICulture;
        return text.GetValueOrDefault(culture.Name) ?? text.GetValueOrDefault(culture.TwoLetterISOLanguageName)
            ?? text.Values.First();
    }

    public string GetDateTimeAsString(DateTime value, DateTimeType type) => value.ToString(type switch
    {
        DateTimeType.Date => "d",
        DateTimeType.DateTimeShort => "g",
        DateTimeType.FullDate => "D",
        _ => "G"
    }, CultureInfo.CurrentCulture);

    public string GetEnumAsString<TModel>(Type enumType, object value) where TModel : new()
    {
        var name = Enum.GetName(enumType, value) ?? value.ToString()!;
        var texts = typeof(TModel).GetProperty(enumType.Name)?.GetValue(Model<TModel>());
        return texts?.GetType().GetProperty(name)?.GetValue(texts) as string ?? name;
    }

    public string GetLanguageFlagImagePath(CultureInfo culture) =>
        $"_content/Velranex.Core/flags/{culture.TwoLetterISOLanguageName}.svg";

    private TModel Model<TModel>() where TModel : new() => (TModel)models.GetOrAdd(typeof(TModel), _ => new TModel());
}
