/*
 * Shared scene references reached through Common.Instance; Draggable, for one, writes the shown
 * question and its touch counters here.
 */
using UnityEngine;
using UnityEngine.UI;

public class Common : Singleton<Common> {

	public FadeHandler stateFadeHandler;

	public FadeHandler popupFadeHandler;

	public FadeHandler buttonsFadeHandler;

	public GameState informationPopupState;

	public DashboardPopupState dashboard;
	
	public Draggable draggable;

	public QuestionStruct currentQuestion;

	public Text debugText;
}
