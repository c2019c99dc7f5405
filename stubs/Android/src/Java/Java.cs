// Stand-in for Mono.Android's Java.Lang, Java.IO and Java.Interop namespaces: the members the app's code calls.
using System;

namespace Java.Lang
{
    /// <summary>Base of every Java-side object: disposable, and readable as text.</summary>
    public class Object : IDisposable
    {
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        /// <summary>
        /// The body is empty in this stub, so disposing releases nothing; in Mono.Android,
        /// Java.Lang.Object's Dispose(bool) releases the object's handle to its Java peer.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
        public static explicit operator string(Object value) => value?.ToString();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }

        /// <summary>Wraps a .NET exception, keeping its message and the exception as inner.</summary>
        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e?.Message, e);
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    /// <summary>A boxed value (Integer, Long, String) that converts like the value it holds.</summary>
    public abstract class JavaValue : Object, IConvertible
    {
        internal abstract IConvertible Value { get; }
        public override string ToString() => Value?.ToString(null);
        public TypeCode GetTypeCode() => Value.GetTypeCode();
        public bool ToBoolean(IFormatProvider p) => Value.ToBoolean(p);
        public byte ToByte(IFormatProvider p) => Value.ToByte(p);
        public char ToChar(IFormatProvider p) => Value.ToChar(p);
        public DateTime ToDateTime(IFormatProvider p) => Value.ToDateTime(p);
        public decimal ToDecimal(IFormatProvider p) => Value.ToDecimal(p);
        public double ToDouble(IFormatProvider p) => Value.ToDouble(p);
        public short ToInt16(IFormatProvider p) => Value.ToInt16(p);
        public int ToInt32(IFormatProvider p) => Value.ToInt32(p);
        public long ToInt64(IFormatProvider p) => Value.ToInt64(p);
        public sbyte ToSByte(IFormatProvider p) => Value.ToSByte(p);
        public float ToSingle(IFormatProvider p) => Value.ToSingle(p);
        public string ToString(IFormatProvider p) => Value.ToString(p);
        public object ToType(Type t, IFormatProvider p) => Value.ToType(t, p);
        public ushort ToUInt16(IFormatProvider p) => Value.ToUInt16(p);
        public uint ToUInt32(IFormatProvider p) => Value.ToUInt32(p);
        public ulong ToUInt64(IFormatProvider p) => Value.ToUInt64(p);
    }

    public sealed class String : JavaValue
    {
        readonly string _value;
        public String(string value) { _value = value; }
        internal override IConvertible Value => _value;
    }

    public sealed class Integer : JavaValue
    {
        readonly int _value;
        public Integer(int value) { _value = value; }
        internal override IConvertible Value => _value;
    }

    public sealed class Long : JavaValue
    {
        readonly long _value;
        public Long(long value) { _value = value; }
        internal override IConvertible Value => _value;
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.IO
{
    /// <summary>A path on disk (the app's folders live under the host's data folder).</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public override string ToString() => Path;
    }
}

namespace Java.Interop
{
    /// <summary>Gives a method its Java name; nothing reads it here.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
