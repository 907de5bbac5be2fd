// Stand-in for the Facebook.Unity SDK's sign-in and Graph API calls: no network; it answers for the user id a host or test names.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
		IList<object> ResultList { get; }
	}

	/// <summary>A sign-in session: the user's id, the token string and the granted permissions.</summary>
	public class AccessToken
	{
		static readonly AccessToken sNone = new AccessToken(null, null, new string[0]);

		public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = new List<string>(permissions ?? new string[0]).AsReadOnly();
			ExpirationTime = DateTime.UtcNow.AddDays(60);
			LastRefresh = DateTime.UtcNow;
		}

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public DateTime? LastRefresh { get; private set; }

		/// <summary>
		/// The session of the signed-in user. Never null in the stand-in: while nobody is signed in
		/// it is an empty token (no user id, no token string, no permissions).
		/// </summary>
		public static AccessToken CurrentAccessToken
		{
			get { return FacebookStandIn.Session ?? sNone; }
		}
	}

	/// <summary>
	/// The SDK's entry points. There is no real sign-in: a login succeeds for
	/// FacebookStandIn.StandInUserId, or is cancelled when that is null. Callbacks run at once,
	/// before the call returns.
	/// </summary>
	public static class FB
	{
		public static bool IsLoggedIn
		{
			get { return FacebookStandIn.Session != null; }
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			FacebookStandIn.LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			FacebookStandIn.LogIn(permissions, callback);
		}

		public static void LogOut()
		{
			FacebookStandIn.Session = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			FacebookStandIn.Graph(query, method, callback, formData, null);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
		{
			FacebookStandIn.Graph(query, method, callback, null, formData);
		}
	}
}
