// The host hands the page it loaded to the DOCX writer (005): the calls the recording engine kept for the page
// (texts with position and font, lines and shapes with pens and brushes) become a DocxPage saved as OUT.docx.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AlviVik;

static partial class Program
{
    /// <summary>
    /// The recorded calls are read in order: SetDrawPen, SetDrawBrush and SetDrawFont store their
    /// fields by id, and each text or shape call looks up its pen, brush or font as it stands at
    /// that point, so redefining an id affects only later drawing. Calls with other names are
    /// ignored.
    /// </summary>
    static int SaveDocx(string[] calls, int width, int height, int dpi, string outDocx)
    {
        var page = new DocxPage { Width = width, Height = height, XDpi = dpi, YDpi = dpi };
        var pens = new Dictionary<string, Dictionary<string, string>>();
        var brushes = new Dictionary<string, Dictionary<string, string>>();
        var fonts = new Dictionary<string, Dictionary<string, string>>();
        foreach (string call in calls)
        {
            // A call is its name, a space, then its fields; a call with no space has no fields.
            int space = call.IndexOf(' ');
            string name = space < 0 ? call : call.Substring(0, space);
            Dictionary<string, string> f = Fields(space < 0 ? "" : call.Substring(space + 1));
            switch (name)
            {
                // A repeated id replaces the earlier definition.
                case "SetDrawPen": pens[f["id"]] = f; break;
                case "SetDrawBrush": brushes[f["id"]] = f; break;
                case "SetDrawFont": fonts[f["id"]] = f; break;
                case "ExtTextOutW":
                    // The font must come from an earlier SetDrawFont; an unknown id throws
                    // KeyNotFoundException.
                    var font = fonts[f["font"]];
                    // The sign of the font height is dropped, so -16 and 16 both give a 16-pixel
                    // text.
                    int textHeight = Math.Abs(int.Parse(font["height"]));
                    // rect holds four integers; the width is the third minus the first.
                    int[] rect = f["rect"].Split(',').Select(int.Parse).ToArray();
                    // The baseline sits 0.8 of the font height below the top: y 100 with height 20
                    // gives 116. Weights of 700 and up count as bold.
                    page.Texts.Add(new DocxPageText { X = Number(f, "x"), Y = Number(f, "y"), Width = rect[2] - rect[0], BaseLine = (int)Math.Round(Number(f, "y") + 0.8 * textHeight), FontHeight = textHeight,
                                                      FontName = font["face"], Bold = int.Parse(font["weight"]) >= 700, Italic = font["italic"] == "1",
                                                      Color = ColorRef(f["color"]), Text = f["text"] });
                    break;
                case "AddDrawText":
                    int fontHeight = Math.Abs(int.Parse(f["height"]));
                    // The width is estimated at half the font height per character: "Hello" at
                    // height 20 is 50 pixels wide.
                    double textWidth = f["text"].Length * fontHeight / 2.0;
                    // align and valign of 0, 1 or 2 put the text at the start, middle or end of
                    // the box: with x 10, w 150 and that 50-pixel width, align 1 gives x 60 and
                    // align 2 gives 110.
                    double x = Number(f, "x") + int.Parse(f["align"]) * (Number(f, "w") - textWidth) / 2;
                    double y = Number(f, "y") + int.Parse(f["valign"]) * (Number(f, "h") - fontHeight) / 2;
                    page.Texts.Add(new DocxPageText { X = x, Y = y, Width = textWidth, BaseLine = (int)Math.Round(y + 0.8 * fontHeight), FontHeight = fontHeight, FontName = f["face"],
                                                      Bold = int.Parse(f["weight"]) >= 700, Color = ColorRef(f["color"]), Text = f["text"] });
                    break;
                case "AddDrawLine":
                case "AddDrawRectangle":
                case "AddDrawRoundRect":
                case "AddDrawEllipse":
                case "AddDrawPolygon":
                case "AddDrawPolyDraw":
                    // Rectangle and RoundRect both become rect, Polygon and PolyDraw start as
                    // polygon; the pen style stays 5 unless a known pen is found below.
                    var shape = new DocxPageShape { Kind = name == "AddDrawLine" ? "line" : name == "AddDrawEllipse" ? "ellipse" : name.EndsWith("Rect") || name.EndsWith("Rectangle") ? "rect" : "polygon", PenStyle = 5 };
                    if (name == "AddDrawLine")
                        (shape.X, shape.Y, shape.X2, shape.Y2) = (Number(f, "x1"), Number(f, "y1"), Number(f, "x2"), Number(f, "y2"));
                    else if (name == "AddDrawPolygon")
                        shape.Points = f["points"].Split(';', ',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    else if (name == "AddDrawPolyDraw")
                    {
                        // segments "M x,y;L x,y;C x1,y1,x2,y2,x,y;Z": each segment's end point (curves as straight lines), closed by Z
                        string[] segments = f["segments"].Split(';');
                        // The path is closed only when its last segment is Z.
                        shape.Kind = segments.Last() == "Z" ? "polygon" : "polyline";
                        // Each segment drops its letter and keeps its last two numbers: "M 0,0;L
                        // 10,0;C 12,2,14,4,10,10;Z" gives 0,0 10,0 10,10.
                        shape.Points = segments.Where(g => g != "Z").SelectMany(g => g.Substring(1).Split(',').TakeLast(2))
                                               .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    }
                    else
                        (shape.X, shape.Y, shape.Width, shape.Height) = (Number(f, "x"), Number(f, "y"), Number(f, "w"), Number(f, "h"));
                    // Every shape call needs a pen field; an id with no SetDrawPen keeps style 5,
                    // width 1 and colour 0, and widths below 1 are raised to 1.
                    if (pens.TryGetValue(f["pen"], out var pen))
                        (shape.PenStyle, shape.PenWidth, shape.PenColor) = (int.Parse(pen["style"]), (int)Math.Max(1, Number(pen, "width")), ColorRef(pen["color"]));
                    // Brush styles as Win32's: 0 solid, 1 none, 2 hatched
                    if (f.TryGetValue("brush", out string id) && brushes.TryGetValue(id, out var brush) && brush["style"] != "1")
                        (shape.Filled, shape.FillColor, shape.Hatch) = (true, ColorRef(brush["color"]), brush["style"] == "2" ? int.Parse(brush["hatch"]) : -1);
                    page.Shapes.Add(shape);
                    break;
            }
        }
        // Save gets the single page and the default dFactor of 1; only IO and access errors are
        // reported here, with exit code 1.
        try
        {
            DocxWriter.Save(outDocx, new[] { page });
        }
        catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
        {
            Console.Error.WriteLine($"{outDocx}: cannot be written ({e.Message})");
            return 1;
        }
        Console.WriteLine($"saved {outDocx}: {page.Texts.Count} texts, {page.Shapes.Count} shapes");
        return 0;
    }

    // "key=value key=value text=the rest of the line"
    static Dictionary<string, string> Fields(string fields)
    {
        var result = new Dictionary<string, string>();
        // text= must be the first field or follow a space; everything after it, spaces and = signs
        // included, becomes the text value, and only what precedes it is split into fields.
        int text = fields.StartsWith("text=") ? 0 : fields.IndexOf(" text=");
        if (text >= 0)
        {
            // Skips "text=" (5 characters) at the start, or " text=" (6) elsewhere.
            result["text"] = fields.Substring(text + (text == 0 ? 5 : 6));
            fields = fields.Substring(0, text);
        }
        string key = null;
        // Empty entries are dropped, so runs of spaces inside a value collapse to one when the
        // pieces are joined back.
        foreach (string field in fields.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // A piece without = continues the previous key's value: "face=Calibri Light
            // height=-16" gives face "Calibri Light".
            int equals = field.IndexOf('=');
            if (equals < 0)
                result[key] += " " + field;     // a value with spaces, such as "face=Calibri Light"
            else
                result[key = field.Substring(0, equals)] = field.Substring(equals + 1);
        }
        return result;
    }

    /// <summary>
    /// Invariant culture, so '.' is the decimal point whatever the machine's locale.
    /// </summary>
    static double Number(Dictionary<string, string> f, string key) => double.Parse(f[key], CultureInfo.InvariantCulture);

    // "#RRGGBB" to COLORREF 0x00BBGGRR
    static uint ColorRef(string color)
    {
        // The leading # is skipped: "#112233" parses to 0x112233 and is returned as 0x332211, red
        // and blue swapped.
        uint rgb = uint.Parse(color.Substring(1), NumberStyles.HexNumber);
        return ((rgb & 0xFF) << 16) | (rgb & 0xFF00) | (rgb >> 16);
    }
}
