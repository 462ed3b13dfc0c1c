/*
 * Shows one two-option poll entry using Unity UI. Set stores a QuestionStruct, writes both options
 * as shaped right-to-left text and picks the info button glyph, then UpdatePanel chooses the
 * layout. Before a vote, the large option texts and both buttons are live. After a vote, the
 * buttons are disabled and the small option texts, percentages, vote counts and the selected
 * marker are shown. Vote clicks go through a drag-controller check, forward to question.OnVote and
 * redraw the panel at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Question : MonoBehaviour
{
    public int index;

    public TMPro.TMP_Text topQuestionText;
    public TMPro.TMP_Text topQuestionSmallText;
    public TMPro.TMP_Text topPercentText;
    public TMPro.TMP_Text topVotesText;

    public TMPro.TMP_Text lowerQuestionText;
    public TMPro.TMP_Text lowerQuestionSmallText;
    public TMPro.TMP_Text lowerPercentText;
    public TMPro.TMP_Text lowerVotesText;

    public Text infoButtonText;
    public Button infoButton;

    public Image imageTopSelected;
    public Image imageBottomSelected;


    public Button topButton;
    public Button lowerButton;

    public QuestionStruct question;
    public Draggable dragController;


    /// <summary>
    /// Returns the characters in reverse order, so "abc" becomes "cba". An empty string gives an
    /// empty string, and a null source throws on Length. Every displayed option and reply text goes
    /// through ArabicFixer.Fix first and then through this method.
    /// </summary>
    string ReverseText(string source)
    {
        char[] chars = new char[source.Length];

        for (int i = 0; i <= source.Length - 1; i++)
        {
            chars[chars.Length - 1 - i] = source[i];
        }
        return new string(chars);
    }


    /// <summary>
    /// Stores the struct first, because later clicks and UpdatePanel read this field rather than
    /// the argument.
    /// </summary>
    public void Set(QuestionStruct question)
    {
        this.question = question;
        topQuestionText.text = question.firstOption;
        topQuestionText.isRightToLeftText = true;

        string fixText = ArabicSupport.ArabicFixer.Fix(topQuestionText.text);
        topQuestionText.text = ReverseText(fixText);
        topQuestionText.isRightToLeftText = true;






        lowerQuestionText.text = question.secondOption;
        lowerQuestionText.isRightToLeftText = true;

        topQuestionText.isRightToLeftText = true;

        string fix = ArabicSupport.ArabicFixer.Fix(lowerQuestionText.text);
        lowerQuestionText.text = ReverseText(fix);


        // The glyph follows HasInfo, and the button is enabled only when info exists, so a "?"
        // button cannot be pressed.
        if (question.HasInfo() == false)
        {
            infoButtonText.text = "?";
        }
        else
        {
            infoButtonText.text = "!";
        }
        infoButton.enabled = question.HasInfo();

        // Ends with UpdatePanel so that a question that already has a vote opens straight in the
        // result layout.
        UpdatePanel();
    }

    void UpdatePanel()
    {
        // The two branches toggle the same objects in opposite ways. Any element added to one
        // branch needs its state set in the other too, or it keeps whatever the previous question
        // left on it.
        if (question.HasVoted() == true)
        {
            topButton.enabled = false;
            lowerButton.enabled = false;

            topVotesText.gameObject.SetActive(true);
            lowerVotesText.gameObject.SetActive(true);
            topPercentText.gameObject.SetActive(true);
            lowerPercentText.gameObject.SetActive(true);
            topQuestionText.gameObject.SetActive(false);
            lowerQuestionText.gameObject.SetActive(false);

            topQuestionSmallText.gameObject.SetActive(true);
            {
                var str = question.firstOption;
                topQuestionSmallText.text = str;
                var fixText = ArabicSupport.ArabicFixer.Fix(str);
                topQuestionSmallText.text = ReverseText(fixText);
            }
            topQuestionSmallText.isRightToLeftText = true;

            topPercentText.text = question.GetFirstPercent();

            lowerQuestionSmallText.gameObject.SetActive(true);

            {
                var str = question.secondOption;
                lowerQuestionSmallText.text = str;
                var fixText = ArabicSupport.ArabicFixer.Fix(str);
                lowerQuestionSmallText.text = ReverseText(fixText);
            }
            lowerQuestionSmallText.isRightToLeftText = true;

            lowerPercentText.text = question.GetSecondPercent();

            // Counts below 11 take one suffix and counts of 11 or more take the other. A count of
            // exactly 1 is then replaced below by a fixed phrase. For example, a firstVoteCount of
            // 1 first gets the below-11 suffix and is overwritten a few lines later.
            if (question.firstVoteCount < 11)
                topVotesText.text = question.firstVoteCount + " ﺕﺍﻮﺻﺃ";
            else
                topVotesText.text = question.firstVoteCount + " ﺕﻮﺻ";
            if (question.secondVoteCount < 11)
                lowerVotesText.text = question.secondVoteCount + " ﺕﺍﻮﺻﺃ";
            else
                lowerVotesText.text = question.secondVoteCount + " ﺕﻮﺻ";

            if (question.secondVoteCount == 1)
                lowerVotesText.text = "ﺪﺣﺍﻭ ﺕﻮﺻ";
            if (question.firstVoteCount == 1)
                topVotesText.text = "ﺪﺣﺍﻭ ﺕﻮﺻ";

            // Each marker follows its own check on the struct, so the shown marker depends only on
            // the stored vote.
            imageTopSelected.gameObject.SetActive(question.HasVotedOnTop());
            imageBottomSelected.gameObject.SetActive(question.HasVotedOnBottom());
        }
        else
        {
            topButton.enabled = true;
            lowerButton.enabled = true;

            topVotesText.gameObject.SetActive(false);
            lowerVotesText.gameObject.SetActive(false);

            topPercentText.gameObject.SetActive(false);

            topQuestionText.gameObject.SetActive(true);
            lowerQuestionText.gameObject.SetActive(true);

            lowerPercentText.gameObject.SetActive(false);

            imageTopSelected.gameObject.SetActive(false);
            imageBottomSelected.gameObject.SetActive(false);

            topQuestionSmallText.gameObject.SetActive(false);
            lowerQuestionSmallText.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// MoveUp raises index by one and MoveDown lowers it by one, with no bounds check.
    /// </summary>
    public void MoveUp()
    {
        index++;
    }


    public void MoveDown()
    {
        index--;
    }

    /// <summary>
    /// Clicks are ignored while dragController.HasControl() returns true.
    /// </summary>
    public void Click_OnTopButton()
    {
        if (dragController.HasControl() == false)
        {
            question.OnVote(true, OnVoteComplete);
            // The panel is redrawn as soon as OnVote returns. The completion callback passed to it
            // does no work.
            UpdatePanel();
        }
    }

    public void Click_OnBottomClick()
    {
        if (dragController.HasControl() == false)
        {
            question.OnVote(false, OnVoteComplete);
            UpdatePanel();
        }
    }

    public void OnVoteComplete(string value)
    {

    }
}
