/*
 * Local database row for a note attached to some origin item. It is built either from a server
 * model or fresh for a user, and an existing row can be refreshed from a model. Its parameters
 * live here as a dictionary, while the model carries them as one text of key = value pairs.
 * SerialiseParameters and DeSerialiseParameters convert between the two forms.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Models.dao;

public partial class Annotation
{
    /// <summary>
    /// The database does not generate this key, so each new instance gets a fresh GUID string;
    /// CreateFromModel overwrites it with the server's value.
    /// </summary>
    [Key] [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)] public string Idrich { get; set; } = Guid.NewGuid().ToString();
    public int Idherkunft { get; set; }
    /// <summary>
    /// Defaults to -1 until a factory or Update assigns a type.
    /// </summary>
    public int Typherkunft { get; set; } = -1;
    public int? Idfraktion { get; set; }
    public string Notiz { get; set; } = string.Empty;
    public Dictionary<string, string> Parameters { get; set; } = [];
    public bool Anzeigen { get; set; }
    public DateTime Erstelltam { get; set; }
    public int Erstelltvonid { get; set; }
    public DateTime? Geaendertam { get; set; }
    public int? Geaendertvonid { get; set; }

    public static Annotation CreateFromModel(AnnotationsModel model)
    {
        return new Annotation
        {
            Idrich = model.Idrich,
            Idherkunft = model.Idherkunft,
            Typherkunft = model.Typherkunft,
            Idfraktion = model.Idfraktion,
            Notiz = model.Notiz,
            Parameters = DeSerialiseParameters(model.Parameter),
            Anzeigen = model.Anzeigen,
            Erstelltam = model.Erstelltam,
            Erstelltvonid = model.Erstelltvon,
            Geaendertam = model.Geaendertam,
            Geaendertvonid = model.Geaendertvon
        };
    }

    /// <summary>
    /// Both timestamps get the same current local time and the same user. Idrich is a new GUID,
    /// Idfraktion stays null and Notiz and Parameters stay empty.
    /// </summary>
    public static Annotation Create(int typ, int idherkunft, int userId)
    {
        return new Annotation
        {
            Typherkunft = typ,
            Idherkunft = idherkunft,
            Anzeigen = true,
            Erstelltam = DateTime.Now,
            Erstelltvonid = userId,
            Geaendertam = DateTime.Now,
            Geaendertvonid = userId
        };
    }

    /// <summary>
    /// Copies every field except the key Idrich, so the row keeps its identity while all other
    /// values, including the creation data, follow the model.
    /// </summary>
    public void Update(AnnotationsModel model)
    {
        Idherkunft = model.Idherkunft;
        Typherkunft = model.Typherkunft;
        Idfraktion = model.Idfraktion;
        Notiz = model.Notiz;
        Parameters = DeSerialiseParameters(model.Parameter);
        Anzeigen = model.Anzeigen;
        Erstelltam = model.Erstelltam;
        Erstelltvonid = model.Erstelltvon;
        Geaendertam = model.Geaendertam;
        Geaendertvonid = model.Geaendertvon;
    }

    [GeneratedRegex(@"[,]")]
    private static partial Regex CommaReplaceRegex();

    [GeneratedRegex(@"(?<key>\w+) ?= ?(?<value>.+)")]
    private static partial Regex KeyValueRegex();

    public static string SerialiseParameters(Dictionary<string, string> parameters)
    {
        string result = string.Empty;
        // Each entry becomes "key = value;" plus CRLF, with the key trimmed and every comma in the
        // value turned into a period; for example {a: "1,5"} gives "a = 1.5;\r\n".
        foreach (var parameter in parameters) result += parameter.Key.Trim() + @" = " + CommaReplaceRegex().Replace(parameter.Value,@".") + ";\r\n";
        return result;
    }

    public static Dictionary<string, string> DeSerialiseParameters(string parametersSerialised)
    {
        var result = new Dictionary<string, string>();
        // An empty text returns an empty dictionary without running any regex.
        if (parametersSerialised == string.Empty) return result;
        // Line breaks are removed before splitting, so "a = 1.5;\r\nb = x;\r\n" becomes "a = 1.5",
        // "b = x" and a final empty piece, which fails the match and is dropped.
        string[] keyValuePairs = parametersSerialised.Replace("\n", string.Empty).Replace("\r", string.Empty).Split(';');
        foreach (var keyValue in keyValuePairs)
        {
            // The key is word characters, with at most one space on each side of "=", and the
            // value runs greedily to the end of the piece; "a = 1.5" gives key a and value 1.5.
            var match = KeyValueRegex().Match(keyValue);
            // Pieces that do not match are skipped silently, and a key that appears twice makes
            // Add throw.
            if (match.Success) result.Add(match.Groups["key"].Value, match.Groups["value"].Value);
        }
        return result;
    }
}
