/*
 * Runs a horizontal swipe carousel of reused question panels over a growing list of questions.
 * Start fetches the first batch, and Update does nothing until it arrives. Each frame, Update
 * either reads one touch and drags every panel together, or slides all panels until the current
 * panel sits at x = 0. After a long enough swipe, the panel beyond the new current one jumps 490
 * units to its far side and is refilled with the next or previous question. Whenever a panel shows
 * the last loaded question, more are fetched.
 */
using UnityEngine;
using System.Collections.Generic;

public class Draggable : MonoBehaviour
{

	/// <summary>
	/// Only the vertical span is tested in IsIntersecting: a touch counts when its y lies from
	/// bounds.y to bounds.y + bounds.height, whatever its x.
	/// </summary>
	public Rect bounds = new Rect(-1000, 1000, 2000, 2000);

	/// <summary>
	/// Horizontal distance in touch pixels, measured from where dragging began, that turns a
	/// released drag into a swap instead of a return to center.
	/// </summary>
	public float deltaTrigger = 50;

	/// <summary>
	/// How far a touch must move from its last position before it becomes a drag.
	/// </summary>
	public float minDragDelta = 5;

	public float autoSpeed = 500;

	public PlayGameState playGameState;

	public Transform currentPanel;
	public Transform parentCanvas;

	public Vector3 normalScale = new Vector3(0.8625f, 0.8625f, 1);

	public List<Transform> questionPanels;
	
	/// <summary>
	/// isDragTesting is set when a touch begins inside bounds and isDragging once it moves past
	/// minDragDelta; autoSwappingPanels and returnToCenter select scripted motion and block touch
	/// input.
	/// </summary>
	bool isDragTesting;
	bool isDragging;
	bool autoSwappingPanels;
	bool returnToCenter;
	/// <summary>
	/// 3 by 3 rect that UpdateDrag places one unit below and left of each touch point.
	/// </summary>
	Rect touchRect = new Rect(0, 0, 3, 3);
	Vector2 previousTouch;
	List<QuestionStruct> questions;

	bool init = true;
	bool waiting;

	/// <summary>
	/// currentIndex is the question index of the latest swap target; previousIndex is the highest
	/// reached so far, so each forward step is counted only once.
	/// </summary>
	int currentIndex;
	int previousIndex;

	float startPoint;
	float finishPoint;

	int startCount;
	int moveCount;
	int stopCount;

	int goalReachedCount;

	void Start()
	{
		//Load questions immediately
		waiting = true;
		ClientManager.Instance.GetRandomQuestions(InitQuestions);
	}

	/// <summary>
	/// Example: with the canvas at 0.8625 the ratio is 1 and panels move one unit per touch pixel;
	/// with the canvas at 0.43125 they move two.
	/// </summary>
	float GetMotionScale()
	{
		return normalScale.x / parentCanvas.localScale.x;
	}

	//Set inital questions
	void InitQuestions(List<QuestionStruct> newQuestions)
    {
		LoadQuestions(newQuestions);

		// Chosen by world position before the offset below, so this is the panel the first
		// return-to-center slide brings to x = 0.
		currentPanel = GetClosestPanel();

		for (int i=0; i < questionPanels.Count; i++)
        {
			// Indices start at -1: with three panels they are -1, 0 and 1, so UpdatePanel hides
			// the first and the others show questions 0 and 1.
			UpdatePanel(i - 1, questionPanels[i]);

			//offset panels
			questionPanels[i].localPosition += new Vector3(490, 0, 0);
		}

		Common.Instance.currentQuestion = currentPanel.GetComponent<Question>().question;
		playGameState.OnQuestionChanged();

		// Clearing init starts Update, and returnToCenter makes its first frames slide the shifted
		// panels back.
		init = false;
		returnToCenter = true;
	}

	/// <summary>
	/// Also the callback for later fetches: appends the batch, then reapplies each panel's own
	/// index so panels hidden for lack of a question appear once it exists.
	/// </summary>
	void LoadQuestions(List<QuestionStruct> newQuestions)
    {
		waiting = false;

		if (questions == null)
		{
			questions = new List<QuestionStruct>();
		}

		for (int j=0; j < newQuestions.Count; j++)
        {
			questions.Add(newQuestions[j]);
        }

		//Refresh the question panels 
		for (int i = 0; i < questionPanels.Count; i++)
		{
			UpdatePanel(questionPanels[i].GetComponent<Question>().index, questionPanels[i]);
		}


	}

	/// <summary>
	/// Shows the panel only when 0 &lt;= index &lt; questions.Count; e.g. with 10 questions,
	/// filling index 9 starts another fetch.
	/// </summary>
	void UpdatePanel(int newIndex, Transform panel)
	{
		Question question = panel.GetComponent<Question>();
		question.index = newIndex;
		
		//If we have the questions for this panel
		if (question.index.IsBetween(0, questions.Count))
		{
			question.Set(questions[question.index]);
			panel.gameObject.SetActive(true);



			if (question.index + 1 == questions.Count)
			{
				waiting = true;
				ClientManager.Instance.GetRandomQuestions(LoadQuestions);
			}
		}
		else
		{
			panel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Picks the panel whose world x is nearest 0, keeping the earlier one on ties; it expects at
	/// least one panel.
	/// </summary>
	Transform GetClosestPanel()
	{
		int closestPanel = -1;
		float closestCenter = 0;

		for (int i = 0; i < questionPanels.Count; i++)
		{
			Vector3 pos = questionPanels[i].position;

			if (Mathf.Abs(pos.x) < closestCenter || closestPanel == -1)
            {
				closestPanel = i;
				closestCenter = Mathf.Abs(questionPanels[i].position.x);
			}
		}

		return questionPanels[closestPanel];
	}

	/// <summary>
	/// Returns the first other panel in list order with a higher question index than the current
	/// panel, or null.
	/// </summary>
	Transform GetPanelOnLeft()
	{
		for (int i = 0; i < questionPanels.Count; i++)
		{
			if (currentPanel == questionPanels[i])
			{
				continue;
			}

			if (currentPanel.GetComponent<Question>().index < questionPanels[i].GetComponent<Question>().index)
			{
				return questionPanels[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first other panel in list order with a lower question index than the current
	/// panel, or null.
	/// </summary>
	Transform GetPanelOnRight()
	{
		for (int i = 0; i < questionPanels.Count; i++)
		{
			if (currentPanel == questionPanels[i])
			{
				continue;
			}

			if (currentPanel.GetComponent<Question>().index > questionPanels[i].GetComponent<Question>().index)
			{
				return questionPanels[i];
			}
		}

		return null;
	}

	int GetCurrentIndex()
	{
		for (int i = 0; i < questionPanels.Count; i++)
		{
			if (questionPanels[i] == currentPanel)
			{
				return i;
			}
		}

		return 0;
	}

	/// <summary>
	/// Reads only the first touch and only while no scripted motion runs; a null currentPanel is
	/// resolved and the frame skipped.
	/// </summary>
	void UpdateDrag()
	{
		if (currentPanel == null)
		{
			currentPanel = GetClosestPanel();
			return;
		}

		//Scripted motion
		if (autoSwappingPanels || returnToCenter)
		{
			//Don't do manual updates anymore.
			return;
		}

		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);

			Vector2 pos = touch.position;
			pos.x -= 1;
			pos.y -= 1;

			touchRect.position = pos;

			switch (touch.phase)
			{
				case TouchPhase.Began:

					previousTouch = pos;

					if (IsIntersecting())
					{
						isDragTesting = true;
						isDragging = false;
						startPoint = pos.x;
						finishPoint = pos.x;
						startCount++;
					}

					break;

				case TouchPhase.Moved:

					if (isDragTesting)
					{
						// startPoint is reset here, so swipe distance is measured from where the
						// drag started, not from the first touch.
						if (Vector2.Distance(pos, previousTouch) >= minDragDelta)
						{
							isDragTesting = false;
							isDragging = true;
							startPoint = pos.x;
							finishPoint = pos.x;
							previousTouch = pos;
						}
					}

					if (isDragging)
					{
						OnDrag(pos);
						previousTouch = pos;
					}

					moveCount++;

					break;

				// Every ended touch, even a tap, goes through OnDragComplete, which at least
				// starts a return to center.
				case TouchPhase.Ended:

					finishPoint = pos.x;
					stopCount++;

					OnDragComplete();

					break;
			}
		}
	}

	/// <summary>
	/// Both y values are set equal so diff.y is zero; only the scaled horizontal change since the
	/// last touch moves the panels.
	/// </summary>
	void OnDrag(Vector2 pos)
	{
		if (currentPanel == null)
        {
			currentPanel = GetClosestPanel();
        }

		pos.y = currentPanel.localPosition.y;
		previousTouch.y = pos.y;
		Vector2 diff = pos - previousTouch;

		diff *= GetMotionScale();

		//Move all alike
		for (int i = 0; i < questionPanels.Count; i++)
		{
			Vector3 panelPos = questionPanels[i].localPosition;
			panelPos.x += diff.x;
			questionPanels[i].localPosition = panelPos;
		}
	}

	/// <summary>
	/// Example with deltaTrigger 50: a drag from x 200 to 260 gives 60 and swaps to an older
	/// question if the index is above 0; from 260 to 200 gives -60 and swaps to a newer loaded one;
	/// anything else returns to center.
	/// </summary>
	void OnDragComplete()
	{
		float delta = finishPoint - startPoint;

		//Swap to left
		if (isDragging && delta >= deltaTrigger && CanGetOld())
		{
			autoSwappingPanels = true;
			returnToCenter = false;
			GetNextTarget(false);
		}
		else
		//Swap to the right
		if (isDragging && delta <= -deltaTrigger && CanGetNew())
		{
			autoSwappingPanels = true;
			returnToCenter = false;
			GetNextTarget(true);
		}
		else//Return to center
		{
			autoSwappingPanels = false;
			returnToCenter = true;
		}

		isDragging = false;
		isDragTesting = false;
		startPoint = 0;
		finishPoint = 0;

	}

	/// <summary>
	/// With movingLeft true, the GetPanelOnLeft panel (higher index) becomes current and the
	/// GetPanelOnRight panel moves 490 units to its right with index current + 1; with false, the
	/// roles flip and the swapped panel goes 490 units left with index current - 1.
	/// </summary>
	void GetNextTarget(bool movingLeft)
	{
		Transform rightPanel = GetPanelOnRight();
		Transform leftPanel = GetPanelOnLeft();


		float dir = 1;
		Transform swapPanel = null;
		if (movingLeft && CanGetNew())
		{
			currentPanel = leftPanel;
			swapPanel = rightPanel;

			dir = 1;
		}
		else
		if (!movingLeft && CanGetOld())
		{
			currentPanel = rightPanel;
			swapPanel = leftPanel;

			dir = -1;
		}

		if (swapPanel != null)
		{
			Vector3 newPos = currentPanel.localPosition;
			newPos.x += (490 * dir);
			swapPanel.localPosition = newPos;

			Question q = currentPanel.GetComponent<Question>();

			//Get the index
			currentIndex = q.index + (dir > 0 ? 1 : -1);

			UpdatePanel(currentIndex, swapPanel);

			// Only positions and content change here; the slide itself runs in UpdateAutoDrag.
			Common.Instance.currentQuestion = q.question;
		}
		else
        {
			Debug.Log("Not swapped!");
        }

	}

	bool CanGetOld()
	{
		if (currentPanel.GetComponent<Question>().index > 0)
        {
			return true;
        }
		return false;
	}

	bool CanGetNew()
	{
		if (currentPanel.GetComponent<Question>().index + 1 < questions.Count)
		{
			return true;
		}
		return false;
	}

	bool IsIntersecting()
	{
		if (touchRect.y >= bounds.y && touchRect.y <= (bounds.y + bounds.height)){

			return true;
		}

		return false;
	}

	/// <summary>
	/// When a touch ends, OnDragComplete sets a motion flag and UpdateAutoDrag starts in the same
	/// frame.
	/// </summary>
	void Update()
	{
		if (init)
        {
			return;
        }

		if (!autoSwappingPanels && !returnToCenter)
		{
			UpdateDrag();
		}

		if (autoSwappingPanels)
		{
			UpdateAutoDrag();
		}
		else
        if (returnToCenter)
		{
			UpdateAutoDrag();
		}
		
		UpdateText();
	}

	void UpdateText()
	{
		Common.Instance.debugText.text = "START: " + startCount + "\nFIN: " + stopCount + "\n CHANGE: " + moveCount + "\nGOALS: " + goalReachedCount;
	}

	/// <summary>
	/// Example: at x = 300 with autoSpeed 500 and a 0.02 s frame, every panel moves 10 units left;
	/// the Min stops the last step from overshooting 0.
	/// </summary>
	void UpdateAutoDrag()
	{
		if (currentPanel == null)
		{
			currentPanel = GetClosestPanel();
		}

		Vector3 dir = new Vector3();

		dir.x = -Mathf.Sign(currentPanel.localPosition.x);

		Vector3 diff = Mathf.Min(Mathf.Abs(currentPanel.localPosition.x), autoSpeed * Time.deltaTime) * dir;
		
		for (int i = 0; i < questionPanels.Count; i++)
		{
			questionPanels[i].localPosition += diff;
		}


		//Check goal
		if (Mathf.Abs(currentPanel.localPosition.x) <= 0.1f)
		{
			goalReachedCount++;

			OnAutoDragComplete();
		}
	}

	/// <summary>
	/// The ad counter advances only on a new highest index, and playGameState is told only after
	/// swaps, not returns to center.
	/// </summary>
	void OnAutoDragComplete()
	{
		if (currentIndex > previousIndex)
		{
			AdManager.Instance.UpdateCounter();

			previousIndex = currentIndex;
		}

		if (autoSwappingPanels)
        {
			playGameState.OnQuestionChanged();
        }
		
		autoSwappingPanels = false;
		returnToCenter = false;
		isDragging = false;
		isDragTesting = false;
		finishPoint = 0;
		startPoint = 0;
	}

	/// <summary>
	/// A touch still in its tap test does not count as control.
	/// </summary>
	public bool HasControl()
    {
		return autoSwappingPanels || returnToCenter || isDragging;
    }
	//Called from report bug. This puts this copy of question
	//right after the current question so they would see it eventually.
	public bool InsertQuestion(QuestionStruct qs)
    {
		if (currentPanel == null)
        {
			//Can't use this
			return false;
        }

		Question question = currentPanel.GetComponent<Question>();

		if (question == null)
        {
			return false;
        }

		int currentIndex = question.index;

		//Make sure this is a valid index.
		if (!currentIndex.IsBetween(0, questions.Count))
		{
			return false;
		}

		// The list grows by one, so CanGetNew inside GetNextTarget permits the forward swap that
		// follows.
		questions.Insert(currentIndex + 1, qs);

		// Swap to the next question...
		autoSwappingPanels = true;
		GetNextTarget(true);
		
		// The new current panel is then overwritten with the inserted question and made the shared
		// current question.
		Question q = currentPanel.GetComponent<Question>();
		q.Set(qs);
		q.gameObject.SetActive(true);
		Common.Instance.currentQuestion = qs;

		return true;
	}
}
