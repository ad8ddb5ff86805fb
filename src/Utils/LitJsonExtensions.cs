using LitJson;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Made to serialize vectors to the form of {x;y}
    /// </summary>
    public static class LitJsonExtensions
    {
        public static void RegisterEveryThing()
        {
            // Clears every importer and exporter registered with JsonMapper, not just the ones
            // added here.
            JsonMapper.UnregisterImporters();
            JsonMapper.UnregisterExporters();
            JsonMapper.RegisterImporter<string, Vector2>(ImportVector2);
            JsonMapper.RegisterExporter<Vector2>(ExportVector2);
        }

        public static Vector2 ImportVector2(string input)
        {
            // Only pairs of numbers, signed or with a decimal point, match. Example: "{3;4}" or
            // "{3,4}" gives (3, 4), "{1.5;-2}" gives (1.5, -2). Anything else gives Vector2.zero.
            if (!System.Text.RegularExpressions.Regex.IsMatch(input, @"\s*{\s*-?\d+(\.\d+)?\s*(;|,)\s*-?\d+(\.\d+)?\s*}\s*")) { return Vector2.zero; }

            var x = new Regex(@"(-?\d+(\.\d+)?)(?=(\s*(;|,)))(?!({\s*))");
            var xvalue = float.Parse(x.Match(input).Value, CultureInfo.InvariantCulture);

            // y is the number directly followed by '}'.
            var y = new Regex(@"(-?\d+(\.\d+)?)(?=(\s*}))(?!((;|,)\s*))");
            var yvalue = float.Parse(y.Match(input).Value, CultureInfo.InvariantCulture);

            return new Vector2(xvalue, yvalue);
        }

        public static void ExportVector2(Vector2 vector2, JsonWriter writer)
        {
            // Doubled braces are literal. Example: (3, 4) is written as the JSON string "{3;4}",
            // with a decimal point on any device.
            writer.Write(string.Format(CultureInfo.InvariantCulture, "{{{0};{1}}}", vector2.x, vector2.y));
        }
    }
}
