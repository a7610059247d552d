// Stand-in for the pdftron PDF engine (not the maker's code): the pdftron.SDF members the
// project calls. SDFDoc is only a handle on its PDFDoc; Obj and DictIterator describe an
// object that is never a dictionary or a name, since this stand-in parses no PDF objects.
namespace pdftron.SDF
{
    public class SDFDoc
    {
        public enum SaveOptions
        {
            e_linearized = 1,
        }

        internal SDFDoc(pdftron.PDF.PDFDoc doc) { Doc = doc; }

        internal pdftron.PDF.PDFDoc Doc { get; }
    }

    public class Obj
    {
        public bool IsDict() => false;
        public bool IsName() => false;
        public string GetName() => string.Empty;
        public DictIterator GetDictIterator() => new DictIterator();
    }

    public class DictIterator
    {
        public bool HasNext() => false;
        public Obj Value() => null;
        public void Next() { }
    }
}
