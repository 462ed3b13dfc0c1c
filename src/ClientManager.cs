using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's server client. Each call is one request to serverUrl, run as a coroutine, with the
/// signed-in name added. Answers are plain text: a list comes one record a line, its fields
/// tab-separated; a post answers "success" when the server took it.
/// </summary>
public class ClientManager : Singleton<ClientManager>
{
	public string serverUrl;

	public void GetRandomQuestions(Action<List<QuestionStruct>> onComplete)
	{
		StartCoroutine(GetList("questions?", 10, ToQuestion, onComplete));
	}

	public void GetQuestion(string id, Action<List<QuestionStruct>> onComplete)
	{
		StartCoroutine(GetList("question?id=" + WWW.EscapeURL(id), 10, ToQuestion, onComplete));
	}

	public void GetComments(string questionId, Action<List<Comment>> onComplete)
	{
		StartCoroutine(GetList("comments?question=" + WWW.EscapeURL(questionId), 6, f => new Comment(f[0], f[1], f[2], f[3], f[4], f[5]), onComplete));
	}

	public void GetReplies(string commentId, Action<List<Reply>> onComplete)
	{
		StartCoroutine(GetList("replies?comment=" + WWW.EscapeURL(commentId), 6, f => new Reply(f[0], f[1], f[2], f[3], f[4], f[5]), onComplete));
	}

	public void PostQuestion(string title, string firstChoice, string secondChoice, string extraInformation, Action<string> onComplete)
	{
		StartCoroutine(Post("post_question?title=" + WWW.EscapeURL(title) + "&first=" + WWW.EscapeURL(firstChoice) + "&second=" + WWW.EscapeURL(secondChoice) + "&info=" + WWW.EscapeURL(extraInformation), onComplete));
	}

	/// <summary>
	/// choice is 0 for the first option and 1 for the second.
	/// </summary>
	public void PostVote(string questionId, int choice, Action<string> onComplete)
	{
		StartCoroutine(Post("post_vote?question=" + WWW.EscapeURL(questionId) + "&choice=" + choice, onComplete));
	}

	public void PostComment(string questionId, string text, string votedOn, Action<string> onComplete)
	{
		StartCoroutine(Post("post_comment?question=" + WWW.EscapeURL(questionId) + "&text=" + WWW.EscapeURL(text) + "&voted=" + WWW.EscapeURL(votedOn), onComplete));
	}

	public void PostReply(string commentId, string text, string votedOn, Action<string> onComplete)
	{
		StartCoroutine(Post("post_reply?comment=" + WWW.EscapeURL(commentId) + "&text=" + WWW.EscapeURL(text) + "&voted=" + WWW.EscapeURL(votedOn), onComplete));
	}

	public void PostAgreeComment(string commentId, Action<string> onComplete)
	{
		StartCoroutine(Post("agree_comment?comment=" + WWW.EscapeURL(commentId), onComplete));
	}

	public void PostAgreeReply(string replyId, Action<string> onComplete)
	{
		StartCoroutine(Post("agree_reply?reply=" + WWW.EscapeURL(replyId), onComplete));
	}

	static QuestionStruct ToQuestion(string[] f)
	{
		return new QuestionStruct(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9]);
	}

	/// <summary>
	/// GetUsername escapes the name, so it goes straight into the query string.
	/// </summary>
	WWW Request(string query)
	{
		return new WWW(serverUrl + query + Singleton<LoginManager>.Instance.GetUsername(true));
	}

	/// <summary>
	/// A failed request gives its error text, which does not start with "success".
	/// </summary>
	IEnumerator Post(string query, Action<string> onComplete)
	{
		WWW www = Request(query);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("Request failed: " + query + " " + www.error);
			onComplete(www.error);
			yield break;
		}
		onComplete(www.text);
	}

	/// <summary>
	/// Records without fieldCount fields are skipped. A failed request gives an empty list.
	/// </summary>
	IEnumerator GetList<T>(string query, int fieldCount, Func<string[], T> create, Action<List<T>> onComplete)
	{
		WWW www = Request(query);
		yield return www;

		List<T> records = new List<T>();
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("Request failed: " + query + " " + www.error);
		}
		else
		{
			foreach (string line in www.text.Split('\n'))
			{
				string[] fields = line.Split('\t');
				if (fields.Length == fieldCount)
				{
					records.Add(create(fields));
				}
			}
		}
		onComplete(records);
	}
}
