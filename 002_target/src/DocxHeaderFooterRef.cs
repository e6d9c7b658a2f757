/*
 * Ties an id and a height to an Open XML element, alongside HeaderPart and FooterPart fields from
 * the Open XML SDK.
 */
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

namespace DocXFilter
{
	internal class DocxHeaderFooterRef
	{
		internal string id;

		internal double height;

		internal OpenXmlElement element;

		internal HeaderPart headerPart;

		internal FooterPart footerPart;
	}
}
