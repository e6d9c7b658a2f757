/*
 * One tab stop, given by its leader, position and type, and linked to its neighbours through next
 * and prev.
 */
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml.Wordprocessing;

namespace DocXFilter
{
	internal class DocxTab
	{
		internal TabStopLeaderCharValues tabLeader;

		internal double tabPos;

		internal TabStopValues tabType;

		internal DocxTab next;

		internal DocxTab prev;
	}
}
