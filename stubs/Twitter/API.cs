// Stand-in for the Twitter sign-in library, which can't be had here. A request token is a new
// random one; its authorization page, where the real service shows the user a PIN, prints that
// PIN; only that PIN trades the token for a user: the screen name of the TWITTER_SCREEN_NAME
// setting, or the system's user name. The consumer key and secret are taken as given.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Twitter
{
	public class RequestTokenResponse
	{
		public string Token;
		public string TokenSecret;
	}

	public class AccessTokenResponse
	{
		public string Token;
		public string TokenSecret;
		public string UserId;
		public string ScreenName;
	}

	public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);

	public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);

	public class API
	{
		static Dictionary<string, string> pins = new Dictionary<string, string>();

		public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
		{
			yield return null;
			RequestTokenResponse response = new RequestTokenResponse { Token = NewToken(), TokenSecret = NewToken() };
			pins[response.Token] = Random.Shared.Next(1000000, 10000000).ToString();
			callback(true, response);
		}

		public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
		{
			yield return null;
			if (!pins.TryGetValue(requestToken, out string expected) || expected != pin)
			{
				callback(false, null);
				yield break;
			}
			pins.Remove(requestToken);
			string screenName = Environment.GetEnvironmentVariable("TWITTER_SCREEN_NAME") ?? Environment.UserName;
			callback(true, new AccessTokenResponse { UserId = Random.Shared.Next().ToString(), ScreenName = screenName, Token = NewToken(), TokenSecret = NewToken() });
		}

		public static void OpenAuthorizationPage(string requestToken)
		{
			Debug.Log("Authorization page: PIN " + pins[requestToken]);
		}

		static string NewToken()
		{
			return Guid.NewGuid().ToString("N");
		}
	}
}
