/*
 * Checks the SDK constants and the converters between C# and Java collections, using the host's
 * Java classes. Some constants are fixed strings and numbers. Others read a static field of the
 * matching nested Java class on every access. The CSharpUtil converters must give maps, lists and
 * arrays of the right Java class, with the same contents.
 */
using System.Collections.Generic;
using SydaTec;
using C = SydaTec.BeltarixConstants;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SydaTecTests
	{
		/// <summary>
		/// Nested Java classes are named with $, so "Auth" becomes the BeltarixConstants$Auth
		/// class.
		/// </summary>
		private const string Sdk = "in/co/cc/nsdk/constants/BeltarixConstants$";

		// The host's part: puts "Class.FIELD" into each named static field of the SDK's Java class.
		private static void Put(string cls, params string[] fields)
		{
			var javaClass = new AndroidJavaClass(Sdk + cls);
			foreach (var field in fields) javaClass.SetStatic(field, cls + "." + field);
		}

		/// <summary>
		/// Asks Java for the object's runtime class name, for example "java.util.HashMap".
		/// </summary>
		private static string JavaClassOf(AndroidJavaObject o) => o.Call<AndroidJavaObject>("getClass").Call<string>("getName");

		[Fact]
		public void FixedKeys_HoldTheValuesSent()
		{
			Assert.EndsWith(".inapp_currency_10", C.IN_APP_CURRENCY_10);
			// The 20 and 30 keys differ from the 10 key only in that suffix.
			Assert.Equal(C.IN_APP_CURRENCY_20, C.IN_APP_CURRENCY_10.Replace("_10", "_20"));
			Assert.Equal(C.IN_APP_CURRENCY_30, C.IN_APP_CURRENCY_10.Replace("_10", "_30"));
			Assert.Equal("fb_client_id", C.Score.ENABLE_FB_LOGIN);
			Assert.Equal("opponentId", C.Challenge.OPPONENT_ID);
			Assert.Equal(0, C.LogLevel.ERROR);
			Assert.Equal(2, C.Priority.DEFAULT);
			Assert.Equal(2017, C.Billing.GOOGLEIAB_RESULTCODE);
			Assert.Equal(2017, C.ActivityRequestCode.GOOGLEIAB_RESULTCODE);
		}

		[Fact]
		public void SdkValue_ChangedBetweenReads_IsSeenOnTheSecondRead()
		{
			// Reading twice across a change shows the getter reads the Java field each time and
			// does not cache it.
			var auth = new AndroidJavaClass(Sdk + "Auth");
			auth.SetStatic("BELTARIX_SECRET", "s1");
			Assert.Equal("s1", C.Auth.BELTARIX_SECRET);
			auth.SetStatic("BELTARIX_SECRET", "s2");
			Assert.Equal("s2", C.Auth.BELTARIX_SECRET);
		}

		[Fact]
		public void SdkGetters_EachReadTheirOwnClassAndField()
		{
			Put("Auth", "BELTARIX_SECRET", "AUTHORIZATION", "ACCESS_TOKEN", "REFRESH_TOKEN", "BELTARIX_ID");
			Put("AppConfig", "INITIAL_CONFIG");
			// Decoys on the outer class: LeaderBoardType must not read them.
			Put("LeaderBoard", "TYPE", "START", "LIMIT", "TIMESPAN", "WINS", "PLAYED", "LEVEL");
			Put("LeaderBoard$LeaderBoardType", "WINS", "PLAYED", "LEVEL");
			Assert.Equal(new[]
			{
				"Auth.BELTARIX_SECRET", "Auth.AUTHORIZATION", "Auth.ACCESS_TOKEN", "Auth.REFRESH_TOKEN", "Auth.BELTARIX_ID",
				"AppConfig.INITIAL_CONFIG", "LeaderBoard.TYPE", "LeaderBoard.START", "LeaderBoard.LIMIT", "LeaderBoard.TIMESPAN",
				"LeaderBoard$LeaderBoardType.WINS", "LeaderBoard$LeaderBoardType.PLAYED", "LeaderBoard$LeaderBoardType.LEVEL",
			}, new[]
			{
				C.Auth.BELTARIX_SECRET, C.Auth.AUTHORIZATION, C.Auth.ACCESS_TOKEN, C.Auth.REFRESH_TOKEN, C.Auth.BELTARIX_ID,
				C.AppConfig.INITIAL_CONFIG, C.LeaderBoard.TYPE, C.LeaderBoard.START, C.LeaderBoard.LIMIT, C.LeaderBoard.TIMESPAN,
				C.LeaderBoard.LeaderBoardType.WINS, C.LeaderBoard.LeaderBoardType.PLAYED, C.LeaderBoard.LeaderBoardType.LEVEL,
			});
		}

		[Fact]
		public void DictionaryToHashMap_PutsEachPair()
		{
			var map = CSharpUtil.getHashMapFromDictionary(new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" });
			Assert.Equal("java.util.HashMap", JavaClassOf(map));
			Assert.Equal("1", map.Call<string>("get", "a"));
			Assert.Equal("2", map.Call<string>("get", "b"));
		}

		[Fact]
		public void DictionaryObjectToHashMap_BoxesEachValueAsItsJavaType()
		{
			// Each C# value type must become its boxed Java type: int to Integer, long to Long,
			// float to Float, double to Double, bool to Boolean.
			var values = new Dictionary<string, object> { ["s"] = "x", ["i"] = 7, ["l"] = 8L, ["f"] = 1.5f, ["d"] = 2.5, ["b"] = true };
			var types = new[] { "String", "Integer", "Long", "Float", "Double", "Boolean" };
			var map = CSharpUtil.getHashMapFromDictionaryObject(values);
			int n = 0;
			// types[n++] lines up with the values only while the dictionary enumerates in
			// insertion order, which holds for one built by adds alone.
			foreach (var kv in values)
			{
				Assert.Equal("java.lang." + types[n++], JavaClassOf(map.Call<AndroidJavaObject>("get", kv.Key)));
				Assert.Equal(kv.Value, map.Call<object>("get", kv.Key));
			}
		}

		[Fact]
		public void ListToArrayList_KeepsOrder_NullGivesNull()
		{
			var list = CSharpUtil.getArrayListFromList(new List<string> { "a", "b" });
			Assert.Equal("java.util.ArrayList", JavaClassOf(list));
			Assert.Equal(2, list.Call<int>("size"));
			Assert.Equal("a", list.Call<string>("get", 0));
			Assert.Equal("b", list.Call<string>("get", 1));
			// A null list gives null, while a null map gives an empty dictionary below.
			Assert.Null(CSharpUtil.getArrayListFromList(null));
		}

		[Fact]
		public void HashMapToDictionary_CopiesEveryEntry_NullGivesEmpty()
		{
			var map = new AndroidJavaObject("java.util.HashMap");
			map.Call<AndroidJavaObject>("put", "a", "1");
			map.Call<AndroidJavaObject>("put", "b", "2");
			Assert.Equal(new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" }, CSharpUtil.getDictionaryFromHashMap(map));
			Assert.Empty(CSharpUtil.getDictionaryFromHashMap(null));
		}

		[Fact]
		public void StringArrayToJava_IsAStringArrayOfTheValues()
		{
			var array = CSharpUtil.javaArrayFromCS(new[] { "x", "y" });
			var reflect = new AndroidJavaClass("java.lang.reflect.Array");
			// "[Ljava.lang.String;" is Java's name for a String array, so the result is typed, not
			// an Object array.
			Assert.Equal("[Ljava.lang.String;", JavaClassOf(array));
			Assert.Equal(2, reflect.CallStatic<int>("getLength", array));
			Assert.Equal("x", reflect.CallStatic<string>("get", array, 0));
			Assert.Equal("y", reflect.CallStatic<string>("get", array, 1));
		}
	}
}
