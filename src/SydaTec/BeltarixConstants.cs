/*
 * Holds string keys, integer codes and constant groups shared with an Android Java layer. Most
 * nested classes are plain literals. Auth, AppConfig, LeaderBoard and LeaderBoardType instead read
 * static string fields from matching Java nested classes through AndroidJavaClass handles, which
 * are created when each class is first used. Their getters call into Java on every read and return
 * null if the handle is null. Fields declared const are fixed at compile time, while the plain
 * static ones can be reassigned at runtime.
 */
using UnityEngine;


namespace SydaTec
{
	public static class BeltarixConstants
	{
		/// <summary>
		/// A mutable static rather than a const, so it can be switched at runtime.
		/// </summary>
		public static bool DEBUG = false;
		
		public static class LogLevel
		{
			/// <summary>
			/// ERROR takes the default value 0; the levels rise with verbosity up to VERBOSE at 4,
			/// and NONE at 5 sits above them all.
			/// </summary>
			public static int ERROR;
			public static int WARN = 1;
			public static int INFO = 2;
			public static int DEBUG = 3;
			public static int VERBOSE = 4;
			public static int NONE = 5;
		}

		/// <summary>
		/// Store product identifiers for three in-app currency purchases. As consts, their values
		/// are copied into calling code at compile time.
		/// </summary>
		public const string IN_APP_CURRENCY_10 = "com.beltarix.throneofbali.inapp_currency_10";
		public const string IN_APP_CURRENCY_20 = "com.beltarix.throneofbali.inapp_currency_20";
		public const string IN_APP_CURRENCY_30 = "com.beltarix.throneofbali.inapp_currency_30";
		
		/// <summary>
		/// Key names under which social login data is stored.
		/// </summary>
		public class Social
		{
			public static string ACCESS_TOKEN = "social_access_token";
			public static string REFRESH_TOKEN = "social_refresh_token";
			public static string USER_ID = "social_user_id";
		}

		public static class Auth
		{
			/// <summary>
			/// Uses the Java binary class name, with '$' marking the nested class; the handle is
			/// built by the static initializer on first access to Auth.
			/// </summary>
			private static AndroidJavaClass cobj = new AndroidJavaClass("in/co/cc/nsdk/constants/BeltarixConstants$Auth");
			
			/// <summary>
			/// Reads the Java static field of the same name on every access, or returns null if the
			/// handle is null; the properties below follow the same pattern.
			/// </summary>
			public static string BELTARIX_SECRET
			{
				get 
				{
					string returnObj = null;
					if (cobj != null) 
					{
						returnObj = cobj.GetStatic<string>("BELTARIX_SECRET");
					}
					return returnObj; 
				}
			}
			
			public static string AUTHORIZATION
			{
				get 
				{
					string returnObj = null;
					if (cobj != null) 
					{
						returnObj = cobj.GetStatic<string>("AUTHORIZATION");
					}
					return returnObj; 
				}
			}
			
			public static string ACCESS_TOKEN
			{
				get 
				{
					string returnObj = null;
					if (cobj != null) 
					{
						returnObj = cobj.GetStatic<string>("ACCESS_TOKEN");
					}
					return returnObj; 
				}
			}
			
			public static string REFRESH_TOKEN
			{
				get 
				{
					string returnObj = null;
					if (cobj != null) 
					{
						returnObj = cobj.GetStatic<string>("REFRESH_TOKEN");
					}
					return returnObj; 
				}
			}
			
			public static string BELTARIX_ID
			{
				get 
				{
					string returnObj = null;
					if (cobj != null) 
					{
						returnObj = cobj.GetStatic<string>("BELTARIX_ID");
					}
					return returnObj; 
				}
			}
		}

		public static class AppConfig
		{
			/// <summary>
			/// Same read-through pattern, applied to the Java app-config class.
			/// </summary>
			private static AndroidJavaClass cobj = new AndroidJavaClass("in/co/cc/nsdk/constants/BeltarixConstants$AppConfig");
			
			public static string INITIAL_CONFIG
			{
				get 
				{
					string returnObj = null;
					if (cobj != null) 
					{
						returnObj = cobj.GetStatic<string>("INITIAL_CONFIG");
					}
					return returnObj; 
				}
			}
		}

		/// <summary>
		/// Key names used when building score payloads.
		/// </summary>
		public static class Score
		{
			public static string LEVEL = "level";
			public static string XP = "xp";
			public static string HP = "hp";
			public static string RP = "rp";
			
			public static string SCORE = "score";
			public static string SESSION_ID = "session_id";
			public static string TURN_BASED = "turn_based";
			public static string HAS_ROUNDS = "has_rounds";
			public static string AUTO_SWITCH_TURN = "auto_switch_turn";
			public static string ENABLE_FB_LOGIN = "fb_client_id";
			public static string ACTION = "action";
			public static string RESULT = "result";
			public static string SEND_NOTIFICATION = "send_notifcation";
			public static string SWITCH_TURN = "switch_turn";
			public static string ACTION_DATA = "data";
		}

		/// <summary>
		/// Key names used for opponent queries.
		/// </summary>
		public static class Opponent
		{
			public static string COMPARE = "compare";
			public static string DELTA = "delta";
			public static string EPSILON = "epsilon";
			public static string START = "start";
			public static string LIMIT = "limit";
			public static string EXCLUDE_FRIENDS = "exclude_friends";
		}

		/// <summary>
		/// Key names for challenge data. Their values are camelCase, unlike the snake_case keys in
		/// Score.
		/// </summary>
		public class Challenge
		{
			public static string OPPONENT_ID = "opponentId";
			public static string OPPONENT_MODE = "opponentMode";
			public static string SCORE = "score";
			public static string NOTIFY = "notify";
			public static string FINISHED = "finished";
			public static string ROLL_OVER = "rollover";
			public static string OPEN_STATES = "openStates";
			public static string SESSION_ID = "sessionId";
		}

		public static class Notification
		{
			public static string GOOGLE_APP_ID = "GOOGLE_APP_ID";
		}

		public static class LeaderBoard
		{
			/// <summary>
			/// Same read-through pattern; LeaderBoardType declares its own cobj, which hides this
			/// one inside that class.
			/// </summary>
			private static AndroidJavaClass cobj = new AndroidJavaClass("in/co/cc/nsdk/constants/BeltarixConstants$LeaderBoard");
			
			public static string TYPE
			{
				get 
				{
					string returnObj = null;
					if (cobj != null) 
					{
						returnObj = cobj.GetStatic<string>("TYPE");
					}
					return returnObj; 
				}
			}
			
			public static string START
			{
				get 
				{
					string returnObj = null;
					if (cobj != null) 
					{
						returnObj = cobj.GetStatic<string>("START");
					}
					return returnObj; 
				}
			}
			
			public static string LIMIT
			{
				get 
				{
					string returnObj = null;
					if (cobj != null) 
					{
						returnObj = cobj.GetStatic<string>("LIMIT");
					}
					return returnObj; 
				}
			}
			
			public static string TIMESPAN
			{
				get 
				{
					string returnObj = null;
					if (cobj != null) 
					{
						returnObj = cobj.GetStatic<string>("TIMESPAN");
					}
					return returnObj; 
				}
			}
			
			
			public static class LeaderBoardType 
			{
				private static AndroidJavaClass cobj = new AndroidJavaClass("in/co/cc/nsdk/constants/BeltarixConstants$LeaderBoard$LeaderBoardType");
				
				public static string WINS
				{
					get 
					{
						string returnObj = null;
						if (cobj != null) 
						{
							returnObj = cobj.GetStatic<string>("WINS");
						}
						return returnObj; 
					}
				}
				
				public static string PLAYED
				{
					get 
					{
						string returnObj = null;
						if (cobj != null) 
						{
							returnObj = cobj.GetStatic<string>("PLAYED");
						}
						return returnObj; 
					}
				}
				
				public static string LEVEL
				{
					get 
					{
						string returnObj = null;
						if (cobj != null) 
						{
							returnObj = cobj.GetStatic<string>("LEVEL");
						}
						return returnObj; 
					}
				}
			}
		}

		/// <summary>
		/// A lower number means higher priority, running from IMMEDIATE at 0 to LOW at 3.
		/// </summary>
		public static class Priority
		{
			public static int LOW = 3;
			public static int NORMAL = 2;
			public static int HIGHT = 1;
			public static int IMMEDIATE = 0;
			/// <summary>
			/// Static initializers run in textual order, so DEFAULT copies NORMAL's value 2;
			/// reassigning NORMAL later does not change it.
			/// </summary>
			public static int DEFAULT = NORMAL;
		}

		public static class Billing
		{
			/// <summary>
			/// Same value as ActivityRequestCode.GOOGLEIAB_RESULTCODE, but the two are separate
			/// fields, so changing one leaves the other alone.
			/// </summary>
			public static int GOOGLEIAB_RESULTCODE = 2017;
		}

		/// <summary>
		/// Consecutive, distinct integer codes.
		/// </summary>
		public static class ActivityRequestCode
		{
			public static int FACEBOOK_REQUEST = 2015;
			public static int GOOGLE_REQUEST = 2016;
			public static int GOOGLEIAB_RESULTCODE = 2017;
			public static int REWARD_HTML_REQUEST_CODE = 2018;
			public static int GOOGLE_NATIVE_LOGIN_REQUEST = 2019;
			public static int SHARE_REQUESTCODE = 2020;
		}

		public static class DeepLink
		{
			/// <summary>
			/// Index modes numbered 0 and 1.
			/// </summary>
			public static class CONTENT_INDEX_MODE {
				public const int PUBLIC = 0;
				public const int PRIVATE = 1;
			}

			/// <summary>
			/// Share targets numbered 0 to 6.
			/// </summary>
			public static class ShareWith
			{
				public const int FACEBOOK = 0;
				public const int TWITTER = 1;
				public const int MESSAGE = 2;
				public const int EMAIL = 3;
				public const int FLICKR = 4;
				public const int GOOGLE_DOC = 5;
				public const int WHATS_APP = 6;
			}
		}

		public static class TryAndBuy
		{
			/// <summary>
			/// States numbered consecutively from 0 to 10.
			/// </summary>
			public static class TryAndBuyState
			{
				public const int NOT_ENABLED = 0;
				public const int NOT_INITIALIZED = 1;
				public const int PLAY_WITHOUT_AD = 2;
				public const int PLAY_WITH_AD = 3;
				public const int POPUP_SHOWN = 4;
				public const int POPUP_CLOSED = 5;
				public const int UNKNOWN = 6;
				public const int START_BILLING_PROCESS = 7;
				public const int PURCHASE_SUCCESSFUL = 8;
				public const int PURCHASE_FAILED = 9;
				public const int BACK_PRESSED = 10;
			}
		}
	}
}
