/*
 * Tests single components in this process. Each test builds the GameObjects it needs, sets their
 * fields directly and advances time through Engine.Frame, so outcomes depend on how many frames
 * are run. The constructor runs before every test: it resets the engine, clears four singletons'
 * cached instances by reflection, and points PlayerPrefs at a new temporary file, so no test sees
 * another's scene, singletons or saved preferences. Some tests also start a Server and reach into
 * the Player assembly by reflection to build the full scene or to wait for requests to finish.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, run in this process through the engine stand-in, whose state
/// is static: these tests run one at a time.
/// </summary>
public class RuleTests
{
	public RuleTests()
	{
		Engine.Reset();
		// Each of these types keeps its instance in Singleton<T>'s private static _instance field.
		// Setting it to null drops the instance the previous test used.
		foreach (Type type in new[] { typeof(StateManager), typeof(Common), typeof(ClientManager), typeof(LoginManager) })
		{
			typeof(Singleton<>).MakeGenericType(type).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
		// A new file name per test gives an empty preference store.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
	}

	/// <summary>
	/// Advances the engine in fixed 1/60-second frames until the accumulated time reaches seconds.
	/// For example, Run(0.1f) runs six or seven frames depending on float rounding, and Run(3) runs
	/// about 180.
	/// </summary>
	static void Run(float seconds)
	{
		for (float time = 0; time < seconds; time += 1 / 60f)
		{
			Engine.Frame(1 / 60f);
		}
	}

	/// <summary>
	/// Creates a GameObject named after the component type and returns the added component. A null
	/// parent leaves the object at the root.
	/// </summary>
	static T Make<T>(GameObject parent = null) where T : Component
	{
		GameObject gameObject = new GameObject(typeof(T).Name);
		gameObject.transform.SetParent(parent?.transform);
		return gameObject.AddComponent<T>();
	}

	/// <summary>
	/// A screen whose transitions the test finishes by hand.
	/// </summary>
	class TestState : GameState
	{
		/// <summary>
		/// Counts the calls, so a test can see that a transition started while it completes the
		/// transition by hand.
		/// </summary>
		public int ins;
		public int outs;

		public override void OnTransitionIn()
		{
			ins++;
		}

		public override void OnTransitionOut()
		{
			outs++;
		}
	}

	[Fact]
	public void StateManagerRefusesWhileBusyOrShowingAndBackAsksTheScreen()
	{
		StateManager manager = Singleton<StateManager>.Instance;
		TestState first = new GameObject("First").AddComponent<TestState>();
		TestState second = new GameObject("Second").AddComponent<TestState>();
		TestState popup = new GameObject("Popup").AddComponent<TestState>();
		popup.IsPopupState = true;
		second.SetBackState(first);

		// A transition by name finds the screen called First.
		Assert.True(manager.TransitionToState("First"));
		first.OnTransitionInComplete();
		// Refused, because First is already the screen showing.
		Assert.False(manager.TransitionToState(first));
		Assert.True(manager.TransitionToState(second));
		first.OnTransitionOutComplete();
		// Refused while Second's transition in is still running.
		Assert.False(manager.TransitionToState(first));
		second.OnTransitionInComplete();

		// The popup opens over Second, which stays current underneath it.
		Assert.True(manager.TransitionToState(popup));
		popup.OnTransitionInComplete();
		// Refused while the popup is showing, until it transitions out.
		Assert.False(manager.TransitionToState(first));
		manager.TransitionOutPopup();
		popup.OnTransitionOutComplete();

		// Back asks Second for its back state: Second starts out once, and when that completes
		// First comes in for the second time.
		manager.Back();
		Assert.Equal(1, second.outs);
		second.OnTransitionOutComplete();
		Assert.Equal(2, first.ins);
	}

	[Fact]
	public void FadeHandlerRunsOnePhaseAtATimeWithChildrenAndEndsAnEmptyListAtOnce()
	{
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		// The timer template sits under an inactive parent, so it stays dormant.
		FadeHandler fades = Make<FadeHandler>();
		fades.timerPrefab = Make<SimpleTimer>(prefabs);
		TweenFadeTo fader = Make<TweenFadeTo>();
		Image child = Make<Image>(fader.gameObject);
		List<TweenFadeTo> faders = new List<TweenFadeTo> { fader, Make<TweenFadeTo>() };
		int done = 0;

		// A fade in starts by making the children transparent, so alpha is 0 right after the call.
		Assert.True(fades.BeginFade(true, faders, () => done++));
		Assert.Equal(0, child.color.a, 3);
		// A second fade is refused while one is running.
		Assert.False(fades.BeginFade(false, faders, () => done++));
		Run(3);
		// After three seconds the callback has run once and the child is opaque.
		Assert.Equal(1, done);
		Assert.Equal(1, child.color.a, 3);

		// An empty list finishes during the call, and its callback runs at once.
		Assert.True(fades.BeginFade(false, new List<TweenFadeTo>(), () => done++));
		Assert.Equal(2, done);

		// A child given another colour while faded out fades back in on that colour.
		Assert.True(fades.BeginFade(false, faders, () => done++));
		Run(3);
		Assert.Equal(0, child.color.a, 3);
		child.color = new Color(1, 0.4f, 0.2f, 1);
		Assert.True(fades.BeginFade(true, faders, () => done++));
		Run(3);
		Assert.Equal(4, done);
		// All four channels come back, not only alpha.
		Assert.Equal(new[] { 1, 0.4f, 0.2f, 1 }, new[] { child.color.r, child.color.g, child.color.b, child.color.a }, (x, y) => Math.Abs(x - y) < 0.001f);
	}

	[Fact]
	public void TweenOvershootsThenSettlesOnTheEndAndCallsBackOnce()
	{
		TweenSlide slide = Make<TweenSlide>();
		slide.endPosition = new Vector3(100, 0, 0);
		int done = 0;
		float highest = 0;
		// The slide peaks at 120, which is 20 past the end at 100. After 120 frames, two seconds,
		// it rests on 100 with the callback run once.
		slide.BeginSlide(false, 2, 0, 1.2f, 1, () => done++);
		for (int i = 0; i < 120; i++)
		{
			Engine.Frame(1 / 60f);
			highest = Math.Max(highest, slide.transform.localPosition.x);
		}
		Assert.Equal(120, highest, 3);
		Assert.Equal(100, slide.transform.localPosition.x, 3);
		Assert.Equal(1, done);
	}

	[Fact]
	public void SimpleTimerFiresOnceAndFreesItselfOrRepeats()
	{
		SimpleTimer once = Make<SimpleTimer>();
		once.lifetime = 0.5f;
		int fired = 0;
		// With a lifetime of 0.5 s it has not fired by 0.4 s, has fired once by 1.9 s, and is then
		// free for reuse.
		once.Begin(g => fired++);
		Run(0.4f);
		Assert.Equal(0, fired);
		Run(1.5f);
		Assert.Equal(1, fired);
		Assert.True(once.IsAvailable());

		SimpleTimer repeat = Make<SimpleTimer>();
		repeat.lifetime = 0.2f;
		repeat.repeatInXtime = 0.3f;
		int repeated = 0;
		// With repeatInXtime set, the timer keeps firing and stays taken. The count range allows
		// for frame timing.
		repeat.Begin(g => repeated++);
		Run(2);
		Assert.InRange(repeated, 3, 5);
		Assert.False(repeat.IsAvailable());
	}

	[Fact]
	public void QuestionTakesOneVoteAndSplitsThePercentages()
	{
		// With zero votes in total, the first percent is 0%.
		Assert.Equal("0%", new QuestionStruct("1", "a", "b", "", "0", "0", "", "", "t", "0").GetFirstPercent());
		QuestionStruct question = new QuestionStruct("2", "a", "b", "", "1", "1", "", "", "t", "0");
		Assert.Equal("0", question.VotedOn());
		// Only the first vote counts, so VotedOn is 2 and first stays 1. The totals are 1 and 2 of
		// 3, giving 33.3% and 66.7%.
		question.OnVote(false, null);
		question.OnVote(true, null);
		Assert.Equal("2", question.VotedOn());
		Assert.Equal(1, question.firstVoteCount);
		Assert.Equal("33.3%", question.GetFirstPercent());
		Assert.Equal("66.7%", question.GetSecondPercent());
	}

	[Fact]
	public void UsernameGoesOnlyWithASignInAndAName()
	{
		LoginManager login = Singleton<LoginManager>.Instance;
		// Without the sign-in flag the result is empty, and with the flag but no screen name it is
		// still empty. With both, the name is URL-encoded (space becomes +) and prefixed with &
		// when the argument is true.
		Assert.Equal(string.Empty, login.GetUsername(true));
		PlayerPrefs.SetString("TwitterLoggedIn", "1");
		Assert.Equal(string.Empty, login.GetUsername(true));
		PlayerPrefs.SetString("TwitterUserScreenName", "ann b");
		Assert.Equal("&username=ann+b", login.GetUsername(true));
		Assert.Equal("username=ann+b", login.GetUsername(false));
	}

	[Fact]
	public void WrongCodeSignsOut()
	{
		PlayerPrefs.SetString("TwitterLoggedIn", "1");
		PlayerPrefs.SetString("TwitterUserScreenName", "ann");
		LoginManager login = Make<LoginManager>();
		login.input_codeField = Make<InputField>();
		login.text_usernameField = Make<Text>();
		// A code is asked for and then the wrong code 0 is sent, with 0.1 s of frames after each
		// step so the requests can finish.
		login.Click_GetAccessToken();
		Run(0.1f);
		login.input_codeField.text = "0";
		login.Click_SubmitAccessToken();
		Run(0.1f);
		// The rejected code clears both the stored sign-in and the shown name.
		Assert.Equal(string.Empty, login.GetUsername(true));
		Assert.Equal(string.Empty, login.text_usernameField.text);
	}

	[Fact]
	public void PoolReusesFreeCopiesAndStopsAtItsLimit()
	{
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		ObjectPool pool = new ObjectPool(Make<PoolObject>(prefabs), 1, 2);
		PoolObject first = pool.Retrieve();
		// The first copy is activated as taken before the second request.
		first.gameObject.SetActive(true);
		PoolObject second = pool.Retrieve();
		Assert.NotSame(first, second);
		// A third request, beyond two copies, returns null.
		Assert.Null(pool.Retrieve());
		first.MakeAvailable();
		// After MakeAvailable, the next Retrieve hands back that same copy.
		Assert.Same(first, pool.Retrieve());
		Assert.Equal(2, pool.RetrieveAll().Count);
	}

	[Fact]
	public void FavouritesAreAddedRemovedAndKeptAcrossLaunches()
	{
		Assert.Empty(DataManager.GetBlob("favorites"));
		DataManager.AddToBlob("favorites", "1-a");
		DataManager.AddToBlob("favorites", "2-b c");
		DataManager.RemoveFromBlob("favorites", "1-a");
		// Removing an entry that is not there changes nothing.
		DataManager.RemoveFromBlob("favorites", "9-z");
		// A new launch reads the file again.
		PlayerPrefs.path = PlayerPrefs.path;
		// Entries may contain spaces and come back whole.
		Assert.Equal(new[] { "2-b c" }, DataManager.GetBlob("favorites"));
		Assert.True(DataManager.BlobContains("favorites", "2-b c"));
		Assert.False(DataManager.BlobContains("favorites", "1-a"));
	}

	[Fact]
	public void AgreeRaisesTheShownCountOnlyWhenTheServerTakesIt()
	{
		GameObject inactive = new GameObject("Comments");
		inactive.SetActive(false);
		CommentPanel panel = Make<CommentPanel>();
		panel.commentState = inactive.AddComponent<CommentState>();
		panel.textUsername = Make<TMP_Text>();
		panel.textComment = Make<TMP_Text>();
		panel.textMoreLess = Make<TMP_Text>();
		panel.textVotes = Make<Text>();
		panel.agreeImage = Make<Image>();
		panel.colorBar = Make<Image>();
		// The comment starts with 4 agrees.
		panel.Setup(null, new Comment("1", "ann", "hi", "", "4", "1"));
		// An error reply leaves +4, and only success raises it to +5.
		panel.OnAgreeComplete("error: no such comment");
		Assert.Equal("+4", panel.textVotes.text);
		panel.OnAgreeComplete("success");
		Assert.Equal("+5", panel.textVotes.text);
	}

	[Fact]
	public void AFailedRequestGivesAnEmptyListOrItsErrorText()
	{
		// Binding port 0 picks a free port. Stopping the listener leaves nothing on that port, so
		// both requests fail.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		ClientManager client = Make<ClientManager>();
		client.serverUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		List<Comment> comments = null;
		string answer = null;
		client.GetComments("1", c => comments = c);
		client.PostVote("1", 0, a => answer = a);
		// Frames are pumped until both callbacks have run.
		while (comments == null || answer == null)
		{
			Thread.Sleep(5);
			Engine.Frame(1 / 60f);
		}
		Assert.Empty(comments);
		Assert.False(answer.StartsWith("success"));
	}

	/// <summary>
	/// Plays one touch per frame at y 1500: the first is Began, the last Ended and the rest Moved.
	/// The list is cleared after each frame, so every frame sees exactly one touch. A single x
	/// gives only Began.
	/// </summary>
	static void Drag(params float[] xs)
	{
		for (int i = 0; i < xs.Length; i++)
		{
			Input.touches.Add(new Touch { position = new Vector2(xs[i], 1500), phase = i == 0 ? TouchPhase.Began : i == xs.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved });
			Engine.Frame(1 / 60f);
			Input.touches.Clear();
		}
	}

	[Fact]
	public void ShortDragSpringsBackAndALongOneMovesOn()
	{
		using Server server = new Server(3, "a\tb\tc\t", "d\te\tf\t", "g\th\ti\t");
		Make<ClientManager>().serverUrl = server.Url;
		Make<Common>().debugText = Make<Text>();
		GameObject area = new GameObject("Questions");
		area.SetActive(false);
		Draggable draggable = area.AddComponent<Draggable>();
		draggable.parentCanvas = area.transform;
		draggable.playGameState = Make<PlayGameState>();
		draggable.questionPanels = new List<Transform>();
		// Three panels sit at -490, 0 and 490. Reflection fills each Graphic or Button field with
		// a new object.
		for (int x = -490; x <= 490; x += 490)
		{
			Question question = Make<Question>(area);
			question.transform.localPosition = new Vector3(x, 0, 0);
			foreach (FieldInfo field in typeof(Question).GetFields().Where(f => f.FieldType.IsSubclassOf(typeof(Graphic)) || f.FieldType == typeof(Button)))
			{
				field.SetValue(question, new GameObject(field.Name).AddComponent(field.FieldType));
			}
			draggable.questionPanels.Add(question.transform);
		}
		area.SetActive(true);
		// Waits until the first question has loaded and the engine is no longer busy.
		while (Singleton<Common>.Instance.currentQuestion == null || Engine.Busy)
		{
			Thread.Sleep(5);
			Engine.Frame(1 / 60f);
		}
		Run(3);
		QuestionStruct first = Singleton<Common>.Instance.currentQuestion;
		Transform panel = draggable.currentPanel;

		// 40 past the start of the drag, short of the 50 that moves on: the panel follows, then springs back.
		Drag(540, 530, 510, 490, 490);
		Assert.True(panel.localPosition.x < -10);
		Run(1);
		Assert.Equal(0, panel.localPosition.x, 3);
		Assert.Same(first, Singleton<Common>.Instance.currentQuestion);

		// A 240-pixel drag moves on to another question.
		Drag(540, 500, 400, 300);
		Run(3);
		QuestionStruct second = Singleton<Common>.Instance.currentQuestion;
		Assert.NotSame(first, second);

		// One pixel a frame adds up to a drag as well.
		Drag(Enumerable.Range(0, 61).Select(i => 540f - i).ToArray());
		Run(3);
		Assert.NotSame(second, Singleton<Common>.Instance.currentQuestion);
	}

	/// <summary>
	/// The player's own Settle: frames until no request has been outstanding for a second and a half.
	/// </summary>
	static void Settle()
	{
		Type.GetType("Program, Player").GetMethod("Settle", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
	}

	static void Press(string name, Component parent = null)
	{
		// Presses the first active button with that name, optionally only among a row's children,
		// so rows with the same button names can be told apart.
		Engine.Scene.First(g => g.name == name && g.activeInHierarchy && g.GetComponent<Button>() != null && (parent == null || g.transform.parent == parent.transform)).GetComponent<Button>().Press();
	}

	[Fact]
	public void RepliesGoUnderTheirOwnCommentAndTheScreenLeavesWhenThePoolRanShort()
	{
		using Server server = new Server(5, "a\tb\tc\t");
		server.Get("post_comment?question=1&text=one&voted=1");
		server.Get("post_comment?question=1&text=two&voted=2");
		server.Get("post_reply?comment=1&text=three&voted=1");
		// Builds the full app scene against this server, with two empty strings as the remaining
		// arguments.
		Type.GetType("Scene, Player").GetMethod("Build").Invoke(null, new object[] { server.Url, string.Empty, string.Empty });
		Run(3);
		Settle();
		CommentState comments = Engine.Scene.First(g => g.name == "Comments").GetComponent<CommentState>();
		Press("Comments");
		Settle();
		// Active comment rows in the scroll content, in child order.
		List<CommentPanel> rows = comments.scrollContent.Cast<Transform>().Select(t => t.GetComponent<CommentPanel>()).Where(p => p != null && p.gameObject.activeSelf).ToList();

		// A reply row sits one row height below its comment, under the same parent.
		Press("Replies", rows[0]);
		Settle();
		Assert.Equal(rows[0].transform.localPosition.y - 80, rows[0].replyPanels[0].transform.localPosition.y, 3);

		// A reply reloads the comment it was sent on, though another's panel opened meanwhile.
		Press("Reply", rows[0]);
		comments.inputReplyText.text = "four";
		Press("SendReply");
		// The second row's reply panel opens before the sent reply settles.
		Press("Reply", rows[1]);
		Settle();
		Assert.Equal(2, rows[0].replyPanels.Count);

		// With fewer rows than comments, leaving the screen still finishes.
		Press("Back");
		Settle();
		// Replacing the pool with a smaller one leaves fewer rows than the two comments.
		comments.commentPool = new ObjectPool(comments.commentPrefab, 0, 1);
		Press("Comments");
		Settle();
		Press("Back");
		Settle();
		// The comment screen's behaviours object is inactive, so leaving finished.
		Assert.False(comments.commentBehaviors.activeSelf);
	}
}
