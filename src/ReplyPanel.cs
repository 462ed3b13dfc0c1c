/*
 * A pooled row that shows one reply. Setup writes the shaped right-to-left username and comment,
 * the vote count, and a colour from commentState chosen by votedOn. Click_Agree posts one agree
 * per Setup through ClientManager, and a response starting with "success" raises both the shown
 * and the stored count. The pool treats the row as free only after MakeAvailable has deactivated
 * it and cleared the anchored flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReplyPanel : PoolObject
{
    public TMPro.TMP_Text textUsername;
    public TMPro.TMP_Text textComment;
    public Text textVotes;
    public Image agreeImage;
    public Image colorBar;
    public Reply reply;
    public Image colorGradient;
    public CommentState commentState;

    bool agreed = false;
    bool getReplies = false;

    bool anchored = false;

    string ReverseText(string source)
    {
        char[] chars = new char[source.Length];

        for (int i = 0; i <= source.Length - 1; i++)
        {
            chars[chars.Length - 1 - i] = source[i];
        }
        return new string(chars);
    }

    public void Setup(QuestionStruct question, Reply reply)
    {
        this.reply = reply;

        agreed = false;
        getReplies = false;
        // Marks the row as in use, so IsAvailable stays false even if the object is deactivated
        // some other way.
        anchored = true;

        textUsername.isRightToLeftText = true;
        var userName = ArabicSupport.ArabicFixer.Fix(reply.username);
        textUsername.text = ReverseText(userName);

        textComment.isRightToLeftText = true;

        var comment = ArabicSupport.ArabicFixer.Fix(reply.comment);
        textComment.text = ReverseText(comment);
        textVotes.text = "+" + reply.votes;

        // "1" and "2" select the first and second choice colours. Any other value, including null,
        // uses the neutral colour.
        if (reply.votedOn == "1")
        {
            colorBar.color = commentState.firstChoiceColor;
            agreeImage.color = commentState.firstChoiceColor;
        }
        else if (reply.votedOn == "2")
        {
            colorBar.color = commentState.secondChoiceColor;
            agreeImage.color = commentState.secondChoiceColor;
        }
        else
        {
            colorBar.color = commentState.neutralColor;
            agreeImage.color = commentState.neutralColor;
        }
    }

    public void Click_Agree()
    {
        if (agreed == false)
        {
            // The flag is set before the request, so repeat clicks send nothing more. It stays set
            // after a failed request until the next Setup.
            agreed = true;
            ClientManager.Instance.PostAgreeReply(reply.primaryKey, OnAgreeComplete);
        }
    }

    public void OnAgreeComplete(string value)
    {
        if (value.StartsWith("success"))
        {
            UpdateAgreeText();
        }
    }

    private void UpdateAgreeText()
    {
        try
        {
            // For example, votes "4" shows "+5" and stores "5". If votes does not parse, the catch
            // rewrites the unchanged count and the stored value is left as it was.
            textVotes.text = "+" + (int.Parse(reply.votes) + 1);
            reply.votes = (int.Parse(reply.votes) + 1).ToString();
        }
        catch
        {
            textVotes.text = "+" + reply.votes;
        }
    }

    public override void MakeAvailable()
    {
        // Deactivating the object and clearing anchored together are what make IsAvailable return
        // true again.
        gameObject.SetActive(false);
        anchored = false;
        base.MakeAvailable();
    }

    public override bool IsAvailable()
    {
        return (gameObject.activeSelf == false && anchored == false );
    }
}
