using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the favourites list. Choosing it fetches its question, which the dashboard puts right
/// after the current one.
/// </summary>
public class FavoritePanel : PoolObject
{
	public Text textTitle;

	string questionId;

	public void Setup(string text, string id)
	{
		textTitle.text = text;
		questionId = id;
	}

	public void Click_Choose()
	{
		Singleton<ClientManager>.Instance.GetQuestion(questionId, Singleton<Common>.Instance.dashboard.OnGetQuestionComplete);
	}
}
