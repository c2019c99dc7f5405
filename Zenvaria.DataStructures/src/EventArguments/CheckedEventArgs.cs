/*
 * Event data carrying one checked state, fixed once it is set in the constructor.
 */
using System;

namespace Zenvaria.DataStructures.EventArguments
{
    public class CheckedEventArgs : EventArgs
    {
        public CheckedEventArgs(bool value)
            => Value = value;

        public bool Value { get; }
    }
}
