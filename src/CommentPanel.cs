/*
 * Shows one comment as a pooled row. Setup fills in the right-to-left username and text, the vote
 * count and a color picked from votedOn, and clears replies left from the row's earlier use. The
 * agree and reply buttons call ClientManager with the comment's primaryKey, and results come back
 * through the callbacks. Replies are fetched once per Setup and passed to
 * commentState.LoadReplies; later clicks only toggle the reply panels.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

public class CommentPanel : PoolObject {

    public TMP_Text textUsername;
    public TMP_Text textComment;
    public Text textVotes;
    public TMP_Text textMoreLess;
    public Image agreeImage;
    public Image colorBar;
    public Comment comment;
    public CommentState commentState;
    public List<Reply> replies;
    public List<ReplyPanel> replyPanels;

    private bool agreed = false;
    internal bool dirtyReplies;
    internal bool replySubmitted;

    /// <summary>
    /// Reverses the character order, so "abc" becomes "cba" and an empty string stays empty; it is
    /// applied to ArabicFixer.Fix output before it goes into a field marked isRightToLeftText.
    /// </summary>
    private string ReverseText(string source) {
        char[] chars = new char[source.Length];

        for (int i = 0; i < source.Length; i++) {
            chars[chars.Length - 1 - i] = source[i];
        }

        return new string(chars);
    }

    public void Setup(QuestionStruct question, Comment comment) {
        this.comment = comment;
        // The panel is pooled, so these flags must be reset here, or a reused panel would keep the
        // old agree lock and skip fetching replies for the new comment.
        this.agreed = false;
        this.dirtyReplies = true;
        this.replySubmitted = false;

        textUsername.isRightToLeftText = true;
        string username = ArabicFixer.Fix(this.comment.username);
        textUsername.text = ReverseText(username);

        textComment.isRightToLeftText = true;
        string commentString = ArabicFixer.Fix(this.comment.comment);
        textComment.text = ReverseText(commentString);

        textVotes.text = "+" + this.comment.votes;
        textMoreLess.text = "ﺮﺜﻛﺃ";

        // Returns the previous comment's reply panels to the pool before this comment is shown.
        ClearReplies();

        // Because it is a string for some reason.
        if (this.comment.votedOn == "1") {
            colorBar.color = commentState.firstChoiceColor;
            agreeImage.color = commentState.firstChoiceColor;
        }
        else if (this.comment.votedOn == "2") {
            colorBar.color = commentState.secondChoiceColor;
            agreeImage.color = commentState.secondChoiceColor;
        }
        else {
            colorBar.color = commentState.neutralColor;
            agreeImage.color = commentState.neutralColor;
        }
    }

    public void Click_Agree() {
        // agreed is set before the request, so repeated clicks send one request per Setup even if
        // that request fails.
        if (!agreed) {
            agreed = true;
            Singleton<ClientManager>.Instance.PostAgreeComment(comment.primaryKey, OnAgreeComplete);
        }
    }

    public void Click_GetReplies() {
        // Only the first click after Setup fetches replies, and ShowHide is not called on that
        // path.
        if (dirtyReplies) {
            dirtyReplies = false;
            Singleton<ClientManager>.Instance.GetReplies(comment.primaryKey, OnGetReplyComplete);
        }
        else {
            ShowHide();
        }
    }

    public void ShowHide() {
        // The label text doubles as the toggle state: while it still holds the text set in Setup,
        // the panels are shown and the label switches; otherwise they are hidden and it switches
        // back. Each panel gets replies[i], so replies must have at least as many entries as
        // replyPanels.
        bool show = textMoreLess.text == "ﺮﺜﻛﺃ";

        for (int i = 0; i < replyPanels.Count; i++) {
            replyPanels[i].gameObject.SetActive(show);
            replyPanels[i].Setup(
                Singleton<Common>
                    .Instance
                    .currentQuestion,
                replies[i]);
        }

        textMoreLess.text = show ? "ﻞﻗﺃ" : "ﺮﺜﻛﺃ";
        commentState.UpdateSiblings();
        Debug.Log("Reply count: " + replyPanels.Count);
    }

    public void Click_ShowMakeReplyPanel() {
        commentState.Click_ShowMakeReplyPanel(this);
    }

    #region Callbacks

    public void OnAgreeComplete(string value) {
        // Only a response starting with "success" raises the shown count.
        if (value.StartsWith("success")) {
            UpdateAgreeText();
        }
    }

    public void OnGetReplyComplete(List<Reply> replies) {
        commentState.LoadReplies(this, replies);
    }

    #endregion Callbacks

    private void UpdateAgreeText() {
        try {
            // votes is a string, so "4" shows "+5" and is stored as "5"; if parsing fails, the
            // catch shows the unchanged value.
            textVotes.text = "+" + (int.Parse(comment.votes) + 1);
            comment.votes = (int.Parse(comment.votes) + 1).ToString();
        }
        catch {
            textVotes.text = "+" + comment.votes;
        }
    }

    /// <summary>
    /// Creates the lists if they are null, returns each panel through MakeAvailable, then empties
    /// both lists so their indexes stay matched.
    /// </summary>
    public void ClearReplies() {
        if (replyPanels == null) {
            replyPanels = new List<ReplyPanel>();
        }
        if (replies == null) {
            replies = new List<Reply>();
        }

        for (int i = 0; i < replyPanels.Count; i++) {
            replyPanels[i].MakeAvailable();
        }

        replyPanels.Clear();
        replies.Clear();
    }
}
