/*
 * Declares a callback type that receives an Exception and returns nothing.
 */
using System;

namespace Zenvaria.DataStructures.Delegates
{
    public delegate void ExceptionHandleDelegate(Exception exception);
}
