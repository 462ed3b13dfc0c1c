/*
 * Handles a code-based sign-in through the Twitter API and keeps the result in PlayerPrefs.
 * Click_GetAccessToken fetches a request token and opens the authorization page; the user types
 * the code into input_codeField, and Click_SubmitAccessToken trades it for an access token. A
 * successful exchange stores the flag, ids and tokens and shows a welcome line, while a failure
 * clears them. waitingForRequest allows one request at a time and each callback releases it.
 * GetUsername turns the stored screen name into a query fragment.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginManager : Singleton<LoginManager>
{
	/// <summary>
	/// PlayerPrefs keys; the logged-in flag holds "1" or "0".
	/// </summary>
	const string PLAYER_PREFS_TWITTER_LOGGED_IN = "TwitterLoggedIn";
	const string PLAYER_PREFS_TWITTER_PIN = "TwitPin";
	const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";
	const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";
	const string PLAYER_PREFS_TWITTER_USER_TOKEN = "TwitterUserToken";
	const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";

	private bool twitterSignedIn;

	public string CONSUMER_KEY;
	public string CONSUMER_SECRET;

	private Twitter.RequestTokenResponse m_RequestTokenResponse;
	private Twitter.AccessTokenResponse m_AccessTokenResponse;
	private bool waitingForRequest;

	public InputField input_codeField;
	public Text text_usernameField;

	/// <summary>
	/// Example: signed in as abc, it gives "&amp;username=abc" with includeSymbol and
	/// "username=abc" without; a missing flag defaults to "0" and, like an empty stored name,
	/// yields an empty string.
	/// </summary>
	public string GetUsername(bool includeSymbol)
    {
		if(PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_LOGGED_IN, "0") == "1")
        {
			string name = GetTwitterName();

			if (name == string.Empty)
            {
				return string.Empty;
            }

			return (includeSymbol ? "&" : string.Empty) + "username=" + GetTwitterName();
		}
		else
        {
			return string.Empty;
		}
	}

	string GetTwitterName()
    {
		// Escaped so the screen name can sit inside a query string.
		return WWW.EscapeURL(PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME));
	}

	public void Show()
	{
		LoadTwitterUserInfo();
		UpdatePage();
	}

	/// <summary>
	/// Missing keys read as empty strings, so the log line appears only when all four stored values
	/// are present.
	/// </summary>
	private void LoadTwitterUserInfo()
	{
		m_AccessTokenResponse = new Twitter.AccessTokenResponse();
		m_AccessTokenResponse.UserId = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_ID);
		m_AccessTokenResponse.ScreenName = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
		m_AccessTokenResponse.Token = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN);
		m_AccessTokenResponse.TokenSecret = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);

		if (!string.IsNullOrEmpty(m_AccessTokenResponse.UserId) && !string.IsNullOrEmpty(m_AccessTokenResponse.ScreenName) && !string.IsNullOrEmpty(m_AccessTokenResponse.Token) && !string.IsNullOrEmpty(m_AccessTokenResponse.TokenSecret))
		{
			string succeededMessage = "LoadTwitterUserInfo - succeeded";
			succeededMessage += "\n    UserId : " + m_AccessTokenResponse.UserId;
			succeededMessage += "\n    ScreenName : " + m_AccessTokenResponse.ScreenName;
			print(succeededMessage);
		}
	}

	public void Click_GetAccessToken()
	{
		if (waitingForRequest == true)
			return;

		waitingForRequest = true;
		// The flag stays set until OnRequestTokenCallback runs, so repeated taps start no second
		// request.
		StartCoroutine(Twitter.API.GetRequestToken(CONSUMER_KEY, CONSUMER_SECRET, new Twitter.RequestTokenCallback(this.OnRequestTokenCallback)));
	}

	public void Click_SubmitAccessToken()
	{
		if (waitingForRequest == true || m_RequestTokenResponse == null)
			return;

		waitingForRequest = true;
		// Needs a request token from an earlier successful Click_GetAccessToken. Until then
		// m_RequestTokenResponse is unset, and the check above ignores the tap.
		StartCoroutine(Twitter.API.GetAccessToken(CONSUMER_KEY, CONSUMER_SECRET, m_RequestTokenResponse.Token, input_codeField.text, new Twitter.AccessTokenCallback(this.OnAccessTokenCallback)));
	}

	/// <summary>
	/// The saved response supplies the token that Click_SubmitAccessToken later sends with the
	/// typed code.
	/// </summary>
	void OnRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
	{
		waitingForRequest = false;

		if (success)
		{
			string succeededMessage = "OnRequestTokenCallback - succeeded";
			print(succeededMessage);

			m_RequestTokenResponse = response;

			Twitter.API.OpenAuthorizationPage(response.Token);
		}
		else
		{
			print("OnRequestTokenCallback - failed.");
		}
	}

	void OnAccessTokenCallback(bool success, Twitter.AccessTokenResponse response)
	{
		waitingForRequest = false;

		if (success)
		{
			string succeededMessage = "OnAccessTokenCallback - succeeded";
			succeededMessage += "\n    UserId : " + response.UserId;
			succeededMessage += "\n    ScreenName : " + response.ScreenName;
			print(succeededMessage);


			// All five values are saved so GetUsername, UpdatePage and LoadTwitterUserInfo see the
			// sign-in after a restart.
			m_AccessTokenResponse = response;
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_LOGGED_IN, "1");
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, response.UserId);
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, response.ScreenName);
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, response.Token);
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, response.TokenSecret);
			UpdatePage();
		}
		else
		{
			// A failed exchange also drops any earlier sign-in, not just this attempt.
			ClearPrefs();
			UpdatePage();
			print("OnAccessTokenCallback - failed.");
		}
	}

	public void UpdatePage()
	{
		// With no key stored, GetString returns an empty string, which counts as signed out.
		if (PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_LOGGED_IN) == "1")
		{
			text_usernameField.text = "Welcome,\n" + PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME) + "!";
		}
		else
		{
			text_usernameField.text = string.Empty;
		}
	}

	/// <summary>
	/// Writes "0" and empty values, which every reader here treats as signed out.
	/// </summary>
	public void ClearPrefs()
    {
		m_AccessTokenResponse = new Twitter.AccessTokenResponse();

		PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_LOGGED_IN, "0");
		PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, string.Empty);
		PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, string.Empty);
		PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, string.Empty);
		PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, string.Empty);
	}
}
