/*
 * Seeds two committees, each with one meeting and one invitation whose full text is indexed, plus
 * an agenda item with a note on Rat's meeting and a news item. The search view model's command
 * then runs over this data. The tests show the matching rules: terms match case-insensitively from
 * the start of a word unless Exact asks for whole words, and a leading star also matches inside
 * words. Every word must occur, and unticking a committee hides its documents and notes but not
 * news.
 */
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.ViewModels;
using Xunit;

namespace Search.Tests;

public sealed class SearchTests : IDisposable
{
    private readonly Fixture fx = new();
    private readonly RechercheViewModel vm;

    public SearchTests()
    {
        using (var db = fx.Db())
        {
            // Rat has no Sortierung and Bauausschuss has 1; the view model lists Rat first.
            db.Gremien.AddRange(new Gremium { Id = 1, Bezeichnung = "Rat" }, new Gremium { Id = 2, Bezeichnung = "Bauausschuss", Sortierung = 1 });
            db.Termine.AddRange(new Termin { Id = 10, Idgremium = 1, Gremium = "Rat", Beginn = new DateTime(2024, 3, 12, 18, 0, 0) },
                new Termin { Id = 20, Idgremium = 2, Gremium = "Bauausschuss", Beginn = new DateTime(2024, 4, 2, 17, 0, 0) });
            // Each invitation hangs on its meeting through Idherkunft: document 1 on Rat's meeting
            // 10, document 2 on the Bauausschuss meeting 20.
            db.Medias.AddRange(new Media { MediaId = 1, Id = 1, Typ = "D", Doktyp = "E", Idherkunft = 10, Betreff = "Einladung Rat" },
                new Media { MediaId = 2, Id = 2, Typ = "D", Doktyp = "E", Idherkunft = 20, Betreff = "Einladung Bau" });
            db.Volltextindizes.AddRange(new Volltextindex { MediaId = 1, Volltext = "Beratung über den Haushaltsplan 2025" },
                new Volltextindex { MediaId = 2, Volltext = "Der Bebauungsplan Hauptstraße" });
            // The agenda item is on meeting 10, so it belongs to Rat; the note below reaches it
            // through Typherkunft 200 and Idherkunft 100.
            db.Tops.Add(new Top { Idsitzung = 100, Idtermin = 10, Bezeichnung = "Haushalt 2025" });
            db.Annotations.Add(new Annotation { Typherkunft = 200, Idherkunft = 100, Notiz = "Haushalt noch prüfen", Erstelltvonid = 7, Erstelltam = DateTime.Now });
            // The news item is tied to no committee.
            db.NewsItems.Add(new NewsItem { Id = 5, Betreff = "Hinweis", Inhalt = "Neue Zahlen zum Haushalt", Erstelltam = DateTime.Now });
            db.SaveChanges();
        }
        vm = new RechercheViewModel(fx.Services);
    }

    public void Dispose() => fx.Dispose();

    private async Task Search(string term, bool exact = false)
    {
        vm.SearchTerm = term;
        vm.Exact = exact;
        await vm.SearchCommand.ExecuteAsync(null);
    }

    [Fact]
    public async Task FindsDocumentsNotesAndNews()
    {
        fx.Get<IUserSettingsProvider>().Write("userid", 7);
        await Search("haushalt");

        // Only document 1 matches, because haushalt begins the word Haushaltsplan in its text and
        // document 2's text lacks it.
        Assert.Equal(["Einladung Rat"], vm.Dokumente.Select(d => d.Betreff));
        Assert.Equal("Haushalt 2025", Assert.Single(vm.Notizen).Description);
        // The subject comes from the strings proxy's format, with the key AnnotationPrivate as its
        // first part.
        Assert.StartsWith("AnnotationPrivate vom ", vm.Notizen[0].Betreff);
        Assert.Equal("Hinweis", Assert.Single(vm.News).Betreff);
        // This full text comes back whole as the excerpt.
        Assert.Equal("Beratung über den Haushaltsplan 2025", vm.Dokumente[0].Ambient);
    }

    [Fact]
    public async Task ExactSearchNeedsTheWholeWord()
    {
        await Search("Haushalt", exact: true);

        // Haushaltsplan contains Haushalt only as part of a word, while the note and the news item
        // have it as a word of its own.
        Assert.Empty(vm.Dokumente);
        Assert.Single(vm.Notizen);
        Assert.Single(vm.News);
    }

    [Fact]
    public async Task EveryWordMustOccurAndALeadingStarMatchesInsideWords()
    {
        await Search("*plan");
        // *plan matches inside both Haushaltsplan and Bebauungsplan.
        Assert.Equal(2, vm.Dokumente.Count);

        await Search("*plan Hauptstraße");
        // Adding Hauptstraße keeps only the document that also contains it.
        Assert.Equal(["Einladung Bau"], vm.Dokumente.Select(d => d.Betreff));
    }

    [Fact]
    public async Task UntickedCommitteesAreLeftOut()
    {
        Assert.Equal(["Rat", "Bauausschuss"], vm.Gremien.Select(g => g.Bezeichnung));
        vm.Gremien[0].Selected = false;

        await Search("haushalt");
        // With Rat unticked, document 1 and the note on Rat's agenda item drop out, but the news
        // item stays.
        Assert.Empty(vm.Dokumente);
        Assert.Empty(vm.Notizen);
        Assert.Single(vm.News);

        await Search("*plan");
        Assert.Equal(["Einladung Bau"], vm.Dokumente.Select(d => d.Betreff));
    }

    [Fact]
    public async Task TheExcerptShowsTheHitEvenWhenTheFirstTermMatchedOnlyTheSubject()
    {
        using (var db = fx.Db())
        {
            // Each Vorwort plus its space is 8 characters, so the 100 words and their 99 spaces
            // fill 0 to 798, a space sits at 799, and Haushalt starts at 800; spaces fall at 8k+7,
            // so the last one before 550 is at 543.
            db.NewsItems.Single().Inhalt = string.Join(" ", Enumerable.Repeat("Vorwort", 100)) + " Haushalt";
            db.SaveChanges();
        }

        await Search("Hinweis Haushalt");

        // "Hinweis" is only in the subject; the hit at 800 in the text looks back to the last space
        // before 550.
        string excerpt = Assert.Single(vm.News).Ambient;
        Assert.StartsWith("[...] ", excerpt);
        Assert.EndsWith("Haushalt", excerpt);
    }
}
