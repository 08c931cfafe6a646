/*
 * Converts between C# collections and Java objects through Unity's Android JNI bridge. It turns
 * dictionaries into java.util.HashMap, string lists into ArrayList and string arrays into Java
 * String arrays, and turns a HashMap back into a Dictionary. Temporary Java wrappers are disposed
 * once they have been handed to Java, and the returned Java object belongs to the caller.
 * Object-valued dictionaries depend on a lazily built table from C# primitive types to Java boxed
 * classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SydaTec
{
	public class CSharpUtil
	{
		/// <summary>
		/// Filled on first use by GenerateObjectForAndroid.
		/// </summary>
		private static Dictionary<System.Type, String> androidClassTable = null;

		public static AndroidJavaObject getHashMapFromDictionary(Dictionary<string, string> parameters)
		{
			AndroidJavaObject hashMap = new AndroidJavaObject("java.util.HashMap");
			// Looks up HashMap.put once and reuses it, along with the args array, for every pair;
			// an empty dictionary yields an empty map.
			IntPtr putMethodID = AndroidJNIHelper.GetMethodID(hashMap.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			object[] args = new object[2];
			foreach (KeyValuePair<string, string> kvp in parameters) 
			{
				// Each key and value is wrapped as a Java String and disposed right after put; the
				// map keeps the Java strings.
				using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", kvp.Key))
				using (AndroidJavaObject v = new AndroidJavaObject("java.lang.String", kvp.Value)) 
				{
					args[0] = k;
					args[1] = v;
					
					AndroidJNI.CallObjectMethod(hashMap.GetRawObject(), putMethodID, AndroidJNIHelper.CreateJNIArgArray(args));
				}
			}
			return hashMap;
		}

		public static AndroidJavaObject getHashMapFromDictionaryObject(Dictionary<string, System.Object> parameters) 
		{
			AndroidJavaObject hashMap = new AndroidJavaObject("java.util.HashMap");
			IntPtr putMethodID = AndroidJNIHelper.GetMethodID(hashMap.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			object[] args = new object[2];
			foreach (KeyValuePair<string, System.Object> kvp in parameters)
			{
				using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", kvp.Key + "")) 
				using (AndroidJavaObject v = GenerateObjectForAndroid(kvp.Value)) 
				{
					args[0] = k;
					args[1] = v;
					AndroidJNI.CallObjectMethod(hashMap.GetRawObject(), putMethodID, AndroidJNIHelper.CreateJNIArgArray(args));
				}
			}
			return hashMap;
		}

		/// <summary>
		/// Only string, int, long, float, double and bool values are supported. Any other type
		/// throws KeyNotFoundException, and a null value throws on GetType.
		/// </summary>
		private static AndroidJavaObject GenerateObjectForAndroid(System.Object v) 
		{
			if(androidClassTable == null) 
			{
				androidClassTable = new Dictionary<System.Type, String>();
				androidClassTable[typeof(string)] = "java.lang.String";
				androidClassTable[typeof(int)] = "java.lang.Integer";
				androidClassTable[typeof(long)] = "java.lang.Long";
				androidClassTable[typeof(float)] = "java.lang.Float";
				androidClassTable[typeof(double)] = "java.lang.Double";
				androidClassTable[typeof(bool)] = "java.lang.Boolean";
			}
			String androidClass = androidClassTable[v.GetType()];
			return new AndroidJavaObject(androidClass, v);
		}

		/// <summary>
		/// Returns null, not an empty list, when parameters is null.
		/// </summary>
		public static AndroidJavaObject getArrayListFromList(List<string> parameters)
		{
			AndroidJavaObject arrayList = null;
			if(parameters != null) 
			{
				arrayList = new AndroidJavaObject("java.util.ArrayList");
				foreach(string p in parameters) 
				{
					arrayList.Call<bool>("add", p);
				}
			}
			return arrayList;
		}

		/// <summary>
		/// A null map gives an empty dictionary. Keys come from iterating keySet, and each value is
		/// fetched with get as a String.
		/// </summary>
		public static Dictionary<string, string> getDictionaryFromHashMap(AndroidJavaObject hm)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			if(hm == null) 
			{
				return dictionary;
			}
			AndroidJavaObject keySet = hm.Call<AndroidJavaObject>("keySet");
			AndroidJavaObject keyIterator =  keySet.Call<AndroidJavaObject>("iterator");
			// The keySet can be released once its iterator exists; the iterator itself is released
			// after the loop.
			keySet.Dispose();
			if(keyIterator == null) 
			{
				return dictionary;
			}
			while(keyIterator.Call<bool>("hasNext")) 
			{
				String key = keyIterator.Call<String>("next");
				String value = hm.Call<String>("get", key);
				dictionary.Add(key, value);
			}
			keyIterator.Dispose();
			return dictionary;
		}

		/// <summary>
		/// Builds a String[] of the same length through java.lang.reflect.Array and fills it
		/// element by element. Each temporary Java string is disposed after set.
		/// </summary>
		public static AndroidJavaObject javaArrayFromCS(string[] values)
		{
			AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
			AndroidJavaClass stringClass = new AndroidJavaClass("java.lang.String");
			AndroidJavaObject arrayObject = arrayClass.CallStatic<AndroidJavaObject>("newInstance", stringClass, values.Length);
			stringClass.Dispose();
			for (int i = 0; i < values.Length; i++) 
			{
				using (AndroidJavaObject value = new AndroidJavaObject("java.lang.String", values[i]))
				{
					arrayClass.CallStatic("set", arrayObject, i, value);
				}
			}
			arrayClass.Dispose();
			return arrayObject;
		}

		/// <summary>
		/// Allocates a JNI String array filled with empty strings, stores a new UTF string in each
		/// slot, and returns the raw array pointer.
		/// </summary>
		private IntPtr ConvertToStringJNIArray(string[] array)
		{
			IntPtr stringClass = AndroidJNI.FindClass("java/lang/String");
			IntPtr one = AndroidJNI.NewStringUTF("");
			IntPtr  returnArray = AndroidJNI.NewObjectArray(array.Length, stringClass, one);
			for (int i = 0; i < array.Length ; i++)
			{
				AndroidJNI.SetObjectArrayElement(returnArray,
				                                 i ,
				                                 AndroidJNI.NewStringUTF(array[i]));
			}

			return returnArray;
		}
	}
}
