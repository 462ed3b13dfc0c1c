/*
 * Plain holder for one reply, keeping every field as the string given, including votes and
 * votedOn, with no parsing.
 */
using UnityEngine;

public class Reply
{
	public string primaryKey;
	public string username;
	public string comment;
	public string date;
	public string votes;
	public string votedOn;
	public Reply(string primaryKey, string username, string comment, string date, string votes, string votedOn)
	{
		this.primaryKey = primaryKey;
		this.username = username;
		this.comment = comment;
		this.date = date;
		this.votes = votes;
		this.votedOn = votedOn;
	}
}
