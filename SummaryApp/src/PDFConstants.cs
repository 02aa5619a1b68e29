/*
 * Relative asset paths for the report logo and placeholder image.
 */
namespace SummaryApp
{
    public static class PDFConstants
    {
        public static string Logo = "Assets/PDF/Graphics/logo.png";
        public static string MUAPPlaceholder = "Assets/PDF/Graphics/muap-placeholder.png";
    }
}
