/*
 * Fades in a popup that shows the current question's extra information, shaped with ArabicFixer
 * and then reversed character by character for display. Both fades run through the shared popup
 * fade handler in Common, and the controller object is disabled only after the fade out finishes.
 */
using System.Collections.Generic;
using ArabicSupport;
using UnityEngine;
using TMPro;

public class InfoPopupState : GameState
{
    [SerializeField]
    private GameObject infoPopupController;
    [SerializeField]
    private List<TweenFadeTo> parentFaders;
    [SerializeField]
    private TMP_Text informationText;

    /// <summary>
    /// Reverses the string one char at a time; for example "abc" becomes "cba".
    /// </summary>
    private string ReverseText(string source)
    {
        char[] charArray = new char[source.Length];
        for (int i = 0; i < source.Length; i++)
        {
            charArray[(charArray.Length - 1) - i] = source[i];
        }
        return new string(charArray);
    }

    public override void OnTransitionIn()
    {
        infoPopupController.SetActive(true);
        informationText.text = Singleton<Common>.Instance.currentQuestion.extraInformation;
        informationText.isRightToLeftText = true;
        // The text is shaped first and then reversed, and the reversed result replaces the field's
        // text.
        string fixedText = ArabicFixer.Fix(informationText.text);
        informationText.text = ReverseText(fixedText);
        Singleton<Common>.Instance.popupFadeHandler.BeginFade(true, parentFaders, OnTransitionInComplete);
    }

    public override void OnTransitionOut()
    {
        Singleton<Common>.Instance.popupFadeHandler.BeginFade(false, parentFaders, OnTransitionOutComplete);
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();
        infoPopupController.SetActive(false);
    }

    //Buttons
    public void Click_ShowPopup()
    {
        Singleton<StateManager>.Instance.TransitionToState(this);
    }

    public void Click_HidePopup()
    {
        Singleton<StateManager>.Instance.TransitionOutPopup();
    }
}
