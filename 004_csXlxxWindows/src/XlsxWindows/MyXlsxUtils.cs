/*
 * A mutable point with 64-bit coordinates. The copy constructor and op_Assign copy x and y from
 * another instance, and op_Assign returns this so that calls can be chained.
 */
using System;

namespace XlsxWindows
    {
    unsafe class MyPoint
        {
        public Int64 x;
        public Int64 y;

        public MyPoint(MyPoint rhs)
            {
            this.x = rhs.x;
            this.y = rhs.y;
            }

        public MyPoint()
            {
            }

        public MyPoint op_Assign(MyPoint rhs)
            {
            if (this == rhs)
                return this;

            this.x = rhs.x;
            this.y = rhs.y;

            return this;
            }
        }
    }
