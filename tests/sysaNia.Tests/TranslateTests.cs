/*
 * Tests the Translate helpers and the service clients against the language service started by
 * Services. Lookups return raw values with their leading markers, or "TT_" plus the key when
 * nothing is found. The name helpers strip those markers. Writes go through AddLangItem and the
 * editor client and are read back through the info client.
 */
using System.ServiceModel;
using LanguageServiceReference;
using sysaNia.Models;

namespace sysaNia.Tests;

public class TranslateTests : DbTest
{
    public TranslateTests()
    {
        // Translate and the service clients reach the language service only once it is running.
        Services.Start();
    }

    [Fact]
    public void TranslationsComeFromTheLanguageService()
    {
        // Get keeps the leading "*" marker; a missing key comes back as "TT_" followed by the key.
        Assert.Equal("*Vitamin C", Translate.Get(CzLang, "product_1"));
        Assert.Equal("Витамин C", Translate.Get(Translate.RuLangId, "product_1"));
        Assert.Equal("TT_Missing", Translate.Get(CzLang, "Missing"));
        Assert.Equal("#miligram", Translate.GetExtendedData(CzLang, "unit_1"));
        Assert.Equal("TT_Missing", Translate.GetExtendedData(CzLang, "Missing"));
        Assert.Equal(new[] { "A", "B", "C" }, Translate.GetExtendedDataSplited(CzLang, "Multi"));
        // Unlike Get, a missing key splits to an empty array rather than the TT_ text.
        Assert.Empty(Translate.GetExtendedDataSplited(CzLang, "Missing"));
        Assert.True(Translate.Exist(CzLang, "Multi"));
        Assert.False(Translate.Exist(CzLang, "Missing"));
        // An unknown language id makes Exist false even for a key that is present.
        Assert.False(Translate.Exist(Guid.NewGuid(), "Multi"));
        Assert.Equal(CzLang, Translate.GetLang(CzLang).Id);
        Assert.Null(Translate.GetLang(Guid.NewGuid()));
    }

    [Fact]
    public void ProductAndUnitNamesLoseTheirLeadingMarkers()
    {
        Assert.Equal("Vitamin C", Translate.GetProductName(CzLang, 1));
        Assert.Equal("Zinek", Translate.GetProductName(CzLang, 2));
        // Product 3 has no entry, so the TT_ text of its key product_3 comes back unchanged.
        Assert.Equal("TT_product_3", Translate.GetProductName(CzLang, 3));
        Assert.Equal("mg", Translate.GetUnitsSymbol(CzLang, 1));
        // The name is unit_1's extended data "#miligram" with its marker removed.
        Assert.Equal("miligram", Translate.GetUnitsName(CzLang, 1));
        // Only leading * and # are removed; the trailing * stays.
        Assert.Equal("Zinc*", Translate.RemoveSpacialChars("*#*Zinc*"));
    }

    [Fact]
    public void LanguageOfACountryOrElseCzech()
    {
        AddCurrenciesAndCountries();

        Assert.Equal(Translate.SkLangId, Translate.GetLangByCountry(2));
        Assert.Equal(Translate.EnLangId, Translate.GetLangByCountry(3));
        // A country id without a row, here 99, falls back to CzLangId.
        Assert.Equal(Translate.CzLangId, Translate.GetLangByCountry(99));
    }

    [Fact]
    public void BonusReasonsReadTranslated()
    {
        Assert.Equal("Bonus za objednávku", new BonusHistory { Reason = BonusHistory.BonusHistoryReasonEnum.Add }.ReasonAsString(CzLang));
        Assert.Equal("Dárek", new BonusHistory { Reason = BonusHistory.BonusHistoryReasonEnum.Gift }.ReasonAsString(CzLang));
        // Cash has no Russian entry, so the TT_ text of its key is returned.
        Assert.Equal("TT_Layout_Bonus_Cash", new BonusHistory { Reason = BonusHistory.BonusHistoryReasonEnum.Cash }.ReasonAsString(Translate.RuLangId));
        // A value outside the enum comes back as its number.
        Assert.Equal("9", new BonusHistory { Reason = (BonusHistory.BonusHistoryReasonEnum)9 }.ReasonAsString(CzLang));
    }

    [Fact]
    public void AddLangItemWritesItsTwoRowsOnceAndTheServiceReturnsThem()
    {
        // A fresh key per run, because AddLangItem refuses a key that already exists, whatever the
        // directory, as the next call shows.
        string key = $"Test_{Guid.NewGuid():N}";

        Assert.True(Translate.AddLangItem(Translate.DirInterface, key, "Значение", "Подробно"));
        Assert.False(Translate.AddLangItem(Translate.DirProducts, key, "Другое", ""));

        var client = new InfoServiceClient();
        // Two rows are written: the Russian one holds the value and the details, and the other
        // holds the key itself as its value with empty details.
        ProjectItem ru = client.GetLanguage(Translate.ProjectId, Translate.RuLangId).Data.Single(x => x.Key == key);
        Assert.Equal(("Значение", "Подробно"), (ru.Value, ru.ExtendedData));
        ProjectItem cs = client.GetLanguage(Translate.ProjectId, new Guid("095D0793-B4AC-4BB0-A31C-8C01C2ED5418")).Data.Single(x => x.Key == key);
        Assert.Equal((key, ""), (cs.Value, cs.ExtendedData));
    }

    [Fact]
    public void EditorCallsReachTheLanguageService()
    {
        var editor = new EditorServiceClient();
        var info = new InfoServiceClient();
        Guid admin = Guid.NewGuid(), group = Guid.NewGuid(), process = Guid.NewGuid(), lang = Guid.NewGuid();

        Assert.True(editor.AddProcess(admin, "ticket", group, process, "Hodnota", "Více"));
        Assert.False(editor.AddProcess(admin, "ticket", group, process, "Hodnota", "Více"));
        // Regrouping works for an existing process with any group and fails for an unknown
        // process.
        Assert.True(editor.EditProcessGroup(admin, "ticket", Guid.NewGuid(), process));
        Assert.False(editor.EditProcessGroup(admin, "ticket", group, Guid.NewGuid()));
        Assert.True(editor.RemoveProcess(admin, "ticket", process));
        Assert.False(editor.RemoveProcess(admin, "ticket", process));

        // "?? []" treats a null list from the service the same as an empty one.
        Assert.Empty(info.GetSoftwareLanguageList("editor-test") ?? []);
        Assert.True(editor.AddSoftwareLang(lang, "editor-test"));
        Assert.False(editor.AddSoftwareLang(lang, "editor-test"));
        Assert.Equal(lang, Assert.Single(info.GetSoftwareLanguageList("editor-test")).Id);
        Assert.True(editor.RemoveSoftwareLang(lang, "editor-test"));
        Assert.Empty(info.GetSoftwareLanguageList("editor-test") ?? []);
        Assert.Contains(info.GetSoftwareLanguageList("prirolia"), x => x.Id == CzLang);
    }
}
