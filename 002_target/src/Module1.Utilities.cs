/*
 * Converts Open XML text values into numbers: hex colors, unit strings, twips, EMUs and hex
 * digits, with the length types scaled to pixels at a page DPI and a section width factor taken
 * from a DocxInfo. Color strings pass through LongFromHtmlSpec, LongFromHtml and BufFromHexString,
 * which relies on BHexElement and XByteFromString, and CIntHECUnd relies on CPowSimple for its
 * place values. Other helpers scan a Paragraph's children for trailing page breaks or emptiness.
 * The rest reset the paragraph, run, table and drawing property holders to defaults or copy them
 * field by field, and one advances the shared controls.xPos in DocxInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

partial class Module1
{
    /// <summary>
    /// Passes the pointer straight to DeleteFileW and returns its result unchanged; the caller owns
    /// the buffer and must keep it valid for the call.
    /// </summary>
    internal static unsafe int DeleteFile(char* lpFileName)
    {
        return DeleteFileW(lpFileName);
    }

    /// <summary>
    /// An empty string gives 0. Otherwise the text is parsed as a double with the invariant
    /// culture, so the decimal separator is always '.', then rounded by Convert.ToInt32, which
    /// rounds halves to even: "12.7" gives 13 and "2.5" gives 2.
    /// </summary>
    internal static int CIntFromExtantion(string text) // перевод из строки в число
    {
        if (text.Length < 1)
        {
            return 0;
        }

        double value = Convert.ToDouble(text, CultureInfo.InvariantCulture);
        return Convert.ToInt32(value);
    }

    /// <summary>
    /// The comparison is ordinal and case-sensitive, so "Single" or "DASHED" do not match; any
    /// unmatched string, like "single" itself, falls back to BorderValues.Single.
    /// </summary>
    internal static BorderValues CBrdValFromBrdValue(string str)
    {
        if (str.Equals("single"))
        {
            return BorderValues.Single;
        }

        if (str.Equals("dashed"))
        {
            return BorderValues.Dashed;
        }

        if (str.Equals("dotted"))
        {
            return BorderValues.Dotted;
        }

        if (str.Equals("dashDotStroked"))
        {
            return BorderValues.DashDotStroked;
        }

        return BorderValues.Single;
    }

    /// <summary>
    /// Each digit is weighted by 16 raised to its distance from the right end, computed with
    /// CPowSimple. Example: "1A" has lenWithout1 = 1 at the start, so 1*16 + 10*1 = 26. A character
    /// that is not a hex digit adds 0 but still takes up a position, so "1G" gives 16. An empty
    /// string returns 0.
    /// </summary>
    internal static int CIntHECUnd(string text) // перевод из 16-ной в 10-ную
    {
        char chr;
        byte bytVal;
        int i, lenWithout1;
        int intHECUnd = 0;
        int idx, n;
        char[] chars = text.ToCharArray();
        i = 0;
        n = chars.Length;
        idx = n;
        if (0 < idx)
        {
            lenWithout1 = n - 1;
            do
            {
                bytVal = 0;
                chr = chars[i];
                // Digits subtract '0'; for letters, 'A' - '7' and 'a' - 'W' are both 10 in ASCII,
                // so "A"/"a" through "F"/"f" map to 10..15.
                if (chr >= '0' && chr <= ':')
                {
                    bytVal = (byte)(chr - '0');
                }
                else if (chr >= 'A' && chr <= 'F')
                {
                    bytVal = (byte)(chr - '7');
                }
                else if (chr >= 'a' && chr <= 'f')
                {
                    bytVal = (byte)(chr - 'W');
                }
                // Each term is truncated to int before it is added, so very long inputs can exceed
                // the int range.
                intHECUnd = intHECUnd + (int)(CPowSimple(16d, lenWithout1) * bytVal);
                i++;
                lenWithout1--;
            }
            while (i < idx);
        }
        return intHECUnd;
    }

    /// <summary>
    /// Upper-cases the character first, so 'a'..'f' are accepted the same as 'A'..'F'; digits
    /// '0'..'9' are the only other characters that return true.
    /// </summary>
    internal static bool BHexElement(char c) // HexElement
    {
        int charVal, zeroVal;
        int upper = Convert.ToInt32('A');
        zeroVal = Convert.ToInt32('0');
        c = char.ToUpper(c);
        charVal = Convert.ToInt32(c);
        if (charVal >= upper && charVal < upper + 6)
        {
            return true;
        }
        if (charVal >= zeroVal && charVal < zeroVal + 10)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Parses hex text into a byte with NumberStyles.HexNumber; the caller has to pass at most two
    /// hex digits, since anything above 0xFF throws OverflowException.
    /// </summary>
    internal static byte XByteFromString(string hex)
    {
        return byte.Parse(hex, NumberStyles.HexNumber);
    }

    /// <summary>
    /// Keeps only the hex characters from the input, drops a trailing unpaired character, then
    /// parses the rest two characters at a time. Example: "#FF8000" gives the bytes FF, 80, 00, and
    /// "ABC" becomes "AB", giving a single byte.
    /// </summary>
    internal static byte[] BufFromHexString(string hexString)
    {
        // The filtered text is built by string concatenation, which allocates a new string for
        // every kept character.
        string newHexString = "";
        int i, j;
        int idx = 0;
        char[] chars;
        int idx3;
        byte[] buf;
        if (0 < hexString.Length)
        {
            do
            {
                char c = hexString[idx];
                if (BHexElement(c))
                {
                    newHexString = newHexString + c;
                }
                idx++;
            }
            while (idx < hexString.Length);
        }

        // An odd count cannot form a final pair, so the last hex character is discarded rather
        // than padded.
        if (newHexString.Length % 2 != 0)
        {
            newHexString = newHexString.Substring(0, newHexString.Length - 1);
        }

        idx3 = newHexString.Length / 2;
        buf = new byte[idx3];
        i = 0;
        j = 0;
        if (0 < idx3)
        {
            do
            {
                chars = new char[2];
                chars[0] = newHexString[i];
                chars[1] = newHexString[i + 1];
                byte newBuf = XByteFromString(new string(chars));
                buf[j] = newBuf;
                i = i + 2;
                j++;
            }
            while (j < idx3);
        }
        return buf;
    }

    /// <summary>
    /// "auto" and "Auto" give defColor, and so does any value that yields fewer than three bytes.
    /// Otherwise the first three bytes are packed with the first byte lowest.
    /// </summary>
    internal unsafe static uint LongFromHtml(string colorValue, uint defColor)
    {
        if (!colorValue.Equals("auto") && !colorValue.Equals("Auto"))
        {
            byte[] buf = BufFromHexString(colorValue);
            if (buf.Length >= 3)
            {
                // The first byte becomes the low byte, the second goes to bits 8..15 and the third
                // to bits 16..23: "FF8000" gives 0x0080FF. Bytes after the third are ignored.
                return (uint)buf[1] << 8 | (uint)buf[2] << 16 | buf[0];
            }
            else
            {
                return defColor;
            }
        }
        return defColor;
    }

    /// <summary>
    /// A leading '#' is stripped and the rest goes to LongFromHtml. The literal "this" returns
    /// defColor. Every other value, including bare hex without '#', goes to GetNamedColor with only
    /// the text before the first space, so "red solid" passes "red".
    /// </summary>
    internal static unsafe uint LongFromHtmlSpec(string colorValue, uint defColor)
    {
        if (colorValue.StartsWith("#"))
        {
            return LongFromHtml(colorValue.Remove(0, 1), defColor);
        }
        else if (colorValue.Equals("this"))
        {
            return defColor;
        }
        else
        {
            char[] charr = new char[1];
            charr[0] = ' ';
            return GetNamedColor(colorValue.Split(charr)[0]);
        }
    }

    /// <summary>
    /// Builds a letter label in which the letter cycles a..z and the repeat count grows by one on
    /// each pass. Example: 28 gives modDev 2, one loop step leaves i = 2 and mult = 2, so the
    /// result is "bb". 26 gives "z" and 52 gives "zz".
    /// </summary>
    internal static string IntToLetter(int number, bool isUpper)
    {
        int i;
        int mult;
        int modDev;
        string buf = null;
        mult = 1;
        i = number;
        // Computes number % 26 by hand; a zero remainder selects the 26th letter, and i is lowered
        // by one so that an exact multiple of 26 does not count one extra pass.
        modDev = number - ((number / 26) * 26);
        if (modDev == 0)
        {
            i = number - 1;
        }
        // Each subtraction of 26 adds one repeat; the remainder left in i picks the letter when
        // modDev is not zero.
        if (i / 26 != 0)
        {
            do
            {
                mult++;
                i = i - 26;
            }
            while (i / 26 != 0);
        }
        int num;
        if (modDev == 0)
        {
            num = 26;
        }
        else
        {
            num = i;
        }
        i = num;
        char letter;
        if (!isUpper)
        {
            letter = 'a';
        }
        else
        {
            letter = 'A';
        }
        // i is in 1..26 here, so the offset from 'a' or 'A' is 0..25.
        char newChar = (char)(letter + i - 1);
        if (0 < mult)
        {
            modDev = mult;
            do
            {
                buf = buf + newChar;
                modDev--;
            } while (modDev > 0);
        }
        return buf;
    }

    /// <summary>
    /// Twips are 1/1440 inch; the value is turned into inches and multiplied by the DPI, so 1440
    /// twips at 96 DPI gives 96.
    /// </summary>
    internal static double DXFromEU(double pageDPI, int twips)
    {
        return ((double)twips / 1440) * pageDPI;
    }

    /// <summary>
    /// There are 914400 EMUs per inch, so 914400 EMUs at 96 DPI gives 96. The product is taken
    /// before the division to keep precision.
    /// </summary>
    internal static double DXFromEMU(double pageDPI, long emu)
    {
        return ((double)emu * pageDPI) / 914400;
    }

    /// <summary>
    /// Only Dxa (twips) widths are converted: twips to inches, times the DPI, times the current
    /// section's widthScaleFactor. Pct and every other unit return 0.
    /// </summary>
    internal static double TableColWidthToDXPerc(DocXFilter.DocxInfo docxInfo, TableWidthUnitValues type, int value)
    {
        switch (type)
        {
            case TableWidthUnitValues.Pct:
                return 0;
            case TableWidthUnitValues.Dxa:
                return docxInfo.curSectPr.widthScaleFactor * (docxInfo.pageDPI * ((double)value / 1440.0));
            default:
                return 0;
        }
    }

    /// <summary>
    /// Same conversion as TableColWidthToDXPerc for Dxa, with the result truncated toward zero into
    /// an int; every other width type gives 0.
    /// </summary>
    internal static int TablePrWidthToDXUnitAuto(DocXFilter.DocxInfo docxInfo, TableWidthValues type, int value)
    {
        if (type == TableWidthValues.Dxa)
            return (int)(docxInfo.curSectPr.widthScaleFactor * (docxInfo.pageDPI * ((double)value / 1440.0)));
        return 0;
    }

    /// <summary>
    /// When newVal is present, its own boolean value is returned. When it is null the result is
    /// true, and oldVal is not read.
    /// </summary>
    internal static bool GetOnOffValue(bool oldVal, OnOffValue newVal)
    {
        if (newVal != null)
        {
            return OnOffValue.ToBoolean(newVal.Value);
        }
        return true;
    }

    /// <summary>
    /// The splitter is used as a set of separate characters, not as one substring, so splitting on
    /// "ab" breaks at every 'a' and every 'b'.
    /// </summary>
    internal static string[] SplitStringBySplitterDeleteEmptyEntries(string value, string splitter)
    {
        return value.Split(splitter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Converts a measurement string to pixels at docxInfo.pageDPI. A null value gives 0, and only
    /// the first space-separated token is kept. The suffixes are tried in a fixed order, and the
    /// first one the text contains decides the scale: "2.54cm" at 96 DPI gives 96, and "12pt" gives
    /// 16.
    /// </summary>
    internal static double dbUnits(DocXFilter.DocxInfo docxInfo, string value)
    {
        string[] valBuf;
        if (value == null)
                    return 0;
        if (value.Contains(" "))
        {
            value = value.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[0];
        }
        if (value.Contains("cm"))
        {
            // Split treats "cm" as the two characters 'c' and 'm', which strips the suffix and
            // leaves the number as the first piece; the other unit branches work the same way.
            valBuf = value.Split("cm".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return Convert.ToDouble(valBuf[0], CultureInfo.InvariantCulture) * (docxInfo.pageDPI / 2.54);
        }
        if (value.Contains("mm"))
        {
            valBuf = value.Split("mm".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return Convert.ToDouble(valBuf[0], CultureInfo.InvariantCulture) * (docxInfo.pageDPI / 25.4);
        }
        if (value.Contains("in"))
        {
            valBuf = value.Split("in".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return Convert.ToDouble(valBuf[0], CultureInfo.InvariantCulture) * docxInfo.pageDPI;
        }
        if (value.Contains("pt"))
        {
            valBuf = value.Split("pt".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return Convert.ToDouble(valBuf[0], CultureInfo.InvariantCulture) * (docxInfo.pageDPI / 72.0);
        }
        if (value.Contains("pc"))
        {
            valBuf = value.Split("pc".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return Convert.ToDouble(valBuf[0], CultureInfo.InvariantCulture) * (docxInfo.pageDPI / 6.0);
        }
        if (value.Contains("px"))
        {
            valBuf = value.Split("px".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return Convert.ToDouble(valBuf[0], CultureInfo.InvariantCulture) * (docxInfo.pageDPI / 96.0);
        }
        if (value.Contains("em"))
        {
            valBuf = value.Split("em".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return Convert.ToDouble(valBuf[0], CultureInfo.InvariantCulture) * (docxInfo.pageDPI / 914400.0);
        }
        // Percentages and the "f" form are returned as plain numbers with no DPI scaling.
        if (value.Contains("%"))
        {
            valBuf = value.Split("%".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return Convert.ToDouble(valBuf[0], CultureInfo.InvariantCulture);
        }
        if (value.Contains("f"))
        {
            valBuf = SplitStringBySplitterDeleteEmptyEntries(value, "f");
            return Convert.ToDouble(valBuf[0], CultureInfo.InvariantCulture);
        }
        valBuf = SplitStringBySplitterDeleteEmptyEntries(value, "f");
        return Convert.ToDouble(valBuf[0], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Treats the input as 1/72-inch units: 12 at 96 DPI gives 16.
    /// </summary>
    internal static double DXFromTWips(int nPoints, double dDpi)
    {
        return nPoints / 72d * dDpi;
    }

    /// <summary>
    /// Exponentiation by squaring: each set bit of the exponent multiplies in the current square of
    /// the base. Example: 16^3 has exponent bits 11, so power becomes 16, then the base squares to
    /// 256 and power becomes 4096. A negative exponent returns the reciprocal, and an exponent of 0
    /// returns 1.
    /// </summary>
    internal static double CPowSimple(double _X, int _Y)
    {
        uint exponent;
        if (_Y >= 0)
        {
            exponent = (uint)_Y;
        }
        else
        {
            exponent = (uint)-_Y;
        }
        double power = 1;
        while (true)
        {
            if ((exponent & 1) != 0)
            {
                power = power * _X;
            }
            // The loop stops before the base is squared again once no bits remain, which avoids
            // one needless multiplication.
            exponent = exponent >> 1;
            if (exponent == 0)
            {
                break;
            }

            _X = _X * _X;
        }
        double result;
        if (_Y < 0)
        {
            result = 1 / power;
        }
        else
        {
            result = power;
        }
        return result;
    }

    /// <summary>
    /// Walks pElement and its following siblings. Run properties are skipped; any other element
    /// that is not a Break, or a Break whose type is missing or not Page, makes the result 0. It
    /// returns 1 only when at least one page break is present and nothing else is, and 0 for a null
    /// start.
    /// </summary>
    internal static int FindRemainedBrCount(OpenXmlElement pElement)
    {
        int num1 = 0;
        if (pElement != null)
        {
            do
            {
                if (pElement as RunProperties == null)
                {
                    if (pElement as Break == null)
                    {
                        return 0;
                    }

                    if (((Break)pElement).Type == null || !Enum.Equals(((Break)pElement).Type.Value, BreakValues.Page))
                    {
                        return 0;
                    }
                    num1 = 1;
                }
                pElement = pElement.NextSibling();
            }
            while (pElement != null);
        }
        return num1;
    }

    /// <summary>
    /// Scans the paragraph's children, skipping paragraph properties; any child that is not a Run
    /// gives 0. num1 is overwritten by each Run's FindRemainedBrCount result, so the last Run's
    /// answer is what gets returned. A paragraph with no children returns 0.
    /// </summary>
    internal static int FindRemainedParagraph(Paragraph paragraph)
    {
        OpenXmlElement pElement = paragraph.GetFirstChild<OpenXmlElement>();
        int num1 = 0;
        if (pElement != null)
        {
            do
            {
                if (pElement as ParagraphProperties == null)
                {
                    if (pElement as Run == null)
                    {
                        return 0;
                    }
                    num1 = FindRemainedBrCount(((OpenXmlElement)(Run)pElement).GetFirstChild<OpenXmlElement>());
                }
                pElement = pElement.NextSibling();
            }
            while (pElement != null);
        }
        return num1;
    }

    /// <summary>
    /// Returns 1 when the paragraph has no children or has only paragraph properties, and 0 as soon
    /// as any other child appears.
    /// </summary>
    internal static int FindEmptyChildInParagraph(Paragraph paragraph)
    {
        OpenXmlElement pElement = paragraph.GetFirstChild<OpenXmlElement>();
        if (pElement != null)
        {
            do
            {
                if (pElement as ParagraphProperties == null)
                {
                    return 0;
                }
                pElement = pElement.NextSibling();
            }
            while (pElement != null);
        }
        return 1;
    }

    /// <summary>
    /// This and the following predicates are type tests through 'as'; a null argument gives false.
    /// </summary>
    internal static bool IsParagraph(OpenXmlElement u)
    {
        return u as Paragraph != null;
    }

    internal static bool IsBreak(OpenXmlElement u)
    {
        return u as Break != null;
    }

    internal static bool IsSdtBlock(OpenXmlElement u)
    {
        return u as SdtBlock != null;
    }

    internal static bool IsPicture(OpenXmlElement u)
    {
        return u as Picture != null;
    }

    internal static bool IsInsertedRun(OpenXmlElement u)
    {
        return u as InsertedRun != null;
    }

    internal static bool IsSectionProperties(OpenXmlElement u)
    {
        return u as SectionProperties != null;
    }

    /// <summary>
    /// Resets the paragraph holder to defaults and allocates a fresh style-id array of countSyles
    /// entries, with prgStyleMax recording that capacity. Fields not set here, such as indentation,
    /// borders and the other spacing values, keep whatever they held before.
    /// </summary>
    internal static void SetDefaultPrgPr(DocXFilter.DocxPrgPr docxPrgPr, int countSyles)
    {
        docxPrgPr.contextualSpacing = false;
        docxPrgPr.textAlignment = VerticalTextAlignmentValues.Auto;
        // 240 is the Open XML line value for single spacing when the line rule is auto.
        docxPrgPr.spacing.line = 240;
        docxPrgPr.justification = JustificationValues.Start;
        docxPrgPr.prgStylesId = new string[countSyles];
        docxPrgPr.prgStyleMax = countSyles;
        docxPrgPr.cnfStyle = new DocXFilter.DocxConditionalFormatStyle();
        docxPrgPr.textDirection = false;
        docxPrgPr.shading.haveShading = false;
        // 16777215 is 0xFFFFFF, every channel at full in the packed layout LongFromHtml produces.
        docxPrgPr.shading.color = 16777215;
        docxPrgPr.shading.fill = 16777215;
    }

    /// <summary>
    /// Copies every border attribute from the source into the destination's existing border object.
    /// </summary>
    internal static void SetPrBorderFromPrBorder(DocXFilter.DocxPrBorder prBorderDst, DocXFilter.DocxPrBorder prBorderSrc)
    {
        prBorderDst.haveBorder = prBorderSrc.haveBorder;
        prBorderDst.color = prBorderSrc.color;
        prBorderDst.isFrame = prBorderSrc.isFrame;
        prBorderDst.isShadow = prBorderSrc.isShadow;
        prBorderDst.space = prBorderSrc.space;
        prBorderDst.type = prBorderSrc.type;
        prBorderDst.width = prBorderSrc.width;
    }

    /// <summary>
    /// Copies a paragraph's indentation, spacing, frame, tab, alignment, style and shading values
    /// into docxPrgPrDst. prgStylesId is an array, so it is shared by reference, and later writes
    /// through either holder show up in both. The four paragraph borders are copied one side at a
    /// time with SetPrBorderFromPrBorder.
    /// </summary>
    internal static void SetPrgPrAttribsFromPrgPr(DocXFilter.DocxPrgPr docxPrgPrDst, DocXFilter.DocxPrgPr docxPrgPrSrc)
    {
        docxPrgPrDst.indentation.left = docxPrgPrSrc.indentation.left;
        docxPrgPrDst.indentation.right = docxPrgPrSrc.indentation.right;
        docxPrgPrDst.indentation.firstLine = docxPrgPrSrc.indentation.firstLine;
        docxPrgPrDst.indentation.hanging = docxPrgPrSrc.indentation.hanging;
        docxPrgPrDst.indentation.indentType = docxPrgPrSrc.indentation.indentType;
        docxPrgPrDst.spacing.after = docxPrgPrSrc.spacing.after;
        docxPrgPrDst.spacing.afterLines = docxPrgPrSrc.spacing.afterLines;
        docxPrgPrDst.spacing.before = docxPrgPrSrc.spacing.before;
        docxPrgPrDst.spacing.beforeLines = docxPrgPrSrc.spacing.beforeLines;
        docxPrgPrDst.spacing.line = docxPrgPrSrc.spacing.line;
        docxPrgPrDst.spacing.lineRule = docxPrgPrSrc.spacing.lineRule;
        docxPrgPrDst.frameProp.isFrame = docxPrgPrSrc.frameProp.isFrame;
        docxPrgPrDst.frameProp.height = docxPrgPrSrc.frameProp.height;
        docxPrgPrDst.frameProp.width = docxPrgPrSrc.frameProp.width;
        docxPrgPrDst.frameProp.x = docxPrgPrSrc.frameProp.x;
        docxPrgPrDst.frameProp.y = docxPrgPrSrc.frameProp.y;
        docxPrgPrDst.frameProp.verPosType = docxPrgPrSrc.frameProp.verPosType;
        docxPrgPrDst.frameProp.horPosType = docxPrgPrSrc.frameProp.horPosType;
        docxPrgPrDst.frameProp.heightType = docxPrgPrSrc.frameProp.heightType;
        docxPrgPrDst.frameProp.widthType = docxPrgPrSrc.frameProp.widthType;
        docxPrgPrDst.tabs.first = docxPrgPrSrc.tabs.first;
        docxPrgPrDst.tabs.last = docxPrgPrSrc.tabs.last;
        docxPrgPrDst.tabs.count = docxPrgPrSrc.tabs.count;
        docxPrgPrDst.justification = docxPrgPrSrc.justification;
        docxPrgPrDst.textAlignment = docxPrgPrSrc.textAlignment;
        docxPrgPrDst.textDirection = docxPrgPrSrc.textDirection;
        docxPrgPrDst.contextualSpacing = docxPrgPrSrc.contextualSpacing;
        docxPrgPrDst.prgStylesCount = docxPrgPrSrc.prgStylesCount;
        docxPrgPrDst.prgStyleMax = docxPrgPrSrc.prgStyleMax;
        docxPrgPrDst.prgStylesId = docxPrgPrSrc.prgStylesId;
        docxPrgPrDst.pStyle = docxPrgPrSrc.pStyle;
        docxPrgPrDst.cnfStyle = docxPrgPrSrc.cnfStyle;
        docxPrgPrDst.shading.haveShading = docxPrgPrSrc.shading.haveShading;
        docxPrgPrDst.shading.color = docxPrgPrSrc.shading.color;
        docxPrgPrDst.shading.fill = docxPrgPrSrc.shading.fill;
        SetPrBorderFromPrBorder(docxPrgPrDst.prgBorders.top, docxPrgPrSrc.prgBorders.top);
        SetPrBorderFromPrBorder(docxPrgPrDst.prgBorders.left, docxPrgPrSrc.prgBorders.left);
        SetPrBorderFromPrBorder(docxPrgPrDst.prgBorders.right, docxPrgPrSrc.prgBorders.right);
        SetPrBorderFromPrBorder(docxPrgPrDst.prgBorders.bottom, docxPrgPrSrc.prgBorders.bottom);
    }

    /// <summary>
    /// Sets only the listed run attributes; bold, italic, language and the other fields not named
    /// here keep their earlier values.
    /// </summary>
    internal static void SetDefaultRunPr(DocXFilter.DocxRunPr docxRunPr)
    {
        docxRunPr.fontHint = FontTypeHintValues.Default;
        docxRunPr.highlight = HighlightColorValues.None;
        docxRunPr.underline = UnderlineValues.None;
        docxRunPr.VerticalPosition = VerticalPositionValues.Baseline;
        docxRunPr.fontAscii = "Times New Roman";
        docxRunPr.fontCs = "Times New Roman";
        docxRunPr.fontSize = 20;
        docxRunPr.fontSizeCs = 20;
        docxRunPr.color = 0u;
        docxRunPr.characterScale = 100;
        docxRunPr.spacing = 0;
        docxRunPr.RightToLeft = false;
        docxRunPr.shade = false;
        docxRunPr.boxText.haveBorder = 0;
    }

    internal static void SetRunPrAttribsFromRunPr(DocXFilter.DocxRunPr docxRunPrDst, DocXFilter.DocxRunPr docxRunPrSrc)   // функция копирующая rPr
    {
        // параметры текста rPr
        docxRunPrDst.bold = docxRunPrSrc.bold;
        docxRunPrDst.italic = docxRunPrSrc.italic;
        docxRunPrDst.fontSize = docxRunPrSrc.fontSize;
        docxRunPrDst.underline = docxRunPrSrc.underline;
        docxRunPrDst.fontAscii = docxRunPrSrc.fontAscii;
        docxRunPrDst.fontHighAnsi = docxRunPrSrc.fontHighAnsi;
        docxRunPrDst.RightToLeft = docxRunPrSrc.RightToLeft;
        docxRunPrDst.lang = docxRunPrSrc.lang;
        docxRunPrDst.bidi = docxRunPrSrc.bidi;
        docxRunPrDst.kern = docxRunPrSrc.kern;
        docxRunPrDst.color = docxRunPrSrc.color;
        docxRunPrDst.highlight = docxRunPrSrc.highlight;
        docxRunPrDst.cs = docxRunPrSrc.cs;
        docxRunPrDst.boldCs = docxRunPrSrc.boldCs;
        docxRunPrDst.italicCs = docxRunPrSrc.italicCs;
        docxRunPrDst.fontSizeCs = docxRunPrSrc.fontSizeCs;
        docxRunPrDst.fontCs = docxRunPrSrc.fontCs;
        docxRunPrDst.outline = docxRunPrSrc.outline;
        docxRunPrDst.emboss = docxRunPrSrc.emboss;
        docxRunPrDst.imprint = docxRunPrSrc.imprint;
        docxRunPrDst.shadow = docxRunPrSrc.shadow;
        docxRunPrDst.fontHint = docxRunPrSrc.fontHint;
        docxRunPrDst.caps = docxRunPrSrc.caps;
        docxRunPrDst.smallCaps = docxRunPrSrc.smallCaps;
        docxRunPrDst.Doublestrike = docxRunPrSrc.Doublestrike;
        docxRunPrDst.strike = docxRunPrSrc.strike;
        docxRunPrDst.vanish = docxRunPrSrc.vanish;
        docxRunPrDst.VerticalPosition = docxRunPrSrc.VerticalPosition;
        docxRunPrDst.position = docxRunPrSrc.position;
        docxRunPrDst.characterScale = docxRunPrSrc.characterScale;
        docxRunPrDst.spacing = docxRunPrSrc.spacing;
        docxRunPrDst.textHeight = docxRunPrSrc.textHeight;
        docxRunPrDst.fitText.id = docxRunPrSrc.fitText.id;
        docxRunPrDst.fitText.val = docxRunPrSrc.fitText.val;
        docxRunPrDst.shade = docxRunPrSrc.shade;
        docxRunPrDst.shadeColor = docxRunPrSrc.shadeColor;

        // параметры границ тектовой области Run
        docxRunPrDst.boxText.haveBorder = docxRunPrSrc.boxText.haveBorder;
        docxRunPrDst.boxText.color = docxRunPrSrc.boxText.color;
        docxRunPrDst.boxText.space = docxRunPrSrc.boxText.space;
        docxRunPrDst.boxText.type = docxRunPrSrc.boxText.type;
        docxRunPrDst.boxText.width = docxRunPrSrc.boxText.width;
        docxRunPrDst.boxText.isFrame = docxRunPrSrc.boxText.isFrame;
        docxRunPrDst.boxText.isShadow = docxRunPrSrc.boxText.isShadow;
    }

    /// <summary>
    /// Copies one side's color, size, space, style and presence flag.
    /// </summary>
    internal static void SetTblBorderValuesAttribsFromTblBorderValues(DocXFilter.DocxTableBorderValues docxTblBrdValDst, DocXFilter.DocxTableBorderValues docxTblBrdValSrc)
    {
        docxTblBrdValDst.color = docxTblBrdValSrc.color;
        docxTblBrdValDst.size = docxTblBrdValSrc.size;
        docxTblBrdValDst.space = docxTblBrdValSrc.space;
        docxTblBrdValDst.value = docxTblBrdValSrc.value;
        docxTblBrdValDst.haveBorder = docxTblBrdValSrc.haveBorder;
    }

    /// <summary>
    /// Copies the overall flag and then all six sides, including the inside horizontal and vertical
    /// borders.
    /// </summary>
    internal static void SetTblBorderAttribsFromTblBorder(DocXFilter.DocxTableBorder docxTblBrdDst, DocXFilter.DocxTableBorder docxTblBrdSrc)
    {
        docxTblBrdDst.haveBorders = docxTblBrdSrc.haveBorders;
        SetTblBorderValuesAttribsFromTblBorderValues(docxTblBrdDst.top, docxTblBrdSrc.top);
        SetTblBorderValuesAttribsFromTblBorderValues(docxTblBrdDst.left, docxTblBrdSrc.left);
        SetTblBorderValuesAttribsFromTblBorderValues(docxTblBrdDst.right, docxTblBrdSrc.right);
        SetTblBorderValuesAttribsFromTblBorderValues(docxTblBrdDst.bottom, docxTblBrdSrc.bottom);
        SetTblBorderValuesAttribsFromTblBorderValues(docxTblBrdDst.insideHor, docxTblBrdSrc.insideHor);
        SetTblBorderValuesAttribsFromTblBorderValues(docxTblBrdDst.insideVer, docxTblBrdSrc.insideVer);
    }

    /// <summary>
    /// Turns off all six sides, zeroing color, size and space and setting the style to Nil.
    /// </summary>
    internal static void SetClearTblBorder(DocXFilter.DocxTableBorder docxTblBrd)
    {
        docxTblBrd.haveBorders = false;
        docxTblBrd.top.haveBorder = false;
        docxTblBrd.top.color = 0;
        docxTblBrd.top.size = 0;
        docxTblBrd.top.space = 0;
        docxTblBrd.top.value = BorderValues.Nil;
        docxTblBrd.left.haveBorder = false;
        docxTblBrd.left.color = 0;
        docxTblBrd.left.size = 0;
        docxTblBrd.left.space = 0;
        docxTblBrd.left.value = BorderValues.Nil;
        docxTblBrd.right.haveBorder = false;
        docxTblBrd.right.color = 0;
        docxTblBrd.right.size = 0;
        docxTblBrd.right.space = 0;
        docxTblBrd.right.value = BorderValues.Nil;
        docxTblBrd.bottom.haveBorder = false;
        docxTblBrd.bottom.color = 0;
        docxTblBrd.bottom.size = 0;
        docxTblBrd.bottom.space = 0;
        docxTblBrd.bottom.value = BorderValues.Nil;
        docxTblBrd.insideHor.haveBorder = false;
        docxTblBrd.insideHor.color = 0;
        docxTblBrd.insideHor.size = 0;
        docxTblBrd.insideHor.space = 0;
        docxTblBrd.insideHor.value = BorderValues.Nil;
        docxTblBrd.insideVer.haveBorder = false;
        docxTblBrd.insideVer.color = 0;
        docxTblBrd.insideVer.size = 0;
        docxTblBrd.insideVer.space = 0;
        docxTblBrd.insideVer.value = BorderValues.Nil;
    }

    /// <summary>
    /// Gives the table a new 64-slot column-width array, so the grid can hold at most 64 columns,
    /// plus fresh conditional-format holders for cell and row. The counters are reset separately by
    /// SetTblDXCountZero.
    /// </summary>
    internal static void SetTblPrAttribsClear(DocXFilter.DocxTblPr docxTblPr)
    {
        docxTblPr.gridColumn = new double[64];
        docxTblPr.cell.cnfStyle = new DocXFilter.DocxConditionalFormatStyle();
        docxTblPr.row.cnfStyle = new DocXFilter.DocxConditionalFormatStyle();
    }

    /// <summary>
    /// Zeroes the column and cell counts, clears the cell borders and restores the default row and
    /// cell alignment, width and span, ready for a new table.
    /// </summary>
    internal static void SetTblDXCountZero(DocXFilter.DocxTblPr docxTblPr)
    {
        docxTblPr.gridColumnCount = 0;
        docxTblPr.cellCount = 0;
        SetClearTblBorder(docxTblPr.cell.borders);
        docxTblPr.row.align = TableRowAlignmentValues.Left;
        docxTblPr.cell.align = TableVerticalAlignmentValues.Top;
        docxTblPr.cell.width = 0;
        docxTblPr.cell.gridSpan = 0;
        docxTblPr.cell.gridSpanIndex = 0;
    }

    /// <summary>
    /// Moves the grid position past the cell just finished, counting a gridSpan of 0 as one column:
    /// index 2 with span 3 becomes 5, and with span 0 becomes 3. It then clears that cell's span,
    /// shading, alignment, width and borders for the next cell.
    /// </summary>
    internal static void IncrementGridSpanAttribs(DocXFilter.DocxTblPr docxTblPr) // устанавливает параметры в тблпр
    {
        docxTblPr.cell.haveShading = false;
        docxTblPr.cell.gridSpanIndex += (docxTblPr.cell.gridSpan == 0 ? 1 : docxTblPr.cell.gridSpan);
        docxTblPr.cell.gridSpan = 0;
        docxTblPr.cell.shadingBackgroundColor = 0;
        docxTblPr.cell.shadingPatternColor = 0;
        docxTblPr.cell.haveShadingText = false;
        docxTblPr.cell.shadingTextColor = 0;
        docxTblPr.cell.align = TableVerticalAlignmentValues.Top;
        docxTblPr.cell.width = 0;
        SetClearTblBorder(docxTblPr.cell.borders);
    }

    /// <summary>
    /// Resets the drawing's wrap and position state: both-sides wrapping, margin-relative
    /// positions, zero size, distances and offsets, no picture id and no crop.
    /// </summary>
    internal static void InitDxWrapParams(DocXFilter.DocxDrawing docxDrawing)
    {
        docxDrawing.anchorWrapText = DocumentFormat.OpenXml.Drawing.Wordprocessing.WrapTextValues.BothSides;
        docxDrawing.distBottom = 0;
        docxDrawing.distLeft = 0;
        docxDrawing.distRight = 0;
        docxDrawing.distTop = 0;
        docxDrawing.height = 0;
        docxDrawing.width = 0;
        docxDrawing.hPosType = DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalRelativePositionValues.Margin;
        docxDrawing.vPosType = DocumentFormat.OpenXml.Drawing.Wordprocessing.VerticalRelativePositionValues.Margin;
        docxDrawing.picId = null;
        docxDrawing.x = 0;
        docxDrawing.xSimple = 0;
        docxDrawing.y = 0;
        docxDrawing.ySimple = 0;
        docxDrawing.cropped = false;
        docxDrawing.srcRect.bottom = 0;
        docxDrawing.srcRect.right = 0;
        docxDrawing.srcRect.left = 0;
        docxDrawing.srcRect.top = 0;
    }

    /// <summary>
    /// Copies the four side margins from the source into the destination.
    /// </summary>
    internal static void SetCellMarginAttribsFromCellMargin(DocXFilter.DocxCellMargin docxcellMarginDes, DocXFilter.DocxCellMargin docxcellMarginSrc)
    {
        docxcellMarginDes.top = docxcellMarginSrc.top;
        docxcellMarginDes.left = docxcellMarginSrc.left;
        docxcellMarginDes.right = docxcellMarginSrc.right;
        docxcellMarginDes.bottom = docxcellMarginSrc.bottom;
    }

    /// <summary>
    /// Adds width to the running x position held in docxInfo.controls, so each call advances it
    /// past the previous controls.
    /// </summary>
    internal static void SetXControlPosition(DocXFilter.DocxInfo docxInfo, double width)
    {
        docxInfo.controls.xPos = docxInfo.controls.xPos + width;
    }
}
