// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI, AndroidJNIHelper,
// jvalue) and a small in-process stand-in for the Java objects that src/SydaTec reaches. The SDK's own
// classes can't be had, so their static fields are whatever the host has put in with SetStatic.
using System;
using System.Collections.Generic;
using static UnityEngine.JavaVM;
using Methods = System.Collections.Generic.Dictionary<string, System.Func<object, object[], object>>;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private IntPtr RawObject, RawClass;

		public AndroidJavaObject(string className, params object[] args) : this(New(className, args), ClassOf(className)) { }

		internal AndroidJavaObject(object obj, JavaClass cls)
		{
			RawObject = Add(obj);
			RawClass = obj == cls ? RawObject : Add(cls);
		}

		internal object Java => Get(RawObject);
		private JavaClass Class => (JavaClass)Get(RawClass);

		public IntPtr GetRawObject() => RawObject;
		public IntPtr GetRawClass() => RawClass;
		/// <summary>
		/// Only the methods in JavaVM's table and getClass can run, picked by the object's class
		/// and the method name with no overloads by argument types; Unity calls the real Java
		/// method.
		/// </summary>
		public T Call<T>(string method, params object[] args) => As<T>(Invoke(Java, NameOf(Java), method, args));
		public T CallStatic<T>(string method, params object[] args) => As<T>(Invoke(null, Class.Name, method, args));
		public void CallStatic(string method, params object[] args) => Invoke(null, Class.Name, method, args);
		public T GetStatic<T>(string field) =>
			As<T>(Class.Statics.TryGetValue(field, out var v) ? v : throw new MissingFieldException(Class.Name, field));
		public void SetStatic<T>(string field, T value) => Class.Statics[field] = Unwrap(value);

		public void Dispose() { Remove(RawObject); Remove(RawClass); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>
		/// Any class name makes a class here, with no methods of its own and only the statics that
		/// SetStatic put in; Unity throws when the Java class can't be found.
		/// </summary>
		public AndroidJavaClass(string className) : base(ClassOf(className), ClassOf(className)) { }
	}

#pragma warning disable CS8981 // Unity's lower-case name
	public struct jvalue
	{
		public bool z; public sbyte b; public char c; public short s;
		public int i; public long j; public float f; public double d; public IntPtr l;
	}
#pragma warning restore CS8981

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr clazz, string name, string signature)
		{
			var cls = ((JavaClass)Get(clazz)).Name;
			// The method is checked by name only, and the signature is just kept for reading the
			// arguments later, whereas JNI uses the signature to pick the method and its overload.
			Find(cls, name);
			return Add(new[] { cls, name, signature });
		}

		public static jvalue[] CreateJNIArgArray(object[] args) => Array.ConvertAll(args, a => a switch
		{
			null => default,
			bool v => new jvalue { z = v }, sbyte v => new jvalue { b = v }, char v => new jvalue { c = v },
			short v => new jvalue { s = v }, int v => new jvalue { i = v }, long v => new jvalue { j = v },
			float v => new jvalue { f = v }, double v => new jvalue { d = v },
			string v => new jvalue { l = Add(v) },
			AndroidJavaObject v => new jvalue { l = v.GetRawObject() },
			_ => throw new ArgumentException("no JNI value for " + a.GetType()),
		});
	}

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) => Add(ClassOf(name));
		public static IntPtr NewStringUTF(string bytes) => Add(bytes);

		public static IntPtr NewObjectArray(int size, IntPtr clazz, IntPtr obj)
		{
			var array = new JavaArray(((JavaClass)Get(clazz)).Name, size);
			for (int i = 0; i < size; i++) array.Set(i, Get(obj));
			return Add(array);
		}

		public static void SetObjectArrayElement(IntPtr array, int index, IntPtr obj) => ((JavaArray)Get(array)).Set(index, Get(obj));

		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			var m = (string[])Get(methodID); // class, name, signature
			return Add(Invoke(Get(obj), m[0], m[1], FromJni(m[2], args)));
		}
	}

	// The Java side: String and the boxed types are C# string, int, long, float, double, bool;
	// a HashMap is a Dictionary<object, object>, an ArrayList a List<object>.
	internal static class JavaVM
	{
		internal sealed class JavaClass { public string Name; public readonly Dictionary<string, object> Statics = new(); }

		internal sealed class JavaArray
		{
			public readonly string Of;
			public readonly object[] Items;
			public JavaArray(string of, int length) { Of = of; Items = new object[length]; }
			/// <summary>
			/// Only a value whose class name matches exactly, or any value in an Object array, is
			/// stored, whereas Java also stores an instance of a subclass.
			/// </summary>
			public void Set(int i, object v) => Items[i] = v == null || Of == "java.lang.Object" || NameOf(v) == Of
				? v : throw new ArgumentException(NameOf(v) + " is not a " + Of);
		}

		static readonly Dictionary<IntPtr, object> Handles = new();
		private static long LastHandle;
		static readonly Dictionary<string, JavaClass> Classes = new();

		static readonly Dictionary<Type, string> Names = new()
		{
			[typeof(string)] = "java.lang.String", [typeof(int)] = "java.lang.Integer", [typeof(long)] = "java.lang.Long",
			[typeof(float)] = "java.lang.Float", [typeof(double)] = "java.lang.Double", [typeof(bool)] = "java.lang.Boolean",
			[typeof(Dictionary<object, object>)] = "java.util.HashMap", [typeof(List<object>)] = "java.util.ArrayList",
			[typeof(Dictionary<object, object>.KeyCollection)] = "java.util.HashMap$KeySet",
			[typeof(Queue<object>)] = "java.util.HashMap$KeyIterator", [typeof(JavaClass)] = "java.lang.Class",
		};

		static readonly Dictionary<string, Methods> ClassMethods = new()
		{
			["java.util.HashMap"] = new Methods
			{
				["put"] = (o, a) => { Map(o).TryGetValue(a[0], out var old); Map(o)[a[0]] = a[1]; return old; },
				["get"] = (o, a) => Map(o).TryGetValue(a[0], out var v) ? v : null,
				["keySet"] = (o, a) => Map(o).Keys,
			},
			["java.util.HashMap$KeySet"] = new Methods { ["iterator"] = (o, a) => new Queue<object>((IEnumerable<object>)o) },
			["java.util.HashMap$KeyIterator"] = new Methods
			{
				["hasNext"] = (o, a) => ((Queue<object>)o).Count > 0, ["next"] = (o, a) => ((Queue<object>)o).Dequeue(),
			},
			["java.util.ArrayList"] = new Methods
			{
				["add"] = (o, a) => { ((List<object>)o).Add(a[0]); return true; },
				["get"] = (o, a) => ((List<object>)o)[(int)a[0]],
				["size"] = (o, a) => ((List<object>)o).Count,
			},
			["java.lang.Class"] = new Methods { ["getName"] = (o, a) => ((JavaClass)o).Name },
			["java.lang.reflect.Array"] = new Methods
			{
				["newInstance"] = (o, a) => new JavaArray(((JavaClass)a[0]).Name, (int)a[1]),
				["set"] = (o, a) => { ((JavaArray)a[0]).Set((int)a[1], a[2]); return null; },
				["get"] = (o, a) => ((JavaArray)a[0]).Items[(int)a[1]],
				["getLength"] = (o, a) => ((JavaArray)a[0]).Items.Length,
			},
		};

		private static Dictionary<object, object> Map(object o) => (Dictionary<object, object>)o;

		internal static IntPtr Add(object obj)
		{
			if (obj == null) return IntPtr.Zero;
			Handles[new IntPtr(++LastHandle)] = obj;
			return new IntPtr(LastHandle);
		}

		internal static object Get(IntPtr h) =>
			h == IntPtr.Zero ? null : Handles.TryGetValue(h, out var o) ? o : throw new ObjectDisposedException("JNI RawObject " + h);

		internal static void Remove(IntPtr h) => Handles.Remove(h);

		internal static JavaClass ClassOf(string name)
		{
			name = name.Replace('/', '.');
			if (!Classes.TryGetValue(name, out var cls)) Classes[name] = cls = new JavaClass { Name = name };
			return cls;
		}

		internal static string NameOf(object o) => o is JavaArray a ? "[L" + a.Of + ";"
			: Names.TryGetValue(o.GetType(), out var n) ? n : throw new ArgumentException("not a Java value: " + o.GetType());

		// A HashMap or ArrayList is made empty; String and the boxed types from one value of their own type.
		internal static object New(string className, object[] args)
		{
			var name = className.Replace('/', '.');
			var a = Array.ConvertAll(args, Unwrap);
			object o = name == "java.util.HashMap" ? new Dictionary<object, object>()
				: name == "java.util.ArrayList" ? new List<object>() : null;
			if (o != null ? a.Length == 0 : a.Length == 1 && a[0] is IConvertible && Names.TryGetValue(a[0].GetType(), out var n) && n == name)
				return o ?? a[0];
			throw new TypeLoadException("no Java constructor " + name);
		}

		internal static Func<object, object[], object> Find(string cls, string method) =>
			ClassMethods.TryGetValue(cls, out var ms) && ms.TryGetValue(method, out var f) ? f
			: method == "getClass" ? (o, a) => ClassOf(NameOf(o)) : throw new MissingMethodException(cls, method);

		internal static object Invoke(object target, string cls, string method, object[] args) =>
			Find(cls, method)(target, Array.ConvertAll(args, Unwrap));

		internal static object Unwrap(object a) => a is AndroidJavaObject j ? j.Java : a;
		internal static T As<T>(object v) =>
			typeof(T) != typeof(AndroidJavaObject) ? (T)v : (T)(object)(v == null ? null : new AndroidJavaObject(v, ClassOf(NameOf(v))));

		// Reads each argument from the jvalue field that its letter in the method signature names.
		internal static object[] FromJni(string sig, jvalue[] args)
		{
			var vals = new List<object>();
			for (int p = sig.IndexOf('(') + 1; sig[p] != ')'; p++)
			{
				int start = p;
				while (sig[p] == '[') p++;
				if (sig[p] == 'L') p = sig.IndexOf(';', p);
				jvalue v = args[vals.Count];
				vals.Add(sig[start] switch
				{
					'Z' => v.z, 'B' => v.b, 'C' => v.c, 'S' => v.s, 'I' => v.i, 'J' => v.j, 'F' => v.f, 'D' => v.d,
					_ => Get(v.l),
				});
			}
			return vals.Count == args.Length ? vals.ToArray() : throw new ArgumentException(sig + " takes " + vals.Count + " args");
		}
	}
}
