/*
 * Holds one PDF annotation's id, page, type and media name as fixed values, with Content as its
 * only observable property, so bound views update when Content changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Serilog.Formatting.Display;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.ViewModels;

public partial class PdfAnnotationProxy : ObservableObject
{
    public string Type { get; }
    
    public string MediaName { get; }
    
    public string IdRich { get; }
    
    public int Page { get; }
    
    [ObservableProperty]
    private string content;

    public PdfAnnotationProxy(IStringsProvider strings, string idRICH, int page, string type, string content, string mediaName)
    {
        IdRich = idRICH;
        Page = page;
        // Dropping CR and turning LF into a space puts the text on one line: a\r\nb becomes a b.
        Content = content.Replace("\r",string.Empty).Replace("\n"," ");
        MediaName = mediaName;
        Type = type;
    }
}
