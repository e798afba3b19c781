using PdfSharpCore.Fonts;

namespace BriviTro
{
    // PdfSharpCore's own resolver finds fonts in /usr/share/fonts by family name but has no "Arial" on Linux:
    // Arial is served by "Liberation Sans" (Debian package fonts-liberation, metric-compatible with Arial).
    public class PdfFontResolver : IFontResolver
    {
        public static readonly PdfFontResolver Instance = new PdfFontResolver();

        private readonly PdfSharpCore.Utils.FontResolver fonts = new PdfSharpCore.Utils.FontResolver();

        public string DefaultFontName => fonts.DefaultFontName;

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) =>
            fonts.ResolveTypeface(string.Equals(familyName, "Arial", StringComparison.OrdinalIgnoreCase) ? "Liberation Sans" : familyName, isBold, isItalic);

        public byte[] GetFont(string faceName) => fonts.GetFont(faceName);
    }
}
