using Microsoft.Extensions.DependencyInjection;

using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.DocumentComposer;

/// <summary>
/// Erstellt ein virtuelles Dokument, das alle mit einem Vorgang verbundenen Dokumente sammelt 
/// </summary>
public class VorgangDocumentComposer( IServiceProvider services ) : IVorgangDocumentComposer
{
	private readonly IAkteProvider akteProvider = services.GetRequiredService<IAkteProvider>(); 
	private readonly IStringsProvider strings = services.GetRequiredService<IStringsProvider>();

    /// <summary>
    /// Erstellt ein virtuelles Dokument, das alle mit einem Vorgang verbundenen Dokumente sammelt 
    /// </summary>
    /// <param name="idTermin">Optional: ID des Termins anhand dessen die Liste der Beratungen gefiltert wird</param>
    public Media ComposeVorgangMedias( Vorgang vorgang, int? idTermin = null, bool includeNonPdfAkten=false)
	{
		// The bookmark root holds every collected document as an attachment; its order is Vorlage,
		// Vorlage attachments, resolutions, then files.
		Media mTop = Media.CreateBookmark( vorgang.Betreff );

		mTop.Betreff = $"Vorgang {vorgang.Guid}";

		// IDs um Dubletten von Anlagen herauszufiltern
		List<int> mediaIdsAnlageSitzung = [];

		var vorlage = vorgang.Vorlage;
		if ( vorlage is not null )
		{
			mTop.Anlagen.Add( vorlage );
			mTop.Anlagen.AddRange( vorlage.Anlagen );

			// Only Vorlage attachment IDs are tracked, so a resolution attachment that is also a
			// Vorlage attachment is skipped, but duplicates among resolutions stay.
			mediaIdsAnlageSitzung.AddRange( vorlage.Anlagen.Select( m => m.MediaId ) );
		}

		// Without idTermin every consultation counts; with it only those of that meeting.
		// Consultations without a resolution add nothing.
		foreach ( var m in vorgang.Beratungsfolge
			.Where( b => !idTermin.HasValue || ( b.Idtermin == idTermin ) )
			.Where( b => b.Beschluss is not null )
			.Select( b => b.Beschluss! ) )
		{
			mTop.Anlagen.Add( m );

			mTop.Anlagen.AddRange( m.Anlagen.Where( m => !mediaIdsAnlageSitzung.Contains( m.MediaId ) ) );
		}

		// Idtop must be set, otherwise the null-forgiving Value throws. Trashed files are always
		// left out; non-PDF files only pass when includeNonPdfAkten is true.
		mTop.Anlagen.AddRange( akteProvider.GetVorgangAkten( vorgang.Idtop!.Value )
			.Where( m => !m.Papierkorb && ( includeNonPdfAkten || m.Dateiname.ToLower().EndsWith( ".pdf" ) ) ) );

		return mTop;
	}

	public Media ComposeVorgangMediasByVorlage( Media vorlage, bool attachementsInVorlage )
	{
		// When Nummer is null the label stays null and is trimmed to null, so the title shows only
		// Kurzname and Betreff. Idkennung 0 selects the public status text, any other value the
		// non-public one.
		var kennung = vorlage?.Nummer is null ? vorlage!.Nummer : vorlage.Nummer + " " + ( vorlage?.Idkennung is int idKennung ? ( idKennung == 0 ? strings.GetRimString( "dokumente.status.oeff" ) : strings.GetRimString( "dokumente.status.noeff" ) ) : string.Empty ); 
		kennung = kennung?.Trim();

		var mTop = Media.CreateBookmark( $"{vorlage!.Kurzname} {kennung}: {vorlage.Betreff}" );

		mTop.Betreff = $"Vorlage {vorlage!.MediaId}";

		mTop.Anlagen.Add( vorlage );

		// The Vorlage itself is always the first entry; its attachments follow only on request.
		if ( attachementsInVorlage )
			mTop.Anlagen.AddRange( vorlage.Anlagen );

		return mTop;
	}
}
