using PdfSharpCore.Fonts;

namespace BriviTro
{
    // Temporary copy for issue 5's own testing (the lead keeps issue 4's): every family the PDF exports name (Arial) → Liberation Sans.
    public class PdfFontResolver : IFontResolver
    {
        private const string Folder = "/usr/share/fonts/truetype/liberation";

        public string DefaultFontName => "Arial";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) =>
            new FontResolverInfo(isBold ? "LiberationSans-Bold" : "LiberationSans-Regular");

        public byte[] GetFont(string faceName) => File.ReadAllBytes(Path.Combine(Folder, faceName + ".ttf"));
    }
}
