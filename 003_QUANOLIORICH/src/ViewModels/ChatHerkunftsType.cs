namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// Origin types of chat channels and system groups (Channel.TypHerkunft, Systemgroup.TypHerkunft).
    /// </summary>
    public enum ChatHerkunftsType
    {
        PrivateMessages = 102,
        News = 900
    }

    /// <summary>
    /// Origin types of favourites (FavoritesItem.TypHerkunft).
    /// </summary>
    public enum FavoritenType
    {
        NewsMedien = 2900
    }
}
