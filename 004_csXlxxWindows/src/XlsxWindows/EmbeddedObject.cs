/*
 * Plain data holder for an embedded object: a relationship id plus a from/to cell anchor, each
 * column and row paired with an offset.
 */
using System;

namespace XlsxWindows
    {
    class EmbeddedObject
        {
        public string rId;
        public UInt32 colFrom;
        public UInt32 colFromOffset;
        public UInt32 rwFrom;
        public UInt32 rwFromOffset;
        public UInt32 colTo;
        public UInt32 colToOffset;
        public UInt32 rwTo;
        public UInt32 rwToOffset;

        public EmbeddedObject()
            {
            }
        }
    }
