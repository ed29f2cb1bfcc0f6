// Stand-in for Unity's Android Java bridge (no Java VM here): every call does nothing and returns the default value.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { } 
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => default(T);
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => default(T);
		public T Get<T>(string fieldName) => default(T);
		public void Set<T>(string fieldName, T val) { }
		public T GetStatic<T>(string fieldName) => default(T);
		public void SetStatic<T>(string fieldName, T val) { }
		public IntPtr GetRawObject() => IntPtr.Zero;
		public IntPtr GetRawClass() => IntPtr.Zero;
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
		public virtual AndroidJavaObject Invoke(string methodName, object[] args) => null;
	}
	public class AndroidJavaRunnable { }
	public static class AndroidJNI
	{
		public static int AttachCurrentThread() => 0;
		public static int DetachCurrentThread() => 0;
		public static IntPtr FindClass(string name) => IntPtr.Zero;
		public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
		public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
		public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { }
		public static IntPtr NewStringUTF(string s) => IntPtr.Zero;
		public static void DeleteLocalRef(IntPtr obj) { }
	}
	public static class AndroidJNIHelper
	{
		public static bool debug { get; set; }
		public static jvalue[] CreateJNIArgArray(object[] args) => new jvalue[args?.Length ?? 0];
	}
	public struct jvalue { public IntPtr l; public int i; public long j; public float f; public double d; public bool z; }
}
