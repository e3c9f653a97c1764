/*
 * Stand-in of Unity's AndroidJNI and jvalue, the game's only way to the phone. Every handle and
 * call goes to the phone stand-in (Phone.cs), which finds any class and answers by method name.
 */
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    [StructLayout(LayoutKind.Explicit)]
    public struct jvalue
    {
        [FieldOffset(0)] public bool z;
        [FieldOffset(0)] public byte b;
        [FieldOffset(0)] public char c;
        [FieldOffset(0)] public short s;
        [FieldOffset(0)] public int i;
        [FieldOffset(0)] public long j;
        [FieldOffset(0)] public float f;
        [FieldOffset(0)] public double d;
        [FieldOffset(0)] public IntPtr l;
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) { return Phone.Class(name); }
        public static void ExceptionClear() { }
        public static IntPtr NewStringUTF(string bytes) { return Phone.String(bytes); }
        /// <summary>
        /// The same handle comes back here, where JNI creates a new global reference; the two
        /// delete calls and ExceptionClear do nothing in this stub.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr obj) { return obj; }
        public static void DeleteGlobalRef(IntPtr obj) { }
        public static void DeleteLocalRef(IntPtr obj) { }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return Phone.Field(clazz, name, sig); }
        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID) { return Phone.Instance(clazz, fieldID); }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return Phone.Method(clazz, name, sig); }
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { Phone.Call(obj, methodID, args); }
        public static bool CallBooleanMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return Phone.Call(obj, methodID, args) is bool b && b; }
        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return Phone.Call(obj, methodID, args) as string; }
    }
}
