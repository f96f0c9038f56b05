namespace Lanvafen.AgOlap.Converters
{
    /// <summary>
    /// Converts between the device-independent pixels of the UI (1/96 inch) and centimetres.
    /// </summary>
    public static class PixelToCentimeterConverter
    {
        private const double PixelsPerCentimeter = 96 / 2.54;

        public static double CmToPx(double centimeters)
        {
            return centimeters * PixelsPerCentimeter;
        }

        public static double PxToCm(double pixels)
        {
            return pixels / PixelsPerCentimeter;
        }
    }
}
