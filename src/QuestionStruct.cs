/*
 * Holds one two-option question with vote counts parsed from strings. It records the local user's
 * vote as 0 for none, 1 for first or 2 for second. Each option's share is formatted as a
 * percentage, and voting raises the local count before posting it through ClientManager.
 */
using System;
using UnityEngine;

public class QuestionStruct
{
	public string primaryKey;
	public string firstOption;
	public string secondOption;
	public string extraInformation;
	public string date;
	public int firstVoteCount;
	public int secondVoteCount;
	public string creator;
	public string title;

	public int vote;

	internal bool favorited;

	public QuestionStruct(
		string key,
		string q1, 
		string q2,
		string info,
		string v1,
		string v2,
		string date,
		string creator,
		string title,
		string vote)
	{
		primaryKey = key;
		firstOption = q1;
		secondOption = q2;
		extraInformation = info;
		// TryParse leaves 0 when the text is null or not a number.
		int.TryParse(v1,out firstVoteCount);
		int.TryParse(v2, out secondVoteCount);
		this.date = date;
		this.creator = creator;
		this.title = title;
		int.TryParse(vote, out this.vote);
	}

	/// <summary>
	/// Only the first vote has any effect, and a repeat call never reaches OnVoteComplete. The
	/// stored vote is 1 or 2, but the posted index is 0 or 1.
	/// </summary>
	public void OnVote(bool firstChoice, System.Action<string> OnVoteComplete)
	{
		if (vote == 0)
		{
			if (firstChoice)
			{
				vote = 1;
				firstVoteCount++;
				Singleton<ClientManager>.Instance.PostVote(primaryKey, 0, OnVoteComplete);
			}
			else
			{
				vote = 2;
				secondVoteCount++;
				Singleton<ClientManager>.Instance.PostVote(primaryKey, 1, OnVoteComplete);
			}
		}
	}

	public bool HasVoted()
	{
		return vote != 0;
	}
	public bool HasVotedOnTop()
	{
		return vote == 1;
	}
	public bool HasVotedOnBottom()
	{
		return vote == 2;
	}

	public string VotedOn()
	{
		if (HasVotedOnTop()) return "1";
		if (HasVotedOnBottom()) return "2";
		return "0";
	}

	public string GetFirstPercent()
	{
		 // Max(1, …) keeps the divisor nonzero, so no votes gives "0%"; for example, 1 of 3 gives
		 // 33.333…, which rounds to "33.3%".
		 float calc = ((float)firstVoteCount / Mathf.Max(1, firstVoteCount + secondVoteCount)) * 100;
		return (Math.Round((decimal)calc, 1).ToString() + "%");
	}

	public string GetSecondPercent()
	{
		float calc = ((float)secondVoteCount / Mathf.Max(1, firstVoteCount + secondVoteCount)) * 100;
		return (Math.Round((decimal)calc, 1).ToString() + "%");
	}

	public bool HasInfo()
	{
		return !string.IsNullOrEmpty(extraInformation);
	}

	/// <summary>
	/// Joins the key and title with a hyphen.
	/// </summary>
	public string AsFavorite()
	{
		return primaryKey + "-" + title;
	
	}
}
