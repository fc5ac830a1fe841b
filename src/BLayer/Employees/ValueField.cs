/*
 * Wraps a single value of type T. A string starts empty and a DateTime starts at 1 January 1900;
 * every other type keeps its C# default.
 */
using System;

namespace Employees
{
    public class ValueField<T>
    {
        T vVal;

        public ValueField()
        {
            if (typeof(T) == typeof(string))
                vVal = (T)(object)string.Empty;
            else if (typeof(T) == typeof(DateTime))
                vVal = (T)(object)new DateTime(1900, 1, 1);
        }

        public T vValue
        {
            get { return vVal; }
            set { vVal = value; }
        }
    }
}
