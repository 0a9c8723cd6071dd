/*
 * Keeps shared resources for PDF output: a Russian culture for formatting and PNG images read from
 * wwwroot/img/pdf, all created once when the class is first used.
 */
using iText.IO.Image;

namespace sysaNia.Utils.Helper
{
    public static partial class PdfHelper
    {
        public static System.Globalization.CultureInfo CultureInfo = new System.Globalization.CultureInfo(@"ru-RU");
        /// <summary>
        /// Relative paths resolve against the current directory; a missing file makes the type
        /// initializer throw, so every later use of the class fails.
        /// </summary>
        public static ImageData PngLogo = ImageDataFactory.CreatePng(System.IO.File.ReadAllBytes(Path.Combine("wwwroot", "img", "pdf", "logo.png")));
        public static ImageData PngLine = ImageDataFactory.CreatePng(System.IO.File.ReadAllBytes(Path.Combine("wwwroot", "img", "pdf", "blue-line.png")));
        public static ImageData PngCheckDefault = ImageDataFactory.CreatePng(System.IO.File.ReadAllBytes(Path.Combine("wwwroot", "img", "pdf", "check-default.png")));
        public static ImageData PngCheckChecked = ImageDataFactory.CreatePng(System.IO.File.ReadAllBytes(Path.Combine("wwwroot", "img", "pdf", "check-checked2.png")));
        public static ImageData PngSign = ImageDataFactory.CreatePng(System.IO.File.ReadAllBytes(Path.Combine("wwwroot", "img", "pdf", "pdf-sign.png")));
    }
}
