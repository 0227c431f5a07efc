// Stand-in for Xamarin.Android's Java bridge (Java.Lang, Android.Runtime): plain .NET objects,
// no Java underneath. Only the members the app and the MvvmCross replacement call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    /// <summary>Base of every Android object of the stand-in.</summary>
    public class Object : IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        public static implicit operator Object(string s) => s == null ? null : new String(s);
    }

    public interface ICharSequence : IEnumerable<char>, IJavaObject
    {
        int Length();
        char CharAt(int index);
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _s;
        public String(string s) { _s = s ?? ""; }
        public int Length() => _s.Length;
        public char CharAt(int index) => _s[index];
        public override string ToString() => _s;
        public IEnumerator<char> GetEnumerator() => _s.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _s.GetEnumerator();
        public override bool Equals(object obj) => obj is String o && o._s == _s;
        public override int GetHashCode() => _s.GetHashCode();
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    /// <summary>The Java name a class is known by; the layout inflater finds custom views by it.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>On Android this fixes library ids up at run time; here the ids are already final.</summary>
        public static void UpdateIdValues() { }
    }
}
