using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    // ---------------------------------------------------------
    // Purpose:  Convert a DrawingML preset color to Microsoft's Color Type
    //
    // Inputs:   PresetClr  - PresetColor (a named color: "red", "dkBlue", "ltGray", "medPurple" ...)
    //
    // Outputs:  Microsoft Color, black if the name is unknown
    //
    internal static uint GetPresetColor(DocumentFormat.OpenXml.Drawing.PresetColor PresetClr)
    {
        uint rgb;
        string name = null;

        if (PresetClr.Val != null && PresetClr.Val.HasValue)
            name = PresetClr.Val.InnerText;
        if (string.IsNullOrEmpty(name))
            return 0xFF000000;

        /* The preset names are the named web colors, with dk, lt and med for dark, light and medium */
        if (name.StartsWith("dk"))
            name = "dark" + name.Substring(2);
        else if (name.StartsWith("lt"))
            name = "light" + name.Substring(2);
        else if (name.StartsWith("med") && !name.StartsWith("medium"))
            name = "medium" + name.Substring(3);
        name = name.Replace("Grey", "Gray").Replace("grey", "gray");

        System.Drawing.Color color = System.Drawing.Color.FromName(name);
        if (!color.IsKnownColor)
            return 0xFF000000;

        rgb = (uint)color.ToArgb() & 0xFFFFFF;
        return (uint)(byte)(rgb >> 8) << 8 | ((byte)rgb | 0xFFFFFF00u) << 16 | (byte)(rgb >> 16);
    }

    // ---------------------------------------------------------
    // Purpose:  Convert a DrawingML scRGB (percentage) color to Microsoft's Color Type
    //
    // Inputs:   PctClr  - RgbColorModelPercentage (each part 0..100000)
    //
    // Outputs:  Microsoft Color
    //
    internal static uint GetPercentageColor(DocumentFormat.OpenXml.Drawing.RgbColorModelPercentage PctClr)
    {
        int B, G, R;

        R = PctClr.RedPortion.Value * 255 / 100000;
        G = PctClr.GreenPortion.Value * 255 / 100000;
        B = PctClr.BluePortion.Value * 255 / 100000;
        return ((byte)B | 0xFFFFFF00u) << 16 | ((uint)(byte)G << 8) | (uint)(byte)R;
    }

    // ---------------------------------------------------------
    // Purpose:  Convert a DrawingML scheme color to Microsoft's Color Type:
    //           the theme color of the scheme, with its tint, shade,
    //           luminance modulation and offset
    //
    // Inputs:   Xlsx       - Xlsx * to reference
    //           SchemeClr  - SchemeColor
    //
    // Outputs:  Microsoft Color
    //
    internal static unsafe uint GetSchemeColor(XlsxWindows.XlsxExporter Xlsx, DocumentFormat.OpenXml.Drawing.SchemeColor SchemeClr)
    {
        int themeIndex;
        uint color;

        /* Theme color indexes of the spreadsheet: 0 lt1, 1 dk1, 2 lt2, 3 dk2, 4..9 accents, 10 hlink, 11 folHlink */
        switch (SchemeClr.Val != null ? SchemeClr.Val.InnerText : "tx1")
        {
            case "bg1": case "lt1": themeIndex = 0; break;
            case "tx1": case "dk1": themeIndex = 1; break;
            case "bg2": case "lt2": themeIndex = 2; break;
            case "tx2": case "dk2": themeIndex = 3; break;
            case "accent1": themeIndex = 4; break;
            case "accent2": themeIndex = 5; break;
            case "accent3": themeIndex = 6; break;
            case "accent4": themeIndex = 7; break;
            case "accent5": themeIndex = 8; break;
            case "accent6": themeIndex = 9; break;
            case "hlink": themeIndex = 10; break;
            case "folHlink": themeIndex = 11; break;
            default: themeIndex = 1; break;
        }

        color = GetThemeColor(Xlsx, themeIndex);

        return ApplyColorModifiers(color, SchemeClr);
    }

    // ---------------------------------------------------------
    // Purpose:  Applies a DrawingML colour's tint, shade, luminance
    //           modulation and offset (its child elements) to a colour
    //
    // Inputs:   color         - Microsoft Color of the colour element
    //           colorElement  - the colour element (a:schemeClr, a:srgbClr ...)
    //
    // Outputs:  Microsoft Color
    //
    internal static unsafe uint ApplyColorModifiers(uint color, DocumentFormat.OpenXml.OpenXmlElement colorElement)
    {
        double h, s, l;

        foreach (DocumentFormat.OpenXml.OpenXmlElement mod in colorElement.ChildElements)
        {
            if (mod is DocumentFormat.OpenXml.Drawing.Tint tint && tint.Val != null)
            {
                color = LightenColor(color, 255.0 * (1.0 - tint.Val.Value / 100000.0));
            }
            else if (mod is DocumentFormat.OpenXml.Drawing.Shade shade && shade.Val != null)
            {
                color = DarkenColor(color, 255.0 * (1.0 - shade.Val.Value / 100000.0));
            }
            else if (mod is DocumentFormat.OpenXml.Drawing.LuminanceModulation lumMod && lumMod.Val != null)
            {
                RgbToHsl(color, &h, &s, &l);
                color = HslToRgb(h, s, Math.Min(1.0, l * lumMod.Val.Value / 100000.0), 1.0);
            }
            else if (mod is DocumentFormat.OpenXml.Drawing.LuminanceOffset lumOff && lumOff.Val != null)
            {
                RgbToHsl(color, &h, &s, &l);
                color = HslToRgb(h, s, Math.Max(0.0, Math.Min(1.0, l + lumOff.Val.Value / 100000.0)), 1.0);
            }
        }

        return color;
    }

    // ---------------------------------------------------------
    // Purpose:  Copies a native string into a buffer of nDstLen characters,
    //           truncated to fit, always terminated
    //
    internal static unsafe void CopyNativeString(char* pszDest, uint nDstLen, char* pszSrc)
    {
        if (pszDest != null && nDstLen > 0)
        {
            wcsncpy_s(pszDest, nDstLen, pszSrc, unchecked((ulong)-1));
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Copies a native string into a buffer of nDstLen characters;
    //           the buffer is left empty if the string does not fit
    //
    internal static unsafe void CopyNativeStringSecure(char* pszDest, uint nDstLen, char* pszSrc)
    {
        if (pszDest != null && nDstLen > 0)
        {
            if (wcscpy_s(pszDest, nDstLen, pszSrc) != 0)
                pszDest[0] = '\0';
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Convert a DrawingML system color to Microsoft's Color Type:
    //           its last computed color when the file has one, else the
    //           system's color of that name (GetSysColor)
    //
    internal static uint GetSystemColor(DocumentFormat.OpenXml.Drawing.SystemColor SysClr)
    {
        uint rgb;
        string[] names = { "scrollBar", "background", "activeCaption", "inactiveCaption", "menu", "window", "windowFrame", "menuText",
                           "windowText", "captionText", "activeBorder", "inactiveBorder", "appWorkspace", "highlight", "highlightText",
                           "btnFace", "btnShadow", "grayText", "btnText", "inactiveCaptionText", "btnHighlight", "3dDkShadow", "3dLight",
                           "infoText", "infoBk", "", "hotLight", "gradientActiveCaption", "gradientInactiveCaption", "menuHighlight", "menuBar" };

        if (SysClr.LastColor != null && !string.IsNullOrEmpty(SysClr.LastColor.InnerText))
        {
            rgb = (uint)Int32.Parse(SysClr.LastColor.InnerText, System.Globalization.NumberStyles.AllowHexSpecifier);
            return (uint)(byte)(rgb >> 8) << 8 | ((byte)rgb | 0xFFFFFF00u) << 16 | (byte)(rgb >> 16);
        }

        int index = (SysClr.Val != null) ? Array.IndexOf(names, SysClr.Val.InnerText) : -1;
        uint sysColor = GetSysColor(index >= 0 ? index : 8);
        return (byte)sysColor | ((byte)(sysColor >> 16) | 0xFFFFFF00u) << 16 | (uint)(byte)(sysColor >> 8) << 8;
    }
}
