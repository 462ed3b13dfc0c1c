/*
 * Play screen state that turns the play controller on and fades its button groups in or out
 * through the shared fade handler. A create panel slides in over a faded background, and
 * submitting it posts a question through ClientManager, then clears and closes the panel when the
 * reply begins with "success". The favorite toggle keeps the current question's favorited flag,
 * the "favorites" blob in DataManager and the highlight image in step, and OnQuestionChanged
 * resyncs them.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using TMPro;


public class PlayGameState : GameState {

    [SerializeField]
    private GameObject playGameController = null;

    [SerializeField]
    private List<TweenFadeTo> parentFaders = null;
    [SerializeField]
    private TweenSlide createSlide = null;
    [SerializeField]
    private TweenImageColor backgroundFader = null;

    public float slideSpeed = 0;

    public TMP_InputField titleInput = null;
    public TMP_InputField choiceOneInput = null;
    public TMP_InputField choiceTwoInput = null;
    public TMP_InputField extraInfoInput = null;
    public Image favoriteHighlight = null;

    public override void OnTransitionIn()
    {
        playGameController.SetActive(true);


        // Passing OnTransitionInComplete lets the callback stored by TransitionIn run when the
        // fade finishes.
        Singleton<Common>.Instance.buttonsFadeHandler.BeginFade(true, parentFaders, OnTransitionInComplete);
    }

    public override void OnTransitionOut()
    {
        Singleton<Common>.Instance.buttonsFadeHandler.BeginFade(false, parentFaders, OnTransitionOutComplete);

        // The open create panel is animated away alongside the fade, but transition completion
        // depends only on the fade.
        if(createSlide.gameObject.activeSelf)
        {
            createSlide.BeginSlide(false, slideSpeed, 0, 1, 0, () =>
            {
                createSlide.gameObject.SetActive(false);
            });

            backgroundFader.BeginFadeTo(false, slideSpeed, 0, 1, 0, () =>
            {
                backgroundFader.gameObject.SetActive(false);
            });
        }
    }

    public override void OnTransitionOutComplete()
    {
        // The base method runs the stored callback before the controller is hidden.
        base.OnTransitionOutComplete();
        playGameController.SetActive(false);
    }

    public void Click_OnCreate()
    {
        // Objects are enabled before tweening in, while the close path disables them only in the
        // tween callbacks, so they stay visible while animating out.
        createSlide.gameObject.SetActive(true);
        createSlide.BeginSlide(true, slideSpeed, 0, 1, 0, null);

        backgroundFader.gameObject.SetActive(true);
        backgroundFader.BeginFadeTo(true, slideSpeed, 0, 1, 0, null);
    }

    public void Click_OnCloseCreate()
    {
        createSlide.BeginSlide(false, slideSpeed, 0, 1, 0, () =>
        {
            createSlide.gameObject.SetActive(false);
        });

        backgroundFader.BeginFadeTo(false, slideSpeed, 0, 1, 0, () =>
        {
            backgroundFader.gameObject.SetActive(false);
        });
    }

    public void Click_OnSubmit()
    {
        // An empty required field aborts silently; extra info may be empty, and whitespace-only
        // text still passes.
        if(titleInput.text == string.Empty) { return; }
        if(choiceOneInput.text == string.Empty) { return; }
        if(choiceTwoInput.text == string.Empty) { return; }

        // Newlines become spaces and are written back into the fields, so "Pizza\nor" is sent and
        // shown as "Pizza or".
        titleInput.text = titleInput.text.Replace('\n', ' ');
        choiceOneInput.text = choiceOneInput.text.Replace('\n', ' ');
        choiceTwoInput.text = choiceTwoInput.text.Replace('\n', ' ');
        extraInfoInput.text = extraInfoInput.text.Replace('\n', ' ');

        Singleton<ClientManager>.Instance.PostQuestion(titleInput.text, choiceOneInput.text, choiceTwoInput.text, extraInfoInput.text, OnSubmissionComplete);
    }

    public void Click_OnFavorite()
    {
        // With no current question the toggle does nothing.
        if(Singleton<Common>.Instance.currentQuestion == null) { return; }

        // The blob entry is the AsFavorite() value, so adding and removing use the same key form;
        // the highlight is optional.
        if (Singleton<Common>.Instance.currentQuestion.favorited)
        {
            DataManager.RemoveFromBlob("favorites", Singleton<Common>.Instance.currentQuestion.AsFavorite());
            Singleton<Common>.Instance.currentQuestion.favorited = false;

            if (favoriteHighlight != null)
            {
                favoriteHighlight.gameObject.SetActive(false);
            }
        }
        else
        {
            DataManager.AddToBlob("favorites", Singleton<Common>.Instance.currentQuestion.AsFavorite());
            Singleton<Common>.Instance.currentQuestion.favorited = true;

            if (favoriteHighlight != null)
            {
                favoriteHighlight.gameObject.SetActive(true);
            }

        }

    }

    public void OnQuestionChanged()
    {
        var question = Singleton<Common>.Instance.currentQuestion;
        if(question == null)
        {
            return;
        }

        // Either the in-memory flag or a stored blob entry marks the question as favorited, so one
        // saved earlier is highlighted and its flag set.
        if (question.favorited || DataManager.BlobContains("favorites", question.AsFavorite()))
        {
            if(favoriteHighlight) favoriteHighlight.gameObject.SetActive(true);
            question.favorited = true;
        }
        else
        {
            if (favoriteHighlight) favoriteHighlight.gameObject.SetActive(false);
            question.favorited = false;
        }

    }

    private void OnSubmissionComplete(string value)
    {
        // Any other reply leaves the fields filled and the panel open.
        if(value.StartsWith("success"))
        {
            titleInput.text = string.Empty;
            choiceOneInput.text = string.Empty;
            choiceTwoInput.text = string.Empty;
            extraInfoInput.text = string.Empty;

            Click_OnCloseCreate();
        }
    }


}
