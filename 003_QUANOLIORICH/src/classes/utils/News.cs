/*
 * Loads news and download items from the database, grouped by category name, and wraps each one in
 * a view model. The view model strips simple tags, loads a shrunken picture and tracks read and
 * archive state. Incremental mode needs both the minimum version check and the
 * IncrementalNewsAvailable setting. GetNews and every NewsContainer each evaluate that test
 * separately.
 */
using LibData.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using LibData.classes.dao;
using QUANOLIO_RICH.ViewModels;
using System.IO;
using System.Diagnostics;
using System.Windows.Input;
using System.Text.RegularExpressions;
using LibData.classes.zendeno;
using System.IO.Abstractions;
using Microsoft.EntityFrameworkCore;

namespace QUANOLIO_RICH.classes.utils
{
	public class News
	{
		public enum NewsType
		{
			News,
			Downloads
		}

		/// <summary>
		/// Abruf der Mitteilungen
		/// </summary>
		/// <param name="nt">News-Typ</param>
		/// <returns>Dictionary mit Kategoriebezeichnung als Key und einer Liste der Mitteilungen als Value</returns>
		public static Dictionary<string, List<NewsContainer>> GetNews(NewsType nt, bool archive)
		{
			return GetNews(nt, archive, 0);
		}

		public static Dictionary<string, List<NewsContainer>> GetNews(NewsType nt, int idNews)
		{
			return GetNews(nt, false, idNews);
		}

		/// <summary>
		/// When idNews is 0, the archive flag decides the selection. A positive idNews ignores
		/// archive and status and looks up that single item.
		/// </summary>
		private static Dictionary<string, List<NewsContainer>> GetNews(NewsType nt, bool archive, int idNews = 0)
		{
			var newsDictionary = new Dictionary<string, List<NewsContainer>>();
			var IncrementalNewsAvailable =
				LibData.zendeNo.SC.CheckMinRIMVersion(LibData.zendeNo.SC.RIMVersions.NEWS_INCREMENTAL_RIMVERSION_2023) &&
				LibData.classes.zendeno.UserSettings.ReadBool("IncrementalNewsAvailable", false);
			using (var db = LibData.classes.Providers.RichDbContextProvider.CreateContext())
			{
				// Categories of type NW or DL are loaded untracked, with items, pictures and
				// attachments included. The item filters below run in memory on these loaded
				// collections.
				var dbnw = db.NewsKategorien.Include(k => k.News).ThenInclude(n => n.Bild).Include(k => k.News).ThenInclude(n => n.Anlagen).Where(k => k.Typ == (nt == NewsType.News ? "NW" : "DL")).AsNoTracking();
				foreach (var dn in dbnw)
				{
					IEnumerable<LibData.zendeNo.DAO.NewsItem> dbn;
					if (idNews == 0)
					{
						if (IncrementalNewsAvailable)
						{
							// In archive mode an item qualifies if its ArchivierenAb has passed or
							// its status is 9. Otherwise it needs status 5 and an ArchivierenAb
							// still in the future.
							dbn = dn.News.Where(n => archive ? n.ArchivierenAb <= DateTime.Now || n.IdStatus == 9 : n.ArchivierenAb >= DateTime.Now && n.IdStatus == 5);
						}
						else
						{
							// Without incremental mode the status alone decides: 9 for archive, 5
							// otherwise.
							dbn = dn.News.Where(n => n.IdStatus == (archive ? 9 : 5));
						}
					}
					else
					{
						dbn = dn.News.Where(n => n.Id == idNews);
					}
					// Every item must also lie within GueltigVon..GueltigBis. Items sort by
					// Sortierung, then by newest GueltigVon, then by newest change. In the
					// initializer, Gelesen comes after IdKategorie, IdStatus and ArchivierenAb,
					// which its setter and getter read.
					var news = dbn.Where(n => n.GueltigVon <= DateTime.Now && n.GueltigBis >= DateTime.Now).OrderBy(n => n.Sortierung).ThenByDescending(n => n.GueltigVon).ThenByDescending(n => n.Geaendertam ?? n.Erstelltam)
								.Select(n => new NewsContainer
								{
									Id = n.Id,
									Betreff = n.Betreff,
									Inhalt = n.Inhalt,
									IdBild = n.Bild?.Id,
									IdKategorie = n.IdKategorie,
									IdStatus = n.IdStatus,
									Anlagen = n.Anlagen,
									ErstelltAm = n.Erstelltam,
									GeaendertAm = n.Geaendertam,
									ArchivierenAb = n.ArchivierenAb,
                                    Gelesen = n.Gelesen
                                }).ToList();
					// For a single id, only the category containing it gets an entry. Otherwise
					// every category is added, even one with an empty list.
					if (idNews > 0)
					{
						var nc = news.SingleOrDefault(n => n.Id == idNews);
						if (nc != null)
							newsDictionary.Add(dn.Bezeichnung, new List<NewsContainer> { nc });
					}
					else
						newsDictionary.Add(dn.Bezeichnung, news);
				}

				return newsDictionary;
			}
		}

		public static string GetNewsMainMenuEntryTitle(NewsType type)
		{
			string result = null;
			var menuNames = GetNewsMenuEntries(type);
			#region GetNewsTitel
			if (menuNames.Count == 0)
				return result;
			switch (type)
			{
				case NewsType.News:
					throw new NotImplementedException();
				case NewsType.Downloads:
					// If no setting has exactly this key, SingleOrDefault returns a default pair
					// with a null Value, and the localized MenuDownloads string is used instead.
					var pair = menuNames.SingleOrDefault(e => e.Key == "menu.diverses/downloads");
					if (pair.Value != null)
						result = pair.Value;
					else
						result = Application.GetString("MenuDownloads");
					break;
				default:
					break;
			}
			#endregion
			return result;
		}

		/// <summary>
		/// Abruf der Überschriften der News
		/// </summary>
		/// <returns></returns>
		private static List<KeyValuePair<string, string>> GetNewsMenuEntries(NewsType type)
        {
			using (var db = LibData.classes.Providers.RichDbContextProvider.CreateContext())
			{
				#region GetNewsTitelCollection
				switch (type)
                {
					case NewsType.News:
						throw new NotImplementedException();
					case NewsType.Downloads:
						// Matches user settings whose names start with "menu." and contain
						// "downloads".
						return db.UserSettings.Where(u => u.Name.StartsWith("menu.") && u.Name.Contains("downloads")).Select(u => new KeyValuePair<string, string>(u.Name, u.Value)).ToList();
					default:
						break;
				}
				#endregion
			}
			throw new NotImplementedException();
		}

		public class NewsContainer : BaseViewModel
		{
			private readonly bool IncrementalNewsAvaibale;
			public NewsContainer() : base(QUANOLIO_RICH.classes.Providers.DependencyContainerRich.Providers)
            {
				IncrementalNewsAvaibale = 
					Dependencies.SCAdapter.CheckMinRIMVersion(LibData.zendeNo.SC.RIMVersions.NEWS_INCREMENTAL_RIMVERSION_2023) && 
					LibData.classes.zendeno.UserSettings.ReadBool("IncrementalNewsAvailable", false);
			}

			/// <summary>
			/// Shared by all containers, so SetFileSystem affects every instance. It is used only
			/// for the existence check before the encrypted read.
			/// </summary>
			private static IFileSystem filesystem = new FileSystem();

			public static void SetFileSystem(IFileSystem fs)
			{
				filesystem = fs;
			}

			public int Id { get; set; }

			public string Betreff { get; set; }

			private string _Inhalt;
			public string Inhalt
			{
				get
				{
					return _Inhalt;
				}
				set
				{
					_Inhalt = value;
					// Mit allen Tags, Formatierung kann dann nur innerhalb 
					// von WPF (Hyperlinks) über den BBCode erfolgen
					Regex rx = new Regex("<\\/? ?\\w+ ?\\/?>");
					if (_Inhalt != null)
						_Inhalt = rx.Replace(_Inhalt, String.Empty);
				}
			}

			private List<LibData.zendeNo.DAO.Media> _Anlagen;
			public List<LibData.zendeNo.DAO.Media> Anlagen
			{
				get
				{
					return _Anlagen;
				}
				set
				{
					// Empty lists are stored as null, so a null check alone tells whether there
					// are attachments.
					if (value != null && value.Count > 0)
						_Anlagen = value;
					else
						_Anlagen = null;
				}
			}

			public long IdKategorie { get; set; }
			public long IdStatus { get; set; }

			private int _IdBild = -1;
			public object IdBild
			{
				set
				{
					if (!Convert.IsDBNull(value))
					{
						_IdBild = Convert.ToInt32(value);
						try
						{
							// The decrypted stream is first decoded as JPEG, with BitmapImage as
							// the fallback, and both results are resized to 200x200. Any error is
							// logged at debug level and leaves Bild unchanged.
							var path = LibData.Tools.Utils.GetMediaPath("A", _IdBild, true);
							if (filesystem.File.Exists(path))
							{
								var input = Application.Encryptor.ReadFile(path);
								input.Seek(0, SeekOrigin.Begin);
								try
								{
									var bd = new JpegBitmapDecoder(input, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
									Bild = LibData.Tools.Utils.ResizeImage(bd.Frames[0], 200, 200);
								}
								catch
								{
									// The stream is rewound because the failed decoder may have
									// moved its position.
									input.Seek(0, SeekOrigin.Begin);
									var bi = new BitmapImage();
									bi.CacheOption = BitmapCacheOption.OnLoad;
									bi.BeginInit();
									bi.StreamSource = input;
									bi.EndInit();
									Bild = LibData.Tools.Utils.ResizeImage(bi, 200, 200);
								}
							}
						}
						catch (Exception ex)
						{
							Dependencies.LoggingAdapter.Debug(ex.Message);
						}
					}
				}
			}
			public ImageSource Bild { get; private set; }
			public DateTime ErstelltAm { get; set; }
			public DateTime? GeaendertAm { get; set; }

			public static ImageSource GetNotizIcon(int i = -1)
			{
				var isc = new ImageSourceConverter();
				return isc.ConvertFromString($"pack://application:,,,/QUANOLIO RICH;component/resources/top_notes_{i}.png") as ImageSource;
			}

			public DateTime ArchivierenAb { get; set; }

			private bool _Gelesen;
			public bool Gelesen
			{
				get
				{
					// Archived items always count as read. Without incremental mode IsArchive is
					// always true, so Gelesen is always true too.
					return _Gelesen || IsArchive;
				}
				set
				{
					SetProperty(ref _Gelesen, value);

					// Fires on every assignment, including the one in GetNews. Category ids above
					// 89 count as News and all others as Downloads.
					Broadcaster.Raise_BurgerMenuItemCountChanged(IdKategorie > 89 ? LibData.BurgeMenuItemCountChangedItem.News : LibData.BurgeMenuItemCountChangedItem.Downloads);
				}
			}

			public bool IsArchive
			{
				get
				{
					return !IncrementalNewsAvaibale || ArchivierenAb <= DateTime.Now || IdStatus == 9;
				}
			}
		}
	}
}
