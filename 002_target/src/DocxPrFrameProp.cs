/*
 * Holds frame size and position as doubles, plus Open XML enums for alignment, anchor, height rule
 * and wrapping; isFrame is an int, not a bool.
 */
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml.Wordprocessing;

namespace DocXFilter
{
	internal class DocxPrFrameProp
	{
		internal int isFrame;

		internal double height;

		internal double width;

		internal double x;

		internal double y;

		internal HorizontalAlignmentValues xAlign;

		internal VerticalAlignmentValues yAlign;

		internal VerticalAnchorValues verPosType;

		internal HorizontalAnchorValues horPosType;

		internal HeightRuleValues heightType;

		internal TextWrappingValues widthType;
	}
}
