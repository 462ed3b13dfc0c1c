/*
 * Shows the comments for the current question as pooled panels stacked down a scroll view, and
 * lets the player post comments and replies. Entering the state asks ClientManager for comments;
 * the callback returns any panels from the last load to the pool, lays out one panel per comment
 * from the prefab's position downward, and fades them in. After a successful post the comments are
 * fetched again through a fast path that skips the fade and scrolls to the bottom. Replies are
 * placed under their comment, and sibling order is rebuilt so each comment is followed by its
 * replies. Leaving fades comments and options in parallel and completes only after both fades
 * report back through a shared counter.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using System;

public class CommentState : GameState
{
    /// <summary>
    /// Root object that is enabled on entering this state and disabled once the transition out
    /// completes.
    /// </summary>
    public GameObject commentBehaviors;
    public GameState playingGameState;

    /// <summary>
    /// Vertical gap added between stacked comment panels and between stacked reply panels.
    /// </summary>
    public int padding = 3;
    /// <summary>
    /// Speed shared by the slide of both submit panels and the fade of their dim backgrounds.
    /// </summary>
    public float slideInSpeed = 10.0f;

    public Transform scrollContent;

    public Color firstChoiceColor;
    public Color firstChoiceGradientColor;
    public Color secondChoiceColor;
    public Color secondChoiceGradientColor;
    public Color neutralColor;

    public ScrollRect scrollRect;

    public PoolObject commentPrefab;
    public ObjectPool commentPool;
    public PoolObject replyPrefab;
    public ObjectPool replyPool;

    public List<Comment> comments;
    public List<TweenFadeTo> optionsParents;

    public FadeHandler optionsFadeHandler;
    public FadeHandler commentFadeHandler;

    public TweenImageColor faderBackgroundComment;
    public TweenImageColor faderBackgroundReply;

    public TweenSlide panelSubmitComment, panelSubmitReply;
    public TMP_InputField inputCommentText, inputReplyText;

    /// <summary>
    /// Fade tweens of the comment panels now on screen, in display order; emptied and refilled on
    /// every load, and walked by UpdateSiblings.
    /// </summary>
    List<TweenFadeTo> commentPanels;
    Comment newComment;

    /// <summary>
    /// Fades still running during OnTransitionOut; set to 2 there and counted down by
    /// OnFaderComplete.
    /// </summary>
    int remaining;

    /// <summary>
    /// Blocks a second comment post while one is in flight; cleared when the post callback returns,
    /// whether or not it succeeded.
    /// </summary>
    bool commentSubmitted;

    //used to keep track of what comment/reply was clicked when there are tons of comments and replies
    CommentPanel selectedCommentPanel;

    /// <summary>
    /// Pools are created here only if none were assigned; both comment callbacks call this again
    /// when the comment pool is still null.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        if (commentPool == null)
        {
            commentPool = new ObjectPool(commentPrefab, 20, 100);
        }
        if (replyPool == null)
        {
            replyPool = new ObjectPool(replyPrefab, 50, 300);
        }
    }

    public override void OnTransitionIn()
    {
        commentBehaviors.SetActive(true);
        QuestionStruct question = Singleton<Common>.Instance.currentQuestion;
        // When there is no current question the id "-1" is sent to the server.
        string id = "-1";
        if (question != null)
        {
            id = question.primaryKey;
        }
        Singleton<ClientManager>.Instance.GetComments(id, OnGetComments);

        // The options fade runs at the same time as the comment request, not after it.
        optionsFadeHandler.BeginFade(true, optionsParents, OnOptionsFadeinComplete);
    }

    void OnOptionsFadeinComplete()
    {

    }

    /// <summary>
    /// With a prefab height of 100 and padding 3, the first comment sits at the prefab's position,
    /// the second 103 below it, the third 206 below it.
    /// </summary>
    void OnGetComments(List<Comment> comments)
    {
        this.comments = comments;

        if (commentPool == null)
        {
            OnAwake();
        }

        Vector3 position = commentPrefab.transform.localPosition;

        float height = commentPrefab.GetComponent<RectTransform>().rect.height;

        if (commentPanels == null)
        {
            commentPanels = new List<TweenFadeTo>();
        }

        // Panels from the last load and their replies are handed back before the list is cleared;
        // once cleared they could no longer be reached.
        for (int i = 0; i < commentPanels.Count; i++)
        {
            commentPanels[i].GetComponent<CommentPanel>().MakeAvailable();
            commentPanels[i].GetComponent<CommentPanel>().ClearReplies();

        }
        Debug.Log("Normal Clearing!" + commentPanels.Count);
        commentPanels.Clear();

        for (int i = 0; i < comments.Count; i++)
        {
            PoolObject comment = commentPool.Retrieve();

            // An empty pool stops the loop, so any further comments are not shown.
            if (comment == null)
            {
                break;
            }

            comment.transform.SetParent(scrollContent);
            comment.transform.localScale = new Vector3(1, 1, 1);
            comment.transform.localPosition = position;
            comment.gameObject.SetActive(true);
            TweenFadeTo tween = comment.GetComponent<TweenFadeTo>();

            tween.Recalculate();
            commentPanels.Add(tween);
            CommentPanel panel = comment.GetComponent<CommentPanel>();
            panel.Setup(Singleton<Common>.Instance.currentQuestion, comments[i]);
            position.y -= (height + padding);
        }

        // The end of this fade finishes the transition in.
        commentFadeHandler.BeginFade(true, commentPanels, OnTransitionInComplete);
    }

    /// <summary>
    /// Same layout as OnGetComments, used after posting a comment; tweens jump straight to their
    /// end state through AutoComplete, and the transition-in callback is not called.
    /// </summary>
    void OnGetCommentsFast(List<Comment> comments)
    {
        this.comments = comments;

        if (commentPool == null)
        {
            OnAwake();
        }

        Vector3 position = commentPrefab.transform.localPosition;

        float height = commentPrefab.GetComponent<RectTransform>().rect.height;

        if (commentPanels == null)
        {
            commentPanels = new List<TweenFadeTo>();
        }
        Debug.Log("Clearing..." + commentPanels.Count);

        for (int i = 0; i < commentPanels.Count; i++)
        {
            commentPanels[i].GetComponent<CommentPanel>().MakeAvailable();
            commentPanels[i].GetComponent<CommentPanel>().ClearReplies();
        }

        commentPanels.Clear();
        Debug.Log("Cleared! " + commentPanels.Count);

        Debug.Log("Adding... " + comments.Count);
        for (int i = 0; i < comments.Count; i++)
        {
            PoolObject comment = commentPool.Retrieve();

            if (comment == null)
            {
                break;
            }

            comment.transform.SetParent(scrollContent);
            comment.transform.localScale = new Vector3(1, 1, 1);
            comment.transform.localPosition = position;
            comment.gameObject.SetActive(true);
            TweenFadeTo tween = comment.GetComponent<TweenFadeTo>();

            tween.AutoComplete();
            CommentPanel panel = comment.GetComponent<CommentPanel>();
            panel.Setup(Singleton<Common>.Instance.currentQuestion, comments[i]);
            position.y -= (height + padding);
            commentPanels.Add(tween);
        }



        // The canvas is updated first so the scroll rect knows the new content size before being
        // moved to normalized (0, 0), the bottom of the list.
        Canvas.ForceUpdateCanvases();
        StartCoroutine(AutoScroll());
    }

    IEnumerator AutoScroll()
    {
        scrollRect.normalizedPosition = new Vector2(0, 0);
        yield return 0;
    }

    public override void OnTransitionOut()
    {
        // Two fades start below, and each of their callbacks counts this down once.
        remaining = 2;
        commentFadeHandler.BeginFade(false, commentPanels, OnCommentsComplete);
        optionsFadeHandler.BeginFade(false, optionsParents, OnOptionsComplete);
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();
        commentBehaviors.SetActive(false);
    }

    //UI Callbacks
    public void Click_OnShowComments()
    {

        Singleton<StateManager>.Instance.TransitionToState(this);
    }

    public void Click_OnBack()
    {
        Singleton<StateManager>.Instance.TransitionToState(playingGameState);
    }

    public void Click_ShowMakeCommentPanel()
    {

        panelSubmitComment.gameObject.SetActive(true);
        panelSubmitComment.BeginSlide(true, slideInSpeed, 0, 1.0f, 0, null);

        faderBackgroundComment.gameObject.SetActive(true);
        faderBackgroundComment.BeginFadeTo(true, slideInSpeed, 0.0f, 1.0f, 0, null);


    }

    /// <summary>
    /// Each object is disabled only when its own slide or fade has finished.
    /// </summary>
    public void Click_HideMakeCommentPanel()
    {
        panelSubmitComment.BeginSlide(false, slideInSpeed, 0, 1.0f, 0, () =>
        {
            panelSubmitComment.gameObject.SetActive(false);
        });

        faderBackgroundComment.BeginFadeTo(false, slideInSpeed, 0.0f, 1.0f, 0, () =>
        {
            faderBackgroundComment.gameObject.SetActive(false);
        });
    }

    public void Click_ShowMakeReplyPanel(CommentPanel selected)
    {
        // Stored because Click_SubmitReply posts against this panel's comment.
        selectedCommentPanel = selected;
        panelSubmitReply.gameObject.SetActive(true);
        panelSubmitReply.BeginSlide(true, slideInSpeed, 0, 1.0f, 0, null);

        faderBackgroundReply.gameObject.SetActive(true);
        faderBackgroundReply.BeginFadeTo(true, slideInSpeed, 0.0f, 1.0f, 0, null);
    }

    public void Click_HideMakeReplyPanel()
    {
        panelSubmitReply.BeginSlide(false, slideInSpeed, 0, 1.0f, 0, () =>
        {
            panelSubmitReply.gameObject.SetActive(false);
        });

        faderBackgroundReply.BeginFadeTo(false, slideInSpeed, 0.0f, 1.0f, 0, () =>
        {
            faderBackgroundReply.gameObject.SetActive(false);
        });
    }

    public void Click_SubmitComment()
    {
        // Empty input and a post already in flight are both ignored; newlines become spaces before
        // sending. Without a current question nothing is posted and the flag stays false.
        if (string.IsNullOrEmpty(inputCommentText.text))
        {
            return;
        }
        if (commentSubmitted)
        {
            return;
        }

        string fixedString = inputCommentText.text.Replace('\n', ' ');

        QuestionStruct question = Singleton<Common>.Instance.currentQuestion;
        if (question != null)
        {
            Debug.Log("Posting comment!");
            Singleton<ClientManager>.Instance.PostComment(question.primaryKey, fixedString, question.VotedOn(), OnPostCommentComplete);
            commentSubmitted = true;
        }
    }

    //replies
    public void Click_SubmitReply()
    {
        if (string.IsNullOrEmpty(inputReplyText.text))
        {
            return;
        }

        // The in-flight flag lives on each comment panel, so replies to different comments are not
        // blocked by each other.
        if (selectedCommentPanel.replySubmitted)
        {
            return;
        }

        string fixedString = inputReplyText.text.Replace('\n', ' ');

        QuestionStruct question = Singleton<Common>.Instance.currentQuestion;
        if (selectedCommentPanel != null && question != null)
        {
            Debug.Log("Posting reply!");
            // Copied to a local so the callback works on the panel that was replied to, even if
            // another panel is selected before the server answers.
            CommentPanel commentPanel = selectedCommentPanel;
            Singleton<ClientManager>.Instance.PostReply(commentPanel.comment.primaryKey, fixedString, question.VotedOn(), (value) => { OnPostReplyComplete(commentPanel, value); });
            selectedCommentPanel.replySubmitted = true;

        }
    }

    //  Creates replies
    public void LoadReplies(CommentPanel commentPanel, List<Reply> replies)
    {
        if (replyPool == null)
        {
            replyPool = new ObjectPool(replyPrefab, 50, 300);
        }


        //First clear replies in- case there's previous found replies from the last loading
        commentPanel.ClearReplies();

        Vector3 position = commentPanel.transform.localPosition;
        float height = commentPrefab.GetComponent<RectTransform>().rect.height;

        position.y -= height;


        List<ReplyPanel> replyPanels = new List<ReplyPanel>();
        Debug.Log("Replies count: " + replies.Count);
        for (int i = 0; i < replies.Count; i++)
        {
            PoolObject reply = replyPool.Retrieve();

            if (reply == null)
            {
                break;
            }

            reply.transform.SetParent(scrollContent);
            reply.transform.localScale = new Vector3(1, 1, 1);
            reply.transform.localPosition = position;
            reply.gameObject.SetActive(true);
            ReplyPanel panel = reply.GetComponent<ReplyPanel>();
            panel.Setup(Singleton<Common>.Instance.currentQuestion, replies[i]);
            replyPanels.Add(panel);
            position.y -= (height + padding);
        }

        commentPanel.replies = replies;
        commentPanel.replyPanels = replyPanels;
        // Sets the panel's more/less label to a fixed string once its replies are shown.
        commentPanel.textMoreLess.text = "ﻞﻗﺃ";
        UpdateSiblings();
    }

    /// <summary>
    /// Moves each comment panel and then its replies to consecutive sibling indices starting at 5,
    /// so children at indices 0 to 4 are left in front. With two comments where the first has two
    /// replies, the indices are 5, 6, 7 and then 8 for the second comment.
    /// </summary>
    public void UpdateSiblings()
    {
        int count = 5;

        for (int i = 0; i < commentPanels.Count; i++)
        {
            commentPanels[i].transform.SetSiblingIndex(count++);
            List<ReplyPanel> replies = commentPanels[i].GetComponent<CommentPanel>().replyPanels;
            for (int j = 0; j < replies.Count; j++)
            {
                replies[j].transform.SetSiblingIndex(count++);
            }
        }
    }

    public void OnPostCommentComplete(string value)
    {
        Debug.Log("value:\n" + value);
        // Only a reply that starts with "success" refetches comments and closes the panel; any
        // other reply leaves the panel open so the text can be sent again.
        if (value.StartsWith("success"))
        {
            QuestionStruct question = Singleton<Common>.Instance.currentQuestion;
            if (question != null)
            {
                Singleton<ClientManager>.Instance.GetComments(question.primaryKey, OnGetCommentsFast);
            }
            Click_HideMakeCommentPanel();
            //reload all comments
        }

        commentSubmitted = false;
    }

    public void OnPostReplyComplete(CommentPanel commentPanel, string value)
    {
        Debug.Log("value:\n" + value);
        if (value.StartsWith("success"))
        {
            QuestionStruct question = Singleton<Common>.Instance.currentQuestion;
            if (question != null)
            {
                // Marking the replies dirty before asking the panel for its replies makes it fetch
                // them again instead of reusing the old list.
                commentPanel.dirtyReplies = true;
                commentPanel.Click_GetReplies();

            }
            Click_HideMakeReplyPanel();
            //reload all replies
        }
        commentPanel.replySubmitted = false;
    }


    //callbacks
    public void OnCommentsComplete()
    {
        for (int i = 0; i < commentPanels.Count; i++)
        {
            commentPanels[i].gameObject.SetActive(false);
        }
        OnFaderComplete();
    }

    public void OnOptionsComplete()
    {
        OnFaderComplete();
    }

    /// <summary>
    /// The transition out completes once the counter reaches zero.
    /// </summary>
    void OnFaderComplete()
    {
        remaining--;
        if (remaining <= 0)
        {
            OnTransitionOutComplete();
        }
    }
}
