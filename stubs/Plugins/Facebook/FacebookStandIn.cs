// Stand-in for the Facebook service behind the Facebook.Unity SDK: the settings a host or test gives, the session, and the Graph calls made (an upload's files go to the log).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>One FB.API call as the scripts made it.</summary>
	public class GraphCall
	{
		public string Query;
		public HttpMethod Method;
		/// <summary>The form fields, for the overload that takes a dictionary (else null).</summary>
		public IDictionary<string, string> FormData;
		/// <summary>The form, for the overload that takes a WWWForm, such as the screenshot upload (else null).</summary>
		public WWWForm Form;
		/// <summary>What the call was answered with.</summary>
		public IGraphResult Result;
	}

	/// <summary>
	/// Settings and records of the sign-in stand-in. A host or a test names the user with
	/// StandInUserId (null: nobody, so every login is cancelled). Graph calls are kept in
	/// GraphCalls. Reset forgets the session and the records but keeps the settings.
	/// </summary>
	public static class FacebookStandIn
	{
		/// <summary>The Facebook user id a login succeeds with; null makes every login answer "cancelled".</summary>
		public static string StandInUserId;

		/// <summary>Token string handed out at login; when null, "stand-in-token-" + the user id.</summary>
		public static string StandInTokenString;

		/// <summary>Profile fields a "me" query answers with (besides the id).</summary>
		public static string StandInFirstName = "Stand";
		public static string StandInLastName = "In";
		public static string StandInEmail = "stand.in@example.com";

		/// <summary>Every FB.API call, in order.</summary>
		public static readonly List<GraphCall> GraphCalls = new List<GraphCall>();

		/// <summary>The FB.API calls made with a WWWForm (the screenshot upload "me/photos"), in order.</summary>
		public static List<GraphCall> Uploads
		{
			get { return GraphCalls.FindAll(c => c.Form != null); }
		}

		/// <summary>The signed-in session, or null.</summary>
		internal static AccessToken Session;

		public static void Reset()
		{
			Session = null;
			GraphCalls.Clear();
		}

		internal static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			string userId = StandInUserId;
			if (string.IsNullOrEmpty(userId))
			{
				// The person closed the sign-in dialog: no session, nothing changes.
				answer["cancelled"] = true;
				if (callback != null) callback(new LoginResult(null, answer, true, null));
				return;
			}

			// Permissions add up over logins by the same user, as granted permissions do.
			List<string> granted = new List<string>();
			if (Session != null && Session.UserId == userId) granted.AddRange(Session.Permissions);
			if (permissions != null)
				foreach (string permission in permissions)
					if (!granted.Contains(permission)) granted.Add(permission);

			string token = StandInTokenString ?? "stand-in-token-" + userId;
			Session = new AccessToken(token, userId, granted);
			answer["user_id"] = userId;
			answer["access_token"] = token;
			answer["granted_permissions"] = new List<object>(granted);
			answer["expiration_timestamp"] = ((DateTimeOffset)Session.ExpirationTime).ToUnixTimeSeconds().ToString();
			if (callback != null) callback(new LoginResult(null, answer, false, Session));
		}

		internal static void Graph(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData, WWWForm form)
		{
			GraphCall call = new GraphCall { Query = query, Method = method, FormData = formData, Form = form };
			GraphCalls.Add(call);
			if (form != null)
				foreach (Tuple<string, byte[], string, string> file in form.Files)
					Debug.Log("Facebook upload " + query + ": " + file.Item3 + ", " + file.Item2.Length + " bytes");

			Dictionary<string, object> answer = new Dictionary<string, object>();
			string error = null;
			if (Session == null)
			{
				error = "An active access token must be used to query information about the current user.";
				Dictionary<string, object> details = new Dictionary<string, object>();
				details["message"] = error;
				details["type"] = "OAuthException";
				details["code"] = 2500;
				answer["error"] = details;
			}
			else
			{
				string path = (query ?? string.Empty).TrimStart('/');
				int question = path.IndexOf('?');
				if (question >= 0) path = path.Substring(0, question);
				if (method == HttpMethod.GET && path == "me")
				{
					answer["id"] = Session.UserId;
					answer["first_name"] = StandInFirstName;
					answer["last_name"] = StandInLastName;
					answer["email"] = StandInEmail;
				}
				else if (method == HttpMethod.POST)
				{
					// A post (such as a photo upload) gets the id of what it made.
					answer["id"] = (GraphCalls.Count).ToString();
				}
				else
				{
					answer["id"] = Session.UserId;
				}
			}

			call.Result = new GraphResult(error, answer);
			if (callback != null) callback(call.Result);
		}
	}

	class Result : IResult
	{
		public Result(string error, Dictionary<string, object> answer, bool cancelled)
		{
			Error = error;
			ResultDictionary = answer;
			Cancelled = cancelled;
			RawResult = System.Text.Json.JsonSerializer.Serialize(answer);
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }

		public override string ToString() { return RawResult; }
	}

	class LoginResult : Result, ILoginResult
	{
		public LoginResult(string error, Dictionary<string, object> answer, bool cancelled, AccessToken token)
			: base(error, answer, cancelled)
		{
			AccessToken = token;
		}

		public AccessToken AccessToken { get; private set; }
	}

	class GraphResult : Result, IGraphResult
	{
		public GraphResult(string error, Dictionary<string, object> answer)
			: base(error, answer, false)
		{
			ResultList = new List<object>();
		}

		public IList<object> ResultList { get; private set; }
	}
}
