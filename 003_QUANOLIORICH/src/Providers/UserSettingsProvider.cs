/*
 * Keeps named user settings as rows holding a string value and the .NET type name of the value
 * written, each call using its own short-lived context. Write stores value.ToString() with the
 * runtime type's full name. Each Read method returns the stored value only when that type name
 * matches the requested type and the text parses; otherwise it returns the fallback. A value
 * written as an int and read with ReadBool therefore yields the fallback.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers;

public class UserSettingsProvider : IUserSettingsProvider
{
    private readonly IDbContextFactory<RichDbContextBase> dbFactory;

    public UserSettingsProvider(IServiceProvider services)
    {
        this.dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>(); 
    }


    public void Delete(string name, bool startsWith = false)
    {
        using RichDbContextBase db = this.dbFactory.CreateDbContext();

        // With startsWith, every name beginning with the prefix is removed: "Grid." removes
        // "Grid.Width" and "Grid.Height". No match means nothing is deleted.
        db.UserSettings.RemoveRange(db.UserSettings.Where(u => startsWith ? u.Name.StartsWith(name) : u.Name == name));
        db.SaveChanges();
    }

    public bool ReadBool(string name, bool fallback = false)
    {
        using RichDbContextBase db = this.dbFactory.CreateDbContext();

        // SingleOrDefault throws if the name is stored more than once.
        var existing = db.UserSettings
            .AsNoTracking()
            .SingleOrDefault(s => s.Name == name);

        // The type must be exactly "System.Boolean".
        if (existing != null && existing.Type == typeof(bool).ToString() && bool.TryParse(existing.Value, out var parsedBool))
        {
            return parsedBool;
        }

        return fallback;
    }

    public DateTime ReadDateTime(string name, DateTime fallback = default)
    {
        using RichDbContextBase db = this.dbFactory.CreateDbContext();

        var existing = db.UserSettings
            .AsNoTracking()
            .SingleOrDefault(s => s.Name == name);

        if (existing != null && existing.Type == typeof(DateTime).ToString() && DateTime.TryParse(existing.Value, out var parsedDate))
        {
            return parsedDate;
        }

        return fallback;
    }

    public int ReadInt(string name, int fallback = 0)
    {
        using RichDbContextBase db = this.dbFactory.CreateDbContext();

        var existing = db.UserSettings
            .AsNoTracking()
            .SingleOrDefault(s => s.Name == name);

        // Only "System.Int32" matches, so a long or short written under this name returns the
        // fallback.
        if (existing != null && existing.Type == typeof(int).ToString() && int.TryParse(existing.Value, out var parsedInt))
        {
            return parsedInt;
        }

        return fallback;
    }

    public string ReadString(string name, string fallback = "")
    {
        using RichDbContextBase db = this.dbFactory.CreateDbContext();

        var existing = db.UserSettings
            .AsNoTracking()
            .SingleOrDefault(s => s.Name == name);
        // Strings need no parsing, only the type name check.
        if (existing != null && existing.Type == typeof(string).ToString())
        {
            return existing.Value;
        }

        return fallback;
    }

    public void Write(string name, object value)
    {
        using RichDbContextBase db = this.dbFactory.CreateDbContext();

        // The row is loaded tracked so it can be changed in place. A null value throws, because
        // ToString is called on it.
        var existing = db.UserSettings.SingleOrDefault(u => u.Name == name);
        if (existing == null)
        {
            db.UserSettings.Add(new UserSetting
            {
                Name = name,
                Value = value.ToString() ?? string.Empty,
                Type = value.GetType().ToString(),
            });
        }
        else
        {
            existing.Value = value.ToString() ?? string.Empty;
            existing.Type = value.GetType().ToString();
            // Update marks every column as modified, and then SaveChanges writes the row.
            db.UserSettings.Update(existing);
        }

        db.SaveChanges();
    }
}
