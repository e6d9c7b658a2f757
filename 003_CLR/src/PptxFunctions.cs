// The PPTX filter's functions the code calls: the temp-copy check, the preset and
// scheme colours, a:defRPr onto the run properties, and a:ln onto a LOGPEN.
using A = DocumentFormat.OpenXml.Drawing;

internal unsafe partial class Module1
{
    // The prefix of the filter's own temp copies (GetTempFileNameW names them <temp>\ppxXXXX.tmp).
    internal static string TempFilePrefix = "ppx";

    // Nonzero if the file is one of the filter's own temp copies, which it may rewrite; never a user's file.
    internal static unsafe int CheckIfTempFile(char *pszFileName)
    {
        // 261 chars is room for 260 path characters plus the terminator, the limit passed to
        // GetTempPathW.
        char* szTempPath = stackalloc char[261];
        uint nLen = GetTempPathW(261, szTempPath);
        // GetTempPathW returns 0 on failure. When the path does not fit, it returns the size it
        // would need, so a value above 260 means the buffer holds no path. In either case the file
        // is not taken for a temp copy.
        if (nLen == 0 || nLen > 260)
            return 0;
        // The path GetTempPathW gives ends in a backslash, so what follows it in the file name is
        // the bare name.
        string TempPath = new System.String(szTempPath, 0, (int)nLen);
        string FileName = new System.String(pszFileName);
        // Windows paths compare without case, so the folder, the prefix and the extension are all
        // matched with OrdinalIgnoreCase.
        if (!FileName.StartsWith(TempPath, System.StringComparison.OrdinalIgnoreCase))
            return 0;
        string Name = FileName.Substring(TempPath.Length);
        // Only a file directly in the temp folder counts. "<temp>\ppx1A.tmp" passes, while
        // "<temp>\sub\ppx1A.tmp" and "<temp>\ppx1A.bak" do not.
        if (Name.IndexOfAny(new char[] { '\\', '/' }) >= 0 || !Name.StartsWith(TempFilePrefix, System.StringComparison.OrdinalIgnoreCase) || !Name.EndsWith(".tmp", System.StringComparison.OrdinalIgnoreCase))
            return 0;
        return 1;
    }

    // a:prstClr: the preset colour names are the named colours, "dk"/"lt"/"med" shortened.
    internal static uint RgbFromPreset(A.PresetColor PresetClr)
    {
        string Name = PresetClr.Val.InnerText;
        // For example, "dkBlue" becomes "DarkBlue", "ltGray" becomes "LightGray" and "medSeaGreen"
        // becomes "MediumSeaGreen". A name already spelt "medium..." is left as it is.
        if (Name.StartsWith("dk"))
            Name = "Dark" + Name.Substring(2);
        else if (Name.StartsWith("lt"))
            Name = "Light" + Name.Substring(2);
        else if (Name.StartsWith("med") && !Name.StartsWith("medium"))
            Name = "Medium" + Name.Substring(3);
        // The named colours spell grey as "Gray". Color.FromName gives all-zero ARGB for a name it
        // does not know, so such a preset reads as black.
        System.Drawing.Color Clr = System.Drawing.Color.FromName(Name.Replace("Grey", "Gray").Replace("grey", "gray"));
        // COLORREF order puts red in the low byte: R 0x12, G 0x34, B 0x56 give 0x563412.
        return ((uint)Clr.B << 16) | ((uint)Clr.G << 8) | (uint)Clr.R;
    }

    // a:schemeClr: the slot through the master's colour map to the theme colour, then its luminance changes.
    internal static unsafe uint ParseSchemeColor(Pptx Pptx, A.SchemeColor SchemColor, A.SchemeColor StyleSchemeColor)
    {
        A.ColorScheme Scheme = Pptx.MyPptxSlide.PptxSlideMasterPart.ThemePart.Theme.ThemeElements.ColorScheme;
        A.Color2Type Clr2Type;
        // A slot and its alias (tx1 and dk1, bg1 and lt1, and so on) read the same theme entry.
        switch (GetMappedColorValue(Pptx, SchemColor, StyleSchemeColor))
        {
            case A.SchemeColorValues.Dark1: case A.SchemeColorValues.Text1: Clr2Type = Scheme.Dark1Color; break;
            case A.SchemeColorValues.Light1: case A.SchemeColorValues.Background1: Clr2Type = Scheme.Light1Color; break;
            case A.SchemeColorValues.Dark2: case A.SchemeColorValues.Text2: Clr2Type = Scheme.Dark2Color; break;
            case A.SchemeColorValues.Light2: case A.SchemeColorValues.Background2: Clr2Type = Scheme.Light2Color; break;
            case A.SchemeColorValues.Accent1: Clr2Type = Scheme.Accent1Color; break;
            case A.SchemeColorValues.Accent2: Clr2Type = Scheme.Accent2Color; break;
            case A.SchemeColorValues.Accent3: Clr2Type = Scheme.Accent3Color; break;
            case A.SchemeColorValues.Accent4: Clr2Type = Scheme.Accent4Color; break;
            case A.SchemeColorValues.Accent5: Clr2Type = Scheme.Accent5Color; break;
            case A.SchemeColorValues.Accent6: Clr2Type = Scheme.Accent6Color; break;
            case A.SchemeColorValues.Hyperlink: Clr2Type = Scheme.Hyperlink; break;
            case A.SchemeColorValues.FollowedHyperlink: Clr2Type = Scheme.FollowedHyperlinkColor; break;
            // Any other value, phClr among them, yields the slide's background colour with no
            // luminance change applied.
            default: return Pptx.MyPptxSlide.clBackColor;
        }
        uint Rgb = ParsePptxColor2(Pptx, Clr2Type);

        double H, S, L;
        int bChanged = 0;
        // H, S and L come back on 0..1, which the clamp and the scaling by 255 below rely on.
        RGB2HSL(Rgb, &H, &S, &L);
        foreach (DocumentFormat.OpenXml.OpenXmlElement Child in SchemColor.ChildElements)
        {
            // Values are in thousandths of a percent (100000 is 100%) and apply in document order.
            // lumMod 75000 then lumOff 25000 turn L 0.4 into 0.4*0.75+0.25 = 0.55. tint 40000 on L
            // 0.5 gives 0.5*0.4+0.6 = 0.8.
            if (Child is A.LuminanceModulation LumMod) { L = L * LumMod.Val / 100000.0; bChanged = 1; }
            else if (Child is A.LuminanceOffset LumOff) { L = L + LumOff.Val / 100000.0; bChanged = 1; }
            else if (Child is A.Tint Tint) { L = L * Tint.Val / 100000.0 + (1.0 - Tint.Val / 100000.0); bChanged = 1; }
            else if (Child is A.Shade Shade) { L = L * Shade.Val / 100000.0; bChanged = 1; }
        }
        // Only a modified colour goes back through HSL, so an unmodified one keeps its exact RGB.
        if (bChanged != 0)
            Rgb = FromHSLA(H * 255.0, S * 255.0, System.Math.Min(1.0, System.Math.Max(0.0, L)) * 255.0, 1.0);
        return Rgb;
    }

    // The colour of a fill (a:solidFill, p:bgRef ...): its colour child, read as a ColorType.
    internal static uint ParseFillColor(Pptx Pptx, DocumentFormat.OpenXml.OpenXmlElement Fill)
    {
        // The BulletColor only carries the colour children for ParsePptxColor. Each child is
        // cloned because an element already in a tree cannot be appended elsewhere, and cloned
        // deep so its tint and shade come along.
        A.BulletColor ClrType = new A.BulletColor();
        foreach (DocumentFormat.OpenXml.OpenXmlElement Child in Fill.ChildElements)
            ClrType.AppendChild(Child.CloneNode(true));
        return ParsePptxColor(Pptx, ClrType);
    }

    // Overlays the attributes a character-properties element sets (a:defRPr, a:rPr) onto the run properties.
    internal static unsafe void GetMyRunProperties(Pptx Pptx, A.TextCharacterPropertiesType RunProp, _MYRUNPROPERTIES* pMyRunProp)
    {
        // sz is in hundredths of a point, 7200 to the inch: sz 1800 (18 pt) at 96 dpi gives
        // -(1800*96/7200) = -24, and a negative value asks for the character height. The long
        // keeps the product from overflowing. Attributes left unset keep what the run properties
        // already hold.
        if (RunProp.FontSize != null)
            pMyRunProp->LogFont.lfHeight = -(int)((long)RunProp.FontSize.Value * (int)Pptx.Options.uYResolution / 7200);
        if (RunProp.Bold != null)
            pMyRunProp->LogFont.lfWeight = RunProp.Bold.Value ? 700 : 400;
        if (RunProp.Italic != null)
            pMyRunProp->LogFont.lfItalic = (byte)(RunProp.Italic.Value ? 1 : 0);
        if (RunProp.Underline != null)
            pMyRunProp->LogFont.lfUnderline = (byte)(RunProp.Underline.Value != A.TextUnderlineValues.None ? 1 : 0);
        if (RunProp.Strike != null)
            pMyRunProp->LogFont.lfStrikeOut = (byte)(RunProp.Strike.Value != A.TextStrikeValues.NoStrike ? 1 : 0);
        A.LatinFont Latin = RunProp.GetFirstChild<A.LatinFont>();
        if (Latin != null && Latin.Typeface != null)
        {
            string Typeface = Latin.Typeface.Value;
            A.FontScheme Fonts = Pptx.MyPptxSlide.PptxSlideMasterPart.ThemePart.Theme.ThemeElements.FontScheme;
            // +mj-lt and +mn-lt name the theme's major and minor Latin fonts rather than a face.
            if (Typeface == "+mj-lt")
                Typeface = Fonts.MajorFont.LatinFont.Typeface;
            else if (Typeface == "+mn-lt")
                Typeface = Fonts.MinorFont.LatinFont.Typeface;
            int i;
            // lfFaceName holds 32 chars. At most 31 are copied, so a longer face is cut and room
            // is left for the terminator.
            for (i = 0; i < Typeface.Length && i < 31; i++)
                pMyRunProp->LogFont.lfFaceName[i] = Typeface[i];
            pMyRunProp->LogFont.lfFaceName[i] = '\0';
        }
        A.SolidFill Fill = RunProp.GetFirstChild<A.SolidFill>();
        if (Fill != null)
        {
            pMyRunProp->Color = ParseFillColor(Pptx, Fill);
            pMyRunProp->bHasColor = 1;
        }
    }

    // a:ln onto a LOGPEN: width from EMU at the DPI, the solid fill's colour, the dash; no line is PS_NULL.
    internal static tagLOGPEN OutlineToLogPen(Pptx Pptx, A.Outline Outline)
    {
        tagLOGPEN LogPen = new tagLOGPEN();
        // A missing a:ln also gives PS_NULL, so no outline is drawn.
        if (Outline == null || Outline.GetFirstChild<A.NoFill>() != null)
        {
            LogPen.lopnStyle = 5; // PS_NULL
            return LogPen;
        }
        if (Outline.Width != null)
            LogPen.lopnWidth.x = (int)((long)Outline.Width.Value * (int)Pptx.Options.uXResolution / 914400);
        A.SolidFill Fill = Outline.GetFirstChild<A.SolidFill>();
        if (Fill != null)
            LogPen.lopnColor = ParseFillColor(Pptx, Fill);
        A.PresetDash Dash = Outline.GetFirstChild<A.PresetDash>();
        if (Dash != null && Dash.Val != null)
        {
            // solid, and any value not listed, keeps lopnStyle 0, which is PS_SOLID.
            switch (Dash.Val.Value)
            {
                case A.PresetLineDashValues.Dash: case A.PresetLineDashValues.LargeDash: case A.PresetLineDashValues.SystemDash:
                    LogPen.lopnStyle = 1; break; // PS_DASH
                case A.PresetLineDashValues.Dot: case A.PresetLineDashValues.SystemDot:
                    LogPen.lopnStyle = 2; break; // PS_DOT
                case A.PresetLineDashValues.DashDot: case A.PresetLineDashValues.LargeDashDot: case A.PresetLineDashValues.SystemDashDot:
                    LogPen.lopnStyle = 3; break; // PS_DASHDOT
                case A.PresetLineDashValues.LargeDashDotDot: case A.PresetLineDashValues.SystemDashDotDot:
                    LogPen.lopnStyle = 4; break; // PS_DASHDOTDOT
            }
        }
        return LogPen;
    }

    // 0xRRGGBB as written in the file to a COLORREF 0x00BBGGRR.
    internal static uint SwapRB(uint Rgb)
    {
        // 0x123456 becomes 0x563412.
        return ((Rgb & 0xFF) << 16) | (Rgb & 0xFF00) | ((Rgb >> 16) & 0xFF);
    }

    // a:sysClr's value to the COLOR_* index of GetSysColor (the enum skips index 25, which Windows leaves unused).
    internal static int SystemColorIndex(A.SystemColorValues Val)
    {
        // Values below 25 equal their index, and 25 and above move up by one, so 25 gives 26.
        return (int)Val < 25 ? (int)Val : (int)Val + 1;
    }
}
