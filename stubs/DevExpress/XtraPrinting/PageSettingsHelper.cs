// Stand-in for DevExpress.XtraPrinting.PageSettingsHelper (third-party DevExpress WinForms suite, not served
// by any registry): the default printer's page settings, which the documenter's PDF page setup command
// (Documenter/Html/PdfOptionsViewModel.cs) clones and adjusts before showing its page setup form.
using System.Drawing.Printing;
using System.Globalization;

namespace DevExpress.XtraPrinting
{
    public static class PageSettingsHelper
    {
        /// <summary>
        /// A new PageSettings of the default printer. When no valid printer is installed, page settings
        /// with the region's usual paper (A4 where metric, Letter otherwise), portrait, and 1-inch margins.
        /// Note: without a printer, Mono's PageSettings and PrinterSettings throw InvalidPrinterException
        /// from most members (Clone, PaperSize, PrinterSettings.PaperSizes), whatever this returns.
        /// </summary>
        public static PageSettings DefaultPageSettings
        {
            get
            {
                PrinterSettings printer = new PrinterSettings();
                if (printer.IsValid)
                {
                    try
                    {
                        PageSettings settings = printer.DefaultPageSettings;
                        // Reading the paper size asks the printer driver; a broken driver throws here.
                        PaperSize unused = settings.PaperSize;
                        return settings;
                    }
                    catch (InvalidPrinterException)
                    {
                    }
                }

                PageSettings fallback = new PageSettings(printer);
                fallback.PaperSize = RegionInfo.CurrentRegion.IsMetric
                    ? new PaperSize("A4", 827, 1169) { RawKind = (int)PaperKind.A4 }
                    : new PaperSize("Letter", 850, 1100) { RawKind = (int)PaperKind.Letter };
                try
                {
                    // Where the platform allows it without a printer (.NET Framework does), the orientation
                    // and margins are fixed too, so that reading them does not ask for a printer.
                    fallback.Landscape = false;
                    fallback.Margins = new Margins(100, 100, 100, 100);
                }
                catch (InvalidPrinterException)
                {
                }
                return fallback;
            }
        }
    }
}
