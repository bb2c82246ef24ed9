/*
 * Caches Android typefaces and font metrics so repeated text measurement does not recreate them.
 * Typefaces are stored per font name and then per style. Metrics are stored per font name, style
 * and size. GetFontMetrics builds missing entries through GetTypeFace and a single shared Paint.
 * Because that Paint is mutated on every miss, the cache is not meant for concurrent callers.
 */
using Android.Graphics;
using System.Collections.Generic;

namespace ProjectViewer_android.Classes.Utils
{
    internal sealed class FontsCache
    {
        /// <summary>
        /// Maps font name to style to Typeface; inner dictionaries are created lazily on first use
        /// of a font.
        /// </summary>
        readonly Dictionary<string, Dictionary<TypefaceStyle, Typeface>> fontsCache = new Dictionary<string, Dictionary<TypefaceStyle, Typeface>>();
        /// <summary>
        /// Three-level cache of metrics by font name, style and size; a float key matches only the
        /// exact same size value.
        /// </summary>
        readonly Dictionary<string, Dictionary<TypefaceStyle, Dictionary<float, Paint.FontMetrics>>> fontMetricsCache = new Dictionary<string, Dictionary<TypefaceStyle, Dictionary<float, Paint.FontMetrics>>>();
        /// <summary>
        /// Reused for every metrics lookup: its typeface and text size are overwritten before each
        /// measurement.
        /// </summary>
        readonly Paint measurePaint = new Paint();

        /// <summary>
        /// Returns the cached Typeface, creating and storing it only when the font or the style is
        /// missing. For example, asking for "serif" Bold after "serif" Normal reuses the existing
        /// style dictionary and adds one entry.
        /// </summary>
        public Typeface GetTypeFace(string fontName, TypefaceStyle style)
        {
            Typeface result;
            if (!fontsCache.TryGetValue(fontName, out Dictionary<TypefaceStyle, Typeface> stylesCache))
            {
                //first call for that font
                result = Typeface.Create(fontName, style);
                Dictionary<TypefaceStyle, Typeface> newCache = new Dictionary<TypefaceStyle, Typeface>();
                newCache.Add(style, result);
                fontsCache.Add(fontName, newCache);
            }
            else if (!stylesCache.TryGetValue(style, out result))
            {
                //2nd call for this font, different styles
                result = Typeface.Create(fontName, style);
                stylesCache.Add(style, result);
            }

            return result;
        }

        /// <summary>
        /// Walks font, then style, then size, and creates whichever level is missing first. A miss
        /// at any level measures once and stores the result, so later calls with the same three
        /// keys return the cached metrics.
        /// </summary>
        public Paint.FontMetrics GetFontMetrics(string fontName, TypefaceStyle style, float fontSize)
        {
            if (!fontMetricsCache.TryGetValue(fontName, out Dictionary<TypefaceStyle, Dictionary<float, Paint.FontMetrics>> stylesCache))
            {
                //first call for that font
                stylesCache = new Dictionary<TypefaceStyle, Dictionary<float, Paint.FontMetrics>>();
                fontMetricsCache.Add(fontName, stylesCache);

                Dictionary<float, Paint.FontMetrics> newCache = new Dictionary<float, Paint.FontMetrics>();
                stylesCache.Add(style, newCache);

                // The typeface must be set before the size, and both before GetFontMetrics,
                // because the shared Paint still holds whatever the previous call left in it.
                measurePaint.SetTypeface(GetTypeFace(fontName, style));
                measurePaint.TextSize = fontSize;
                var metrics = measurePaint.GetFontMetrics();
                newCache.Add(fontSize, metrics);
                return metrics;
            }

            if (!stylesCache.TryGetValue(style, out Dictionary<float, Paint.FontMetrics> stylesCache2))
            {
                //2nd call for the same font, different style
                stylesCache2 = new Dictionary<float, Paint.FontMetrics>();
                stylesCache.Add(style, stylesCache2);

                measurePaint.SetTypeface(GetTypeFace(fontName, style));
                measurePaint.TextSize = fontSize;
                var metrics = measurePaint.GetFontMetrics();
                stylesCache2.Add(fontSize, metrics);
                return metrics;
            }

            // Only the size is new here, so the existing style dictionary receives the entry.
            if (!stylesCache2.TryGetValue(fontSize, out Paint.FontMetrics result))
            {
                //2nd call for the same font and style, different size
                measurePaint.SetTypeface(GetTypeFace(fontName, style));
                measurePaint.TextSize = fontSize;
                var metrics = measurePaint.GetFontMetrics();
                stylesCache2.Add(fontSize, metrics);
                return metrics;
            }
            else
            {
                return result;
            }
        }
    }
}
