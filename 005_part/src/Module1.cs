/*
 * Writes WordprocessingML markup for the main part of a DOCX package and a DrawingML theme part,
 * along with the unit, angle, hex-string and lookup helpers that feed it. Most writers take a
 * DocxVariables and stream into its MainPartWriter. They read the shared dFactor scale, the
 * xDpi/yDpi resolutions and the page size from that same object, so these must be set before any
 * call. Paragraph output follows a fixed order: BeginParagraph opens w:p, SetParagraphProp writes
 * the w:pPr that must be its first child, content follows, and EndParagraph closes it.
 * WritePageProperties emits a whole paragraph that ends a section, while WriteLastPageProperties
 * emits a bare w:sectPr. The methods with a try block return 0 when the writer throws, which
 * leaves any elements they already opened still open.
 */
#pragma warning disable 0626
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;

namespace AlviVik
{
    /// <summary>
    /// Holds only static members and no fields, so each call's state lives in the DocxVariables,
    /// writer or pointers passed in.
    /// </summary>
    internal class Module1
    {
        /// <summary>
        /// Each extern below binds by name to the native library ltnative using the cdecl
        /// convention. SetLastError lets Marshal.GetLastWin32Error read the native error code after
        /// a call, and SuppressUnmanagedCodeSecurity skips the runtime's per-call security stack
        /// walk. Pointer arguments must stay pinned or live in native memory for the length of the
        /// call.
        /// </summary>
        [DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
        internal static extern unsafe int DeleteFileA(sbyte* p0);

        [DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void L_LocalFree(void* p0, int p1, sbyte* p2);

        [DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
        internal static extern unsafe int L_SaveBitmapA(sbyte* p0, _BITMAPHANDLE* p1, int p2, int p3, int p4,
                                                        _SAVEFILEOPTIONA* p5);

        [DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void* L_LocalAlloc(ulong p0, ulong p1, int p2, sbyte* p3);

        [DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
        internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5,
                                                              sbyte* p6, int* p7);

        /// <summary>
        /// Native copy behind CopyRgbQuads and CopyBytes; both pass their count through unchanged
        /// as the third argument.
        /// </summary>
        [DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void* L_MemoryCopy(void* p0, void* p1, ulong p2);

        [DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
        internal static extern unsafe uint GetEnvironmentVariableW(char* p0, char* p1, uint p2);

        /// <summary>
        /// Wraps Math.Abs, so int.MinValue throws OverflowException instead of returning a value.
        /// </summary>
        internal static int abs(int _X)
        {
            return global::System.Math.Abs(_X);
        }

        /// <summary>
        /// Writes a complete paragraph, w:p &gt; w:pPr &gt; w:sectPr, so the page size, margins,
        /// columns and grid set here apply to the section that ends at this point in the body. The
        /// children of sectPr are written in the order pgSz, pgMar, cols, docGrid. Returns 1 when
        /// every write succeeds and 0 if any write throws; in that case the elements already
        /// started stay open on MainPartWriter.
        /// </summary>
        internal static int WritePageProperties(DocxVariables DocXVar)
        {
            try
            {
                // Numbers formatted with this culture use a period as the decimal separator,
                // whatever the thread's current culture is.
                CultureInfo cultureInfo = new CultureInfo("en-US");
                // This paragraph has no runs: it only carries sectPr inside its w:pPr, which in
                // OOXML ends the current section here.
                DocXVar.MainPartWriter.WriteStartElement("w:p");
                DocXVar.MainPartWriter.WriteStartElement("w:pPr");
                DocXVar.MainPartWriter.WriteStartElement("w:sectPr");
                DocXVar.MainPartWriter.WriteStartElement("w:pgSz");
                double dFactor = DocXVar.dFactor;
                // The width is divided by dFactor and PixelsToTwips multiplies it by dFactor
                // again, so for any nonzero factor the result is uPageWidth * 1440 / xDpi, up to
                // float rounding. For example, 2550 pixels at 300 dpi gives 12240 twips, 8.5
                // inches. The float is not rounded, so a non-integral twip count is written with a
                // fractional part.
                DocXVar.MainPartWriter.WriteAttributeString("w:w",
                                                            Convert.ToString((float)PixelsToTwips(
                                                                                 (float)(DocXVar.uPageWidth / dFactor),
                                                                                 dFactor, DocXVar.xDpi), cultureInfo));
                // Re-reads the same scale for the height, which works like the width but with
                // uPageHeight and yDpi: 3300 pixels at 300 dpi gives 15840 twips.
                dFactor = DocXVar.dFactor;
                DocXVar.MainPartWriter.WriteAttributeString("w:h",
                                                            Convert.ToString((float)PixelsToTwips(
                                                                                 (float)
											(DocXVar.uPageHeight /dFactor),
                                                                                 dFactor, DocXVar.yDpi), cultureInfo));
                DocXVar.MainPartWriter.WriteEndElement();
                DocXVar.MainPartWriter.WriteStartElement("w:pgMar");
                // All four margins are zero, so page content starts at the paper edge; these
                // integer zeros need no culture.
                DocXVar.MainPartWriter.WriteAttributeString("w:top", Convert.ToString(0));
                DocXVar.MainPartWriter.WriteAttributeString("w:right", Convert.ToString(0));
                DocXVar.MainPartWriter.WriteAttributeString("w:bottom", Convert.ToString(0));
                DocXVar.MainPartWriter.WriteAttributeString("w:left", Convert.ToString(0));
                // Header and footer distances scale with dFactor only, not with the resolution: a
                // factor of 1 gives 720 twips, half an inch.
                DocXVar.MainPartWriter.WriteAttributeString("w:header",
                                                            Convert.ToString(DocXVar.dFactor * 720.0, cultureInfo));
                DocXVar.MainPartWriter.WriteAttributeString("w:footer",
                                                            Convert.ToString(DocXVar.dFactor * 720.0, cultureInfo));
                // dFactor * 0.0 is 0 for any finite factor, so the gutter is written as 0.
                DocXVar.MainPartWriter.WriteAttributeString("w:gutter",
                                                            Convert.ToString(DocXVar.dFactor * 0.0, cultureInfo));
                DocXVar.MainPartWriter.WriteEndElement();
                DocXVar.MainPartWriter.WriteStartElement("w:cols");
                // Column spacing, like the header distance, is 720 twips times dFactor.
                DocXVar.MainPartWriter.WriteAttributeString("w:space",
                                                            Convert.ToString(DocXVar.dFactor * 720.0, cultureInfo));
                DocXVar.MainPartWriter.WriteEndElement();
                DocXVar.MainPartWriter.WriteStartElement("w:docGrid");
                // Grid line pitch is 360 twips times dFactor, half the header value.
                DocXVar.MainPartWriter.WriteAttributeString("w:linePitch",
                                                            Convert.ToString(DocXVar.dFactor * 360.0, cultureInfo));
                DocXVar.MainPartWriter.WriteEndElement();
                // Closes sectPr, then pPr, then p. Dropping any of these three calls would nest
                // the following body content inside this paragraph.
                DocXVar.MainPartWriter.WriteEndElement();
                DocXVar.MainPartWriter.WriteEndElement();
                DocXVar.MainPartWriter.WriteEndElement();
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Emits the same section properties as WritePageProperties, but as a bare w:sectPr with no
        /// paragraph around it, so only one trailing end call closes it. OOXML expects this form as
        /// the last child of w:body, after the final paragraph has been closed. Returns 1 on
        /// success and 0 if the writer throws.
        /// </summary>
        internal static int WriteLastPageProperties(DocxVariables DocXVar)
        {
            try
            {
                CultureInfo cultureInfo = new CultureInfo("en-US");
                DocXVar.MainPartWriter.WriteStartElement("w:sectPr");
                DocXVar.MainPartWriter.WriteStartElement("w:pgSz");
                double dFactor = DocXVar.dFactor;
                // Same computation as the section paragraph: dFactor cancels, leaving uPageWidth *
                // 1440 / xDpi twips.
                DocXVar.MainPartWriter.WriteAttributeString("w:w",
                                                            Convert.ToString((float)PixelsToTwips(
                                                                                 (float)(DocXVar.uPageWidth / dFactor),
                                                                                 dFactor, DocXVar.xDpi), cultureInfo));
                dFactor = DocXVar.dFactor;
                DocXVar.MainPartWriter.WriteAttributeString("w:h",
                                                            Convert.ToString((float)PixelsToTwips(
                                                                                 (float)
											(DocXVar.uPageHeight /dFactor),
                                                                                 dFactor, DocXVar.yDpi), cultureInfo));
                DocXVar.MainPartWriter.WriteEndElement();
                DocXVar.MainPartWriter.WriteStartElement("w:pgMar");
                DocXVar.MainPartWriter.WriteAttributeString("w:top", Convert.ToString(0));
                DocXVar.MainPartWriter.WriteAttributeString("w:right", Convert.ToString(0));
                DocXVar.MainPartWriter.WriteAttributeString("w:bottom", Convert.ToString(0));
                DocXVar.MainPartWriter.WriteAttributeString("w:left", Convert.ToString(0));
                DocXVar.MainPartWriter.WriteAttributeString("w:header",
                                                            Convert.ToString(DocXVar.dFactor * 720.0, cultureInfo));
                DocXVar.MainPartWriter.WriteAttributeString("w:footer",
                                                            Convert.ToString(DocXVar.dFactor * 720.0, cultureInfo));
                // Formatted without the en-US culture; because the product is 0 for a finite
                // factor, the text is still 0.
                DocXVar.MainPartWriter.WriteAttributeString("w:gutter", Convert.ToString(DocXVar.dFactor * 0.0));
                DocXVar.MainPartWriter.WriteEndElement();
                DocXVar.MainPartWriter.WriteStartElement("w:cols");
                DocXVar.MainPartWriter.WriteAttributeString("w:space",
                                                            Convert.ToString(DocXVar.dFactor * 720.0, cultureInfo));
                DocXVar.MainPartWriter.WriteEndElement();
                DocXVar.MainPartWriter.WriteStartElement("w:docGrid");
                DocXVar.MainPartWriter.WriteAttributeString("w:linePitch",
                                                            Convert.ToString(DocXVar.dFactor * 360.0, cultureInfo));
                DocXVar.MainPartWriter.WriteEndElement();
                DocXVar.MainPartWriter.WriteEndElement();
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Starts a w:p and leaves it open on MainPartWriter; every call must be balanced by
        /// EndParagraph. If SetParagraphProp is used, it must come next so that w:pPr is the first
        /// child. There is no try block, so writer exceptions reach the caller; otherwise it
        /// returns 1.
        /// </summary>
        internal static int BeginParagraph(DocxVariables DocXVar)
        {
            DocXVar.MainPartWriter.WriteStartElement("w:p");
            return 1;
        }

        /// <summary>
        /// Writes w:pPr for the paragraph opened by BeginParagraph and leaves that paragraph open.
        /// Spacing after is 0 and line spacing is single, so vertical placement rests on the
        /// spacing-before value. That value is chosen one of three ways: 0 for frame text, the
        /// converted top offset dY for a first paragraph, or a gap derived from baselines
        /// otherwise. pLogFont is dereferenced only in the baseline case when nBaseLine2 is not -1,
        /// so it may be null in the other cases. Returns 1; writer exceptions propagate.
        /// </summary>
        internal static unsafe int SetParagraphProp(DocxVariables DocXVar, double dY, double dY2, int nBaseLine1,
                                                    int nBaseLine2, tagLOGFONTA* pLogFont, int bFrameText, int bFirstPar)
        {
            CultureInfo cultureInfo = new CultureInfo("en-US");
            DocXVar.MainPartWriter.WriteStartElement("w:pPr");
            DocXVar.MainPartWriter.WriteStartElement("w:spacing");
            DocXVar.MainPartWriter.WriteAttributeString("w:after", "0");
            // Frame text gets no space before, whatever bFirstPar or the baselines hold.
            if (bFrameText != 0)
            {
                DocXVar.MainPartWriter.WriteAttributeString("w:before", "0");
            }
            else
            {
                // A nonzero bFirstPar takes the else branch below, which uses dY directly instead
                // of the baselines.
                if (bFirstPar == 0)
                {
                    // hasGap stays false when nBaseLine2 is -1, and the else branch then writes 0.
                    bool hasGap = false;
                    double baseLine = 0.0;
                    double fontHeight = 0.0;
                    double previousBaseLine = 0.0;
                    double dFactor = 0.0;
                    if (nBaseLine2 != -1)
                    {
                        baseLine = nBaseLine2;
                        dFactor = DocXVar.dFactor;
                        fontHeight = pLogFont->lfHeight * dFactor;
                        previousBaseLine = nBaseLine1;
                        // A gap counts only if nBaseLine2 exceeds nBaseLine1 plus the scaled font
                        // height by more than 3 and dY2 - dY also exceeds 3. Both thresholds are
                        // strict, so a difference of exactly 3 writes 0.
                        hasGap = baseLine - fontHeight - previousBaseLine > 3.0 && dY2 - dY > 3.0;
                    }
                    if (hasGap)
                    {
                        // Takes 60 percent of the gap and converts it to twips with the
                        // PixelsToTwips formula. Example: nBaseLine1 100, nBaseLine2 160, lfHeight
                        // 20, dFactor 1 and yDpi 300 give a gap of 40, which scales to 24, and 24
                        // * 1440 / 300 = 115.2 is written as 115. dFactor enters twice, once in
                        // fontHeight and once in this product.
                        float value = (float)((float)((baseLine - (previousBaseLine + fontHeight)) * 0.6) * 72.0 * 20.0 * dFactor /
                                              (double)DocXVar.yDpi);
                        // Math.Round defaults to banker's rounding, so an exact 114.5 would be
                        // written as 114.
                        DocXVar.MainPartWriter.WriteAttributeString("w:before", Convert.ToString(Math.Round(value), cultureInfo));
                    }
                    else
                    {
                        DocXVar.MainPartWriter.WriteAttributeString("w:before", "0");
                    }
                }
                else
                {
                    // A first paragraph's space before is its top offset dY in twips: dY 150 at
                    // yDpi 300 and dFactor 1 gives 150 * 1440 / 300 = 720. dY passes through float
                    // before the double arithmetic.
                    double dFactor = DocXVar.dFactor;
                    DocXVar.MainPartWriter.WriteAttributeString("w:before",
                                                                Convert.ToString(Math.Round((float)dY * 72.0 * 20.0 * dFactor /
                                                                                         (double)DocXVar.yDpi), cultureInfo));
                }
            }
            // Auto line rule with 240 means single spacing, one line per line.
            DocXVar.MainPartWriter.WriteAttributeString("w:lineRule", "auto");
            DocXVar.MainPartWriter.WriteAttributeString("w:line", "240");
            DocXVar.MainPartWriter.WriteEndElement();
            // Frame text also has its left, right and first-line indents pinned to 0, so its text
            // starts at the frame edge.
            if (bFrameText != 0)
            {
                DocXVar.MainPartWriter.WriteStartElement("w:ind");
                DocXVar.MainPartWriter.WriteAttributeString("w:left", "0");
                DocXVar.MainPartWriter.WriteAttributeString("w:right", "0");
                DocXVar.MainPartWriter.WriteAttributeString("w:firstLine", "0");
                DocXVar.MainPartWriter.WriteEndElement();
            }
            // Closes w:pPr only; the w:p stays open for runs.
            DocXVar.MainPartWriter.WriteEndElement();
            return 1;
        }

        /// <summary>
        /// Closes the innermost open element, which must be the w:p from BeginParagraph. If a run
        /// or other element is still open, that element is closed instead. Returns 1; writer
        /// exceptions propagate.
        /// </summary>
        internal static int EndParagraph(DocxVariables DocXVar)
        {
            DocXVar.MainPartWriter.WriteEndElement();
            return 1;
        }

        /// <summary>
        /// Writes a v:stroke child under whatever VML shape element the caller has open, chosen
        /// from the pen's lopnStyle. A null pen writes nothing and still returns 1. The result is 0
        /// only if the writer throws, and then v:stroke may be left open.
        /// </summary>
        internal static unsafe int WritePenStyle(DocxVariables DocXVar, tagLOGPEN* pPen)
        {
            int result = 1;
            try
            {
                if (pPen == null)
                {
                    return 1;
                }
                DocXVar.MainPartWriter.WriteStartElement("v:stroke");
                // Styles 0 to 4 map to solid, shortdash, shortdot, shortdashdot and
                // shortdashdotdot. Style 5 turns the stroke off and writes no dashstyle attribute,
                // and any other value falls back to solid.
                switch (pPen->lopnStyle)
                {
                    case 0:
                        DocXVar.MainPartWriter.WriteAttributeString("dashstyle", "solid");
                        break;
                    case 1:
                        DocXVar.MainPartWriter.WriteAttributeString("dashstyle", "shortdash");
                        break;
                    case 2:
                        DocXVar.MainPartWriter.WriteAttributeString("dashstyle", "shortdot");
                        break;
                    case 3:
                        DocXVar.MainPartWriter.WriteAttributeString("dashstyle", "shortdashdot");
                        break;
                    case 4:
                        DocXVar.MainPartWriter.WriteAttributeString("dashstyle", "shortdashdotdot");
                        break;
                    case 5:
                        DocXVar.MainPartWriter.WriteAttributeString("on", "false");
                        break;
                    default:
                        DocXVar.MainPartWriter.WriteAttributeString("dashstyle", "solid");
                        break;
                }
                DocXVar.MainPartWriter.WriteEndElement();
            }
            catch (Exception)
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Streams a fixed theme body into ThemePartWriter: a colour scheme, a font scheme and a
        /// format scheme inside a:themeElements, followed by empty objectDefaults and
        /// extraClrSchemeLst. The caller must open the enclosing element that declares the a prefix
        /// before this call, and close it after. A null writer returns -13, which is distinct from
        /// the 0 returned for a thrown exception; success returns 1.
        /// </summary>
        internal static int InitializeThemePart(XmlTextWriter ThemePartWriter)
        {
            int result = 1;
            try
            {
                // Checked before any write, so a null writer produces no output at all.
                if (ThemePartWriter == null)
                {
                    return -13;
                }
                // WriteRaw copies each string verbatim, without escaping or nesting checks. Every
                // opening tag in this sequence therefore needs its matching closing string,
                // because the writer will not report an imbalance.
                ThemePartWriter.WriteRaw("<a:themeElements>");
                ThemePartWriter.WriteRaw("<a:clrScheme name=\"Custom 2\">");
                // dk1 and lt1 use system colours with a lastClr fallback; the other ten slots, dk2
                // through folHlink, are fixed sRGB values.
                ThemePartWriter.WriteRaw("<a:dk1>");
                ThemePartWriter.WriteRaw("<a:sysClr val=\"windowText\" lastClr=\"000000\"/>");
                ThemePartWriter.WriteRaw("</a:dk1>");
                ThemePartWriter.WriteRaw("<a:lt1>");
                ThemePartWriter.WriteRaw("<a:sysClr val=\"window\" lastClr=\"F5F5F5\"/>");
                ThemePartWriter.WriteRaw("</a:lt1>");
                ThemePartWriter.WriteRaw("<a:dk2>");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"1F497D\"/>");
                ThemePartWriter.WriteRaw("</a:dk2>");
                ThemePartWriter.WriteRaw("<a:lt2>");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"EEECE1\"/>");
                ThemePartWriter.WriteRaw("</a:lt2>");
                ThemePartWriter.WriteRaw("<a:accent1>");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"000000\"/>");
                ThemePartWriter.WriteRaw("</a:accent1>");
                ThemePartWriter.WriteRaw("<a:accent2>");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"FD0CFF\"/>");
                ThemePartWriter.WriteRaw("</a:accent2>");
                ThemePartWriter.WriteRaw("<a:accent3>");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"E36C09\"/>");
                ThemePartWriter.WriteRaw("</a:accent3>");
                ThemePartWriter.WriteRaw("<a:accent4>");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"000000\"/>");
                ThemePartWriter.WriteRaw("</a:accent4>");
                ThemePartWriter.WriteRaw("<a:accent5>");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"548DD4\"/>");
                ThemePartWriter.WriteRaw("</a:accent5>");
                ThemePartWriter.WriteRaw("<a:accent6>");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"FE66FF\"/>");
                ThemePartWriter.WriteRaw("</a:accent6>");
                ThemePartWriter.WriteRaw("<a:hlink>");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"E36C09\"/>");
                ThemePartWriter.WriteRaw("</a:hlink>");
                ThemePartWriter.WriteRaw("<a:folHlink>");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"7030A0\"/>");
                ThemePartWriter.WriteRaw("</a:folHlink>");
                ThemePartWriter.WriteRaw("</a:clrScheme>");
                // Major (heading) and minor (body) fonts are Cambria and Calibri for Latin text.
                // East Asian and complex-script faces are left empty, and each list ends with
                // per-script overrides.
                ThemePartWriter.WriteRaw("<a:fontScheme name=\"Office\">");
                ThemePartWriter.WriteRaw("<a:majorFont>");
                ThemePartWriter.WriteRaw("<a:latin typeface=\"Cambria\"/>");
                ThemePartWriter.WriteRaw("<a:ea typeface=\"\"/>");
                ThemePartWriter.WriteRaw("<a:cs typeface=\"\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Arab\" typeface=\"Times New Roman\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Hebr\" typeface=\"Times New Roman\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Thai\" typeface=\"Angsana New\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Ethi\" typeface=\"Nyala\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Beng\" typeface=\"Vrinda\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Gujr\" typeface=\"Shruti\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Khmr\" typeface=\"MoolBoran\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Knda\" typeface=\"Tunga\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Guru\" typeface=\"Raavi\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Cans\" typeface=\"Euphemia\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Cher\" typeface=\"Plantagenet Cherokee\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Yiii\" typeface=\"Microsoft Yi Baiti\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Tibt\" typeface=\"Microsoft Himalaya\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Thaa\" typeface=\"MV Boli\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Deva\" typeface=\"Mangal\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Telu\" typeface=\"Gautami\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Taml\" typeface=\"Latha\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Syrc\" typeface=\"Estrangelo Edessa\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Orya\" typeface=\"Kalinga\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Mlym\" typeface=\"Kartika\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Laoo\" typeface=\"DokChampa\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Sinh\" typeface=\"Iskoola Pota\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Mong\" typeface=\"Mongolian Baiti\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Viet\" typeface=\"Times New Roman\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Uigh\" typeface=\"Microsoft Uighur\"/>");
                ThemePartWriter.WriteRaw("</a:majorFont>");
                ThemePartWriter.WriteRaw("<a:minorFont>");
                ThemePartWriter.WriteRaw("<a:latin typeface=\"Calibri\"/>");
                ThemePartWriter.WriteRaw("<a:ea typeface=\"\"/>");
                ThemePartWriter.WriteRaw("<a:cs typeface=\"\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Arab\" typeface=\"Arial\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Hebr\" typeface=\"Arial\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Thai\" typeface=\"Cordia New\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Ethi\" typeface=\"Nyala\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Beng\" typeface=\"Vrinda\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Gujr\" typeface=\"Shruti\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Khmr\" typeface=\"DaunPenh\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Knda\" typeface=\"Tunga\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Guru\" typeface=\"Raavi\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Cans\" typeface=\"Euphemia\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Cher\" typeface=\"Plantagenet Cherokee\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Yiii\" typeface=\"Microsoft Yi Baiti\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Tibt\" typeface=\"Microsoft Himalaya\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Thaa\" typeface=\"MV Boli\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Deva\" typeface=\"Mangal\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Telu\" typeface=\"Gautami\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Taml\" typeface=\"Latha\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Syrc\" typeface=\"Estrangelo Edessa\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Orya\" typeface=\"Kalinga\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Mlym\" typeface=\"Kartika\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Laoo\" typeface=\"DokChampa\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Sinh\" typeface=\"Iskoola Pota\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Mong\" typeface=\"Mongolian Baiti\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Viet\" typeface=\"Arial\"/>");
                ThemePartWriter.WriteRaw("<a:font script=\"Uigh\" typeface=\"Microsoft Uighur\"/>");
                ThemePartWriter.WriteRaw("</a:minorFont>");
                ThemePartWriter.WriteRaw("</a:fontScheme>");
                // Each of the four style lists that follow holds three entries. phClr is the
                // DrawingML placeholder that takes the colour of whatever element references the
                // style.
                ThemePartWriter.WriteRaw("<a:fmtScheme name=\"Office\">");
                ThemePartWriter.WriteRaw("<a:fillStyleLst>");
                ThemePartWriter.WriteRaw("<a:solidFill>");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\"/>");
                ThemePartWriter.WriteRaw("</a:solidFill>");
                // Gradient stop positions and the tint, shade and satMod values are in thousandths
                // of a percent, so 35000 is 35 percent and 100000 is the far end. lin ang is in
                // 60000ths of a degree, so 16200000 is 270 degrees.
                ThemePartWriter.WriteRaw("<a:gradFill rotWithShape=\"1\">");
                ThemePartWriter.WriteRaw("<a:gsLst>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"0\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:tint val=\"50000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"300000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"35000\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:tint val=\"37000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"300000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"100000\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:tint val=\"15000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"350000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("</a:gsLst>");
                ThemePartWriter.WriteRaw("<a:lin ang=\"16200000\" scaled=\"1\"/>");
                ThemePartWriter.WriteRaw("</a:gradFill>");
                ThemePartWriter.WriteRaw("<a:gradFill rotWithShape=\"1\">");
                ThemePartWriter.WriteRaw("<a:gsLst>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"0\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:shade val=\"51000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"130000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"80000\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:shade val=\"93000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"130000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"100000\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:shade val=\"94000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"135000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("</a:gsLst>");
                ThemePartWriter.WriteRaw("<a:lin ang=\"16200000\" scaled=\"0\"/>");
                ThemePartWriter.WriteRaw("</a:gradFill>");
                ThemePartWriter.WriteRaw("</a:fillStyleLst>");
                // Line widths are in EMUs at 12700 per point: 9525 is 0.75 pt, 25400 is 2 pt and
                // 38100 is 3 pt.
                ThemePartWriter.WriteRaw("<a:lnStyleLst>");
                ThemePartWriter.WriteRaw("<a:ln w=\"9525\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\">");
                ThemePartWriter.WriteRaw("<a:solidFill>");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:shade val=\"95000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"105000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:solidFill>");
                ThemePartWriter.WriteRaw("<a:prstDash val=\"solid\"/>");
                ThemePartWriter.WriteRaw("</a:ln>");
                ThemePartWriter.WriteRaw("<a:ln w=\"25400\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\">");
                ThemePartWriter.WriteRaw("<a:solidFill>");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\"/>");
                ThemePartWriter.WriteRaw("</a:solidFill>");
                ThemePartWriter.WriteRaw("<a:prstDash val=\"solid\"/>");
                ThemePartWriter.WriteRaw("</a:ln>");
                ThemePartWriter.WriteRaw("<a:ln w=\"38100\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\">");
                ThemePartWriter.WriteRaw("<a:solidFill>");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\"/>");
                ThemePartWriter.WriteRaw("</a:solidFill>");
                ThemePartWriter.WriteRaw("<a:prstDash val=\"solid\"/>");
                ThemePartWriter.WriteRaw("</a:ln>");
                ThemePartWriter.WriteRaw("</a:lnStyleLst>");
                // Shadow blurRad and dist are in EMUs, dir 5400000 is 90 degrees, and alpha 38000
                // means 38 percent opacity.
                ThemePartWriter.WriteRaw("<a:effectStyleLst>");
                ThemePartWriter.WriteRaw("<a:effectStyle>");
                ThemePartWriter.WriteRaw("<a:effectLst>");
                ThemePartWriter.WriteRaw("<a:outerShdw blurRad=\"40000\" dist=\"20000\" dir=\"5400000\" rotWithShape=\"0\">");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"000000\">");
                ThemePartWriter.WriteRaw("<a:alpha val=\"38000\"/>");
                ThemePartWriter.WriteRaw("</a:srgbClr>");
                ThemePartWriter.WriteRaw("</a:outerShdw>");
                ThemePartWriter.WriteRaw("</a:effectLst>");
                ThemePartWriter.WriteRaw("</a:effectStyle>");
                ThemePartWriter.WriteRaw("<a:effectStyle>");
                ThemePartWriter.WriteRaw("<a:effectLst>");
                ThemePartWriter.WriteRaw("<a:outerShdw blurRad=\"40000\" dist=\"23000\" dir=\"5400000\" rotWithShape=\"0\">");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"000000\">");
                ThemePartWriter.WriteRaw("<a:alpha val=\"35000\"/>");
                ThemePartWriter.WriteRaw("</a:srgbClr>");
                ThemePartWriter.WriteRaw("</a:outerShdw>");
                ThemePartWriter.WriteRaw("</a:effectLst>");
                ThemePartWriter.WriteRaw("</a:effectStyle>");
                ThemePartWriter.WriteRaw("<a:effectStyle>");
                ThemePartWriter.WriteRaw("<a:effectLst>");
                ThemePartWriter.WriteRaw("<a:outerShdw blurRad=\"40000\" dist=\"23000\" dir=\"5400000\" rotWithShape=\"0\">");
                ThemePartWriter.WriteRaw("<a:srgbClr val=\"000000\">");
                ThemePartWriter.WriteRaw("<a:alpha val=\"35000\"/>");
                ThemePartWriter.WriteRaw("</a:srgbClr>");
                ThemePartWriter.WriteRaw("</a:outerShdw>");
                ThemePartWriter.WriteRaw("</a:effectLst>");
                // Only the third effect style adds a 3-D scene and a top bevel on top of its
                // shadow.
                ThemePartWriter.WriteRaw("<a:scene3d>");
                ThemePartWriter.WriteRaw("<a:camera prst=\"orthographicFront\">");
                ThemePartWriter.WriteRaw("<a:rot lat=\"0\" lon=\"0\" rev=\"0\"/>");
                ThemePartWriter.WriteRaw("</a:camera>");
                ThemePartWriter.WriteRaw("<a:lightRig rig=\"threePt\" dir=\"t\">");
                ThemePartWriter.WriteRaw("<a:rot lat=\"0\" lon=\"0\" rev=\"1200000\"/>");
                ThemePartWriter.WriteRaw("</a:lightRig>");
                ThemePartWriter.WriteRaw("</a:scene3d>");
                ThemePartWriter.WriteRaw("<a:sp3d>");
                ThemePartWriter.WriteRaw("<a:bevelT w=\"63500\" h=\"25400\"/>");
                ThemePartWriter.WriteRaw("</a:sp3d>");
                ThemePartWriter.WriteRaw("</a:effectStyle>");
                ThemePartWriter.WriteRaw("</a:effectStyleLst>");
                // Background fills repeat the solid, gradient, gradient pattern, but these
                // gradients are radial (path circle), with fillToRect setting where the gradient
                // is focused.
                ThemePartWriter.WriteRaw("<a:bgFillStyleLst>");
                ThemePartWriter.WriteRaw("<a:solidFill>");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\"/>");
                ThemePartWriter.WriteRaw("</a:solidFill>");
                ThemePartWriter.WriteRaw("<a:gradFill rotWithShape=\"1\">");
                ThemePartWriter.WriteRaw("<a:gsLst>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"0\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:tint val=\"40000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"350000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"40000\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:tint val=\"45000\"/>");
                ThemePartWriter.WriteRaw("<a:shade val=\"99000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"350000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"100000\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:shade val=\"20000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"255000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("</a:gsLst>");
                ThemePartWriter.WriteRaw("<a:path path=\"circle\">");
                ThemePartWriter.WriteRaw("<a:fillToRect l=\"50000\" t=\"-80000\" r=\"50000\" b=\"180000\"/>");
                ThemePartWriter.WriteRaw("</a:path>");
                ThemePartWriter.WriteRaw("</a:gradFill>");
                ThemePartWriter.WriteRaw("<a:gradFill rotWithShape=\"1\">");
                ThemePartWriter.WriteRaw("<a:gsLst>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"0\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:tint val=\"80000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"300000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("<a:gs pos=\"100000\">");
                ThemePartWriter.WriteRaw("<a:schemeClr val=\"phClr\">");
                ThemePartWriter.WriteRaw("<a:shade val=\"30000\"/>");
                ThemePartWriter.WriteRaw("<a:satMod val=\"200000\"/>");
                ThemePartWriter.WriteRaw("</a:schemeClr>");
                ThemePartWriter.WriteRaw("</a:gs>");
                ThemePartWriter.WriteRaw("</a:gsLst>");
                ThemePartWriter.WriteRaw("<a:path path=\"circle\">");
                ThemePartWriter.WriteRaw("<a:fillToRect l=\"50000\" t=\"50000\" r=\"50000\" b=\"50000\"/>");
                ThemePartWriter.WriteRaw("</a:path>");
                ThemePartWriter.WriteRaw("</a:gradFill>");
                ThemePartWriter.WriteRaw("</a:bgFillStyleLst>");
                ThemePartWriter.WriteRaw("</a:fmtScheme>");
                ThemePartWriter.WriteRaw("</a:themeElements>");
                // Both are written empty, so the theme defines no object defaults and no extra
                // colour schemes.
                ThemePartWriter.WriteRaw("<a:objectDefaults/>");
                ThemePartWriter.WriteRaw("<a:extraClrSchemeLst/>");
            }
            catch (Exception)
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Maps a hatch style from 0 to 5 to the id stored at the same index of arrHatchIds. Any
        /// other value, for example 9, returns the id at index 0, the same as style 0. arrHatchIds
        /// must hold entries at indexes 0 through 5 for every style this can be called with.
        /// </summary>
        internal static uint GetHatchId(DocxVariables DocXVar, uint uHatch)
        {
            bool flag = uHatch == 0U;
            uint result;
            if (flag)
            {
                result = (uint)DocXVar.arrHatchIds[0];
            }
            else
            {
                if (uHatch == 1U)
                {
                    result = (uint)DocXVar.arrHatchIds[1];
                }
                else
                {
                    if (uHatch == 2U)
                    {
                        result = (uint)DocXVar.arrHatchIds[2];
                    }
                    else
                    {
                        if (uHatch == 3U)
                        {
                            result = (uint)DocXVar.arrHatchIds[3];
                        }
                        else
                        {
                            if (uHatch == 4U)
                            {
                                result = (uint)DocXVar.arrHatchIds[4];
                            }
                            else
                            {
                                if (uHatch == 5U)
                                {
                                    result = (uint)DocXVar.arrHatchIds[5];
                                }
                                else
                                {
                                    result = (uint)DocXVar.arrHatchIds[0];
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Normalises an arc, given as a start angle and a signed sweep in degrees, so that the
        /// sweep is non-negative and the start lies in [0, 360]. A negative sweep is reversed by
        /// moving the start to the arc's other end. For example, start 30 with sweep -90 becomes
        /// start -60 with sweep 90, and the wrap then gives start 300. The sweep's size is not
        /// reduced, so 720 stays 720.
        /// </summary>
        internal static unsafe void FixStartAndSweepAngles(double* pdStart, double* pdSweep)
        {
            double start = *pdStart;
            double sweep = *pdSweep;
            // The loop runs only above 360, so exactly 360 is left unchanged and 800 becomes 80.
            if (start > 360.0)
            {
                do
                {
                    *pdStart -= 360.0;
                }
                while (*pdStart > 360.0);
                start = *pdStart;
            }
            if (sweep < 0.0)
            {
                // Uses *pdStart, which is already reduced, not the earlier copy in start.
                start = *pdStart + sweep;
                sweep = sweep * -1.0;
            }
            // Each pass adds one full turn, so the number of passes grows with how far below zero
            // the start is.
            if (start < 0.0)
            {
                do
                {
                    start += 360.0;
                }
                while (start < 0.0);
            }
            *pdStart = start;
            *pdSweep = sweep;
        }

        /// <summary>
        /// Brings both angles into a single turn: the start into [0, 360) and the end into (0,
        /// 360], so an end of 0 or -360 reads as 360. Example: start -30 with end 0 becomes 330 and
        /// 360, and start 720 with end 400 becomes 0 and 40. The two angles are adjusted
        /// independently, so the end can finish below the start.
        /// </summary>
        internal static unsafe void FixStartAndEndAngles(double* pdStart, double* pdEnd)
        {
            bool flag = *pdStart < 0.0;
            if (flag)
            {
                do
                {
                    double* intPtr = pdStart;
                    double num = *intPtr + 360.0;
                    *intPtr = num;
                }
                while (*pdStart < 0.0);
            }
            // The <= test is what moves an end of exactly 0 up to 360.
            bool flag2 = *pdEnd <= 0.0;
            if (flag2)
            {
                do
                {
                    double* intPtr2 = pdEnd;
                    double num2 = *intPtr2 + 360.0;
                    *intPtr2 = num2;
                }
                while (*pdEnd <= 0.0);
            }
            bool flag3 = *pdStart >= 360.0;
            if (flag3)
            {
                do
                {
                    double* intPtr3 = pdStart;
                    double num3 = *intPtr3 - 360.0;
                    *intPtr3 = num3;
                }
                while (*pdStart >= 360.0);
            }
            // The test is strictly greater, so an end of exactly 360 is kept.
            bool flag4 = *pdEnd > 360.0;
            if (flag4)
            {
                do
                {
                    double* intPtr4 = pdEnd;
                    double num4 = *intPtr4 - 360.0;
                    *intPtr4 = num4;
                }
                while (*pdEnd > 360.0);
            }
        }

        /// <summary>
        /// Dividing pixels by dpi gives inches. At 72 points per inch and 20 twips per point that
        /// is 1440 twips per inch, which factor then scales: 300 pixels at 300 dpi with factor 1
        /// gives 1440. A dpi of 0 divides in double arithmetic and yields infinity, or NaN for 0
        /// pixels, instead of throwing.
        /// </summary>
        internal static float PixelsToTwips(float pixels, double factor, int dpi)
        {
            return (float)(pixels * 72.0 * 20.0 * factor / (double)dpi);
        }

        /// <summary>
        /// Same as PixelsToTwips without the factor of 20: 300 pixels at 300 dpi with factor 1
        /// gives 72 points.
        /// </summary>
        internal static float PixelsToPoints(float pixels, double factor, int dpi)
        {
            return (float)(pixels * 72.0 * factor / (double)dpi);
        }

        /// <summary>
        /// Formats num as lowercase hexadecimal with at least six digits, taking the remainder mod
        /// 16 and prepending each digit. Examples: 255 gives 0000ff, 0x1A2B3C gives 1a2b3c, and
        /// 0x1000000 keeps all seven digits as 1000000 with no truncation. Zero and every negative
        /// value skip the digit loop and come out as 000000.
        /// </summary>
        internal static string ToHexString(int num)
        {
            string text = "";
            if (num > 0)
            {
                do
                {
                    // num is positive inside the loop, so the remainder is 0 to 15 and exactly one
                    // branch prepends a digit.
                    int digit = num % 16;
                    string str = Convert.ToString(digit);
                    if (digit < 10)
                    {
                        text = str + text;
                    }
                    else
                    {
                        switch (digit)
                        {
                            case 10:
                                text = "a" + text;
                                break;
                            case 11:
                                text = "b" + text;
                                break;
                            case 12:
                                text = "c" + text;
                                break;
                            case 13:
                                text = "d" + text;
                                break;
                            case 14:
                                text = "e" + text;
                                break;
                            case 15:
                                text = "f" + text;
                                break;
                        }
                    }
                    // Integer division drops the digit just emitted; the loop stops once no value
                    // remains.
                    num /= 16;
                }
                while (num > 0);
            }
            // Left-pads with zeros up to six characters; longer strings are left as they are.
            if (text.Length < 6)
            {
                do
                {
                    text = "0" + text;
                }
                while (text.Length < 6);
            }
            return text;
        }

        /// <summary>
        /// Hands dest, src and count to L_MemoryCopy unchanged and discards its return value.
        /// </summary>
        internal static unsafe void CopyRgbQuads(tagRGBQUAD* dest, tagRGBQUAD* src, ulong count)
        {
            L_MemoryCopy((void*)dest, (void*)src, count);
        }

        /// <summary>
        /// Byte-pointer counterpart of CopyRgbQuads, which also discards the native return value.
        /// </summary>
        internal static unsafe void CopyBytes(sbyte* dest, sbyte* src, ulong count)
        {
            L_MemoryCopy((void*)dest, (void*)src, count);
        }
    }
}
