/*
 * Drives the whole app through a Server seeded with tab-separated question rows and a Player fed
 * text commands, then checks the lines of the player's screen dump and the rows the server
 * returns. Each test builds its own Server and Player and disposes both through using. State
 * carries over only where a test hands one player's Prefs to a second Player on the same server.
 * Top reads the top choice from a screen dump, and Post seeds server data and fails at once unless
 * the server answers success.
 */
using System.Text.RegularExpressions;
using Xunit;
using static Apps;

/// <summary>
/// One test a job of the app, run as a user runs it: the server stand-in, the player, typed commands.
/// </summary>
public class JobTests
{
	/// <summary>
	/// Seed rows hold a title, two choices and extra information, separated by tabs. The favourites
	/// list shows the first field and TopText shows the second. Tea is the only row with a
	/// non-empty fourth field, which the info test relies on.
	/// </summary>
	const string Tea = "الطعام\tالشاي\tالقهوة\tمشروب ساخن";
	/// <summary>
	/// Sea and Morning end in an empty fourth field, so their questions carry no extra information.
	/// </summary>
	const string Sea = "المكان\tالبحر\tالجبل\t";
	const string Morning = "الوقت\tالصباح\tالمساء\t";

	/// <summary>
	/// Finds the TopText line and strips its 18-character prefix "TMP_Text TopText: ". It returns
	/// null when no such line is listed, so a missing panel fails the later comparison instead of
	/// throwing here.
	/// </summary>
	static string Top(Player player)
	{
		return player.Do("screen").FirstOrDefault(l => l.StartsWith("TMP_Text TopText: "))?.Substring(18);
	}

	static void Post(Server server, string query)
	{
		// Seeding goes through the same query interface the app uses. Any reply other than exactly
		// success stops the test, so later assertions never run against half-seeded data.
		Assert.Equal("success", server.Get(query));
	}

	[Fact]
	public void SplashShowsThenHandsOverToThePlayScreen()
	{
		using Server server = new Server(5, Tea);
		using Player player = new Player(server, pastSplash: false);
		// With pastSplash false the first dump is the splash: a white logo and no Dashboard button
		// yet.
		List<string> splash = player.Do("screen");
		Assert.Contains("Image Logo #FFFFFF", splash);
		Assert.DoesNotContain("Button Dashboard", splash);
		// After three seconds the splash has handed over: the logo is gone and the play screen's
		// Dashboard button is listed.
		player.Do("wait 3");
		List<string> play = player.Do("screen");
		Assert.DoesNotContain("Image Logo #FFFFFF", play);
		Assert.Contains("Button Dashboard", play);
	}

	[Fact]
	public void FeedShowsAFetchedQuestionAndFetchesMoreAtTheLast()
	{
		using Server server = new Server(2, Tea, Sea);
		using Player player = new Player(server);
		// Either seeded question is accepted as the first one shown, so the test fixes no order.
		Assert.Contains(Top(player), new[] { Shown("الشاي"), Shown("البحر") });
		for (int i = 0; i < 4; i++)
		{
			player.Do("swipe left");
		}
		// Four swipes over two questions need further fetches. SpinUntil polls the request log for
		// up to 2000 ms until at least four /questions requests have arrived, because a fetch can
		// land after the swipe command returns.
		Assert.True(SpinWait.SpinUntil(() => server.Requests.Count(r => r.StartsWith("/questions")) >= 4, 2000));
		// After the refetches the top choice is still one of the two seeded questions.
		Assert.Contains(Top(player), new[] { Shown("الشاي"), Shown("البحر") });
	}

	[Fact]
	public void SwipesWalkTheFeedInOrderAndOnlyNewQuestionsCountTowardAds()
	{
		using Server server = new Server(3, Tea, Sea, Morning);
		using Player player = new Player(server);
		// seen[0] is the question on launch. The loop adds one entry per left swipe, so seen ends
		// with four entries.
		List<string> seen = new List<string> { Top(player) };
		for (int i = 0; i < 3; i++)
		{
			player.Do("swipe left");
			seen.Add(Top(player));
		}
		// Only the first three entries must differ, because with three seeded questions the fourth
		// may repeat one.
		Assert.Equal(3, seen.Take(3).Distinct().Count());
		// Walking right retraces the feed in reverse. The first right swipe, from seen[3], must
		// show seen[2], and so on down to seen[0].
		for (int i = 2; i >= 0; i--)
		{
			player.Do("swipe right");
			Assert.Equal(seen[i], Top(player));
		}
		// A right swipe on the first question leaves it in place.
		player.Do("swipe right");
		Assert.Equal(seen[0], Top(player));

		// Three new questions so far; going back and over them again does not count.
		for (int i = 0; i < 4; i++)
		{
			// The first three of these swipes revisit seen[1] to seen[3] and add nothing. The
			// fourth brings the fourth new question, still short of the ad.
			Assert.DoesNotContain(player.Do("swipe left"), l => l.Contains("Ad shown"));
		}
		// The next swipe brings the fifth new question, and the ad line is logged on exactly this
		// swipe.
		Assert.Contains("log: Ad shown after 5 new questions.", player.Do("swipe left"));
	}

	[Fact]
	public void VoteShowsTheSplitMarksThePickAndTakesNoMoreTaps()
	{
		using Server server = new Server(5, Tea);
		using Player player = new Player(server);
		// Voting for the lower choice on a question with no votes gives a 0% and 100% split. Both
		// buttons stop taking taps, and only the lower pick is marked.
		player.Do("click Lower");
		List<string> screen = player.Do("screen");
		Assert.Contains("Button Top (no tap)", screen);
		Assert.Contains("Button Lower (no tap)", screen);
		Assert.Contains("TMP_Text TopPercent: 0%", screen);
		Assert.Contains("TMP_Text LowerPercent: 100%", screen);
		Assert.Contains("TMP_Text LowerVotes: ﺪﺣﺍﻭ ﺕﻮﺻ", screen);
		Assert.Contains("Image LowerSelected #FFFFFF", screen);
		Assert.DoesNotContain("Image TopSelected #FFFFFF", screen);
		// A tap on the other button after voting must not reach the server. The stored row still
		// holds zero first votes and one second vote.
		player.Do("click Top");
		Assert.StartsWith("1\tالشاي\tالقهوة\tمشروب ساخن\t0\t1\t", server.Get("question?id=1"));
	}

	[Fact]
	public void InfoButtonShowsTheShapedExtraInformationOnlyWhenThereIsSome()
	{
		// With Tea, whose information field is filled, the label reads ! and the button opens a
		// panel with that text. CloseInfo removes the panel.
		using (Server server = new Server(5, Tea))
		using (Player player = new Player(server))
		{
			Assert.Contains("Text InfoText: !", player.Do("screen"));
			player.Do("click InfoButton");
			Assert.Contains("TMP_Text Information: " + Shown("مشروب ساخن"), player.Do("screen"));
			player.Do("click CloseInfo");
			Assert.DoesNotContain(player.Do("screen"), l => l.StartsWith("TMP_Text Information"));
		}
		// With Sea, whose information field is empty, the label reads ? and the button takes no
		// tap, so clicking it opens no panel.
		using (Server server = new Server(5, Sea))
		using (Player player = new Player(server))
		{
			List<string> screen = player.Do("screen");
			Assert.Contains("Text InfoText: ?", screen);
			Assert.Contains("Button InfoButton (no tap)", screen);
			player.Do("click InfoButton");
			Assert.DoesNotContain(player.Do("screen"), l => l.StartsWith("TMP_Text Information"));
		}
	}

	[Fact]
	public void FavouriteButtonKeepsTheQuestionOnThePhoneAndLightsToMatch()
	{
		// The yellow highlight line shows that the current question is a favourite.
		const string highlight = "Image FavoriteHighlight #FFCC00";
		using Server server = new Server(1, Tea);
		string prefs;
		using (Player player = new Player(server))
		{
			// The stored preferences are read while this player is alive and handed to the second
			// Player below, on the same server.
			prefs = player.Prefs;
			Assert.DoesNotContain(highlight, player.Do("screen"));
			player.Do("click Favorite");
			Assert.Contains(highlight, player.Do("screen"));
			// The next batch brings the same question anew: what the phone keeps says it is a favourite.
			player.Do("swipe left");
			Assert.Contains(highlight, player.Do("screen"));
			player.Do("click Favorite");
			Assert.DoesNotContain(highlight, player.Do("screen"));
			player.Do("swipe left");
			Assert.DoesNotContain(highlight, player.Do("screen"));
			// The last tap makes it a favourite again, so the kept list holds it when this player
			// is disposed.
			player.Do("click Favorite");
		}
		// Started again on the same phone, the first question is lit at once, and one tap takes it
		// out of the kept list.
		using Player again = new Player(server, prefs);
		Assert.Contains(highlight, again.Do("screen"));
		again.Do("click Favorite");
		// After the unfavourite tap, the dashboard's Favorites list is empty.
		again.Do("click Dashboard");
		again.Do("click Favorites");
		Assert.Contains("Text FavoriteTitle: No favorites!", again.Do("screen"));
	}

	[Fact]
	public void CreatePanelSendsACompleteQuestionClearsAndCloses()
	{
		using Server server = new Server(5, Tea);
		using Player player = new Player(server);
		// The first Submit, with only a title typed, sends nothing: question id 2 stays empty and
		// the title stays in its field.
		player.Do("click Create");
		player.Do("type Title سؤال جديد");
		player.Do("click Submit");
		Assert.Equal(string.Empty, server.Get("question?id=2"));
		Assert.Contains("TMP_InputField Title: سؤال جديد", player.Do("screen"));
		player.Do("type ChoiceOne الأول");
		player.Do("type ChoiceTwo الثاني");
		player.Do("click Submit");
		// With both choices filled, Submit closes the panel, so no input field is listed. The
		// server stores id 2 with both choices, empty information and zero counts, and the title
		// appears further along the row.
		Assert.DoesNotContain(player.Do("screen"), l => l.StartsWith("TMP_InputField"));
		Assert.StartsWith("2\tالأول\tالثاني\t\t0\t0\t", server.Get("question?id=2"));
		Assert.Contains("\tسؤال جديد\t", server.Get("question?id=2"));
		// Reopening shows an empty title field, so the panel was cleared after sending.
		player.Do("click Create");
		Assert.Contains("TMP_InputField Title: ", player.Do("screen"));
	}

	[Fact]
	public void CommentsScreenListsWritersTextsAgreesAndPicksThenGoesBack()
	{
		using Server server = new Server(5, Tea);
		// Two comments are seeded before launch, with ann voting 1 and bob voting 2, and only
		// comment 2 gets an agree. The text is escaped because it goes into a query string.
		Post(server, "post_comment?question=1&text=" + Uri.EscapeDataString("أوافق") + "&voted=1&username=ann");
		Post(server, "post_comment?question=1&text=no&voted=2&username=bob");
		Post(server, "agree_comment?comment=2");
		using Player player = new Player(server);
		player.Do("click Comments");
		// Keeps only the four line kinds a comment row is built from, in screen order, so the
		// expected list also checks how they group per row.
		List<string> rows = player.Do("screen").Where(l => l.StartsWith("Image ColorBar") || l.StartsWith("TMP_Text Writer") || l.StartsWith("TMP_Text Comment") || l.StartsWith("Text Votes")).ToList();
		// Vote 1 shows the blue bar and vote 2 the orange bar, and the single agree on comment 2
		// shows as +1 on bob's row.
		Assert.Equal(new[]
		{
			"Image ColorBar #3399FF", "TMP_Text Writer: " + Shown("ann"), "TMP_Text Comment: " + Shown("أوافق"), "Text Votes: +0",
			"Image ColorBar #FF6633", "TMP_Text Writer: " + Shown("bob"), "TMP_Text Comment: " + Shown("no"), "Text Votes: +1",
		}, rows);
		// Back returns to the play screen: Comments is listed again and the comment screen's Write
		// button is gone.
		player.Do("click Back");
		List<string> screen = player.Do("screen");
		Assert.Contains("Button Comments", screen);
		Assert.DoesNotContain("Button Write", screen);
	}

	[Fact]
	public void PostedCommentGoesWithThePickAndReloadsTheList()
	{
		using Server server = new Server(5, Tea);
		using Player player = new Player(server);
		// Voting Top first makes the comment posted below carry vote 1, which shows as the blue
		// bar.
		player.Do("click Top");
		player.Do("click Comments");
		player.Do("click Write");
		// Sending with empty text posts nothing, so the server's list for question 1 is still
		// empty.
		player.Do("click Send");
		Assert.Equal(string.Empty, server.Get("comments?question=1"));
		player.Do("type CommentText رأيي");
		player.Do("click Send");
		List<string> screen = player.Do("screen");
		Assert.Contains("TMP_Text Comment: " + Shown("رأيي"), screen);
		Assert.Contains("Image ColorBar #3399FF", screen);
		// The only stored row has id 1, username guest (no one is signed in), the text, any fourth
		// field, zero agrees and vote 1.
		Assert.Matches("^1\tguest\tرأيي\t[^\t]*\t0\t1\n$", server.Get("comments?question=1"));
	}

	[Fact]
	public void AgreeWithACommentRaisesItsCountOnce()
	{
		using Server server = new Server(5, Tea);
		// A single comment is seeded with vote 0.
		Post(server, "post_comment?question=1&text=hi&voted=0");
		using Player player = new Player(server);
		player.Do("click Comments");
		player.Do("click Agree");
		// The second Agree adds nothing. The row shows +1, and the server row ends with one agree
		// and vote 0.
		player.Do("click Agree");
		Assert.Contains("Text Votes: +1", player.Do("screen"));
		Assert.EndsWith("\t1\t0\n", server.Get("comments?question=1"));
	}

	[Fact]
	public void RepliesButtonShowsHidesAndShowsTheRepliesUnderTheComment()
	{
		using Server server = new Server(5, Tea);
		// Comment 1 gets two replies, so three Comment lines are listed once the replies are open.
		Post(server, "post_comment?question=1&text=hi&voted=0");
		Post(server, "post_reply?comment=1&text=one&voted=1");
		Post(server, "post_reply?comment=1&text=two&voted=2");
		using Player player = new Player(server);
		player.Do("click Comments");
		// Replies start hidden, so no AgreeReply button is listed before the first Replies tap.
		Assert.DoesNotContain("Button AgreeReply", player.Do("screen"));
		player.Do("click Replies");
		string[] shown = { "TMP_Text Comment: " + Shown("hi"), "TMP_Text Comment: " + Shown("one"), "TMP_Text Comment: " + Shown("two") };
		Assert.Equal(shown, player.Do("screen").Where(l => l.StartsWith("TMP_Text Comment")));
		// Each further Replies tap toggles: first only the comment line remains, then all three
		// lines return.
		player.Do("click Replies");
		Assert.Equal(shown.Take(1), player.Do("screen").Where(l => l.StartsWith("TMP_Text Comment")));
		player.Do("click Replies");
		Assert.Equal(shown, player.Do("screen").Where(l => l.StartsWith("TMP_Text Comment")));
		// A row reused on the next visit starts with its replies hidden, labelled "more".
		player.Do("click Back");
		player.Do("click Comments");
		List<string> screen = player.Do("screen");
		Assert.Contains("TMP_Text MoreLess: ﺮﺜﻛﺃ", screen);
		Assert.Equal(shown.Take(1), screen.Where(l => l.StartsWith("TMP_Text Comment")));
	}

	[Fact]
	public void PostedReplyReloadsTheCommentsReplies()
	{
		using Server server = new Server(5, Tea);
		Post(server, "post_comment?question=1&text=hi&voted=0");
		using Player player = new Player(server);
		// The reply is sent after voting Top, so it is stored with vote 1 and username guest.
		player.Do("click Top");
		player.Do("click Comments");
		player.Do("click Reply");
		player.Do("type ReplyText ردي");
		player.Do("click SendReply");
		List<string> screen = player.Do("screen");
		Assert.Contains("TMP_Text Comment: " + Shown("ردي"), screen);
		Assert.Contains("Button AgreeReply", screen);
		// The reply is the only row under comment 1 on the server.
		Assert.Matches("^1\tguest\tردي\t[^\t]*\t0\t1\n$", server.Get("replies?comment=1"));
	}

	[Fact]
	public void AgreeWithAReplyRaisesItsCountOnce()
	{
		using Server server = new Server(5, Tea);
		Post(server, "post_comment?question=1&text=hi&voted=0");
		Post(server, "post_reply?comment=1&text=one&voted=1");
		using Player player = new Player(server);
		player.Do("click Comments");
		player.Do("click Replies");
		// Agreeing twice with the reply raises only the reply's count. The comment row stays at +0
		// and the reply shows +1.
		player.Do("click AgreeReply");
		player.Do("click AgreeReply");
		Assert.Equal(new[] { "Text Votes: +0", "Text Votes: +1" }, player.Do("screen").Where(l => l.StartsWith("Text Votes")));
		// The stored reply ends with one agree and its own vote 1.
		Assert.EndsWith("\t1\t1\n", server.Get("replies?comment=1"));
	}

	[Fact]
	public void DashboardPanelsSlideInAndCloseStepsBackThenCloses()
	{
		using Server server = new Server(5, Tea);
		using Player player = new Player(server);
		// The dashboard opens with Login and About listed.
		player.Do("click Dashboard");
		List<string> screen = player.Do("screen");
		Assert.Contains("Button Login", screen);
		Assert.Contains("Button About", screen);
		player.Do("click About");
		screen = player.Do("screen");
		Assert.Contains(screen, l => l.StartsWith("Text AboutText"));
		Assert.DoesNotContain("Button Login", screen);
		// The first Close steps back from About to the dashboard menu. The second leaves the
		// dashboard, after which no Close button is listed.
		player.Do("click Close");
		screen = player.Do("screen");
		Assert.Contains("Button Login", screen);
		Assert.DoesNotContain(screen, l => l.StartsWith("Text AboutText"));
		player.Do("click Close");
		Assert.DoesNotContain("Button Close", player.Do("screen"));
	}

	[Fact]
	public void FavouritesListOpensAKeptQuestionRightAfterTheCurrentOne()
	{
		using Server server = new Server(2, Tea, Sea);
		using Player player = new Player(server);
		player.Do("click Dashboard");
		player.Do("click Favorites");
		// No question is kept yet, so the list shows its empty title. Two Close taps then return
		// to play.
		Assert.Contains("Text FavoriteTitle: No favorites!", player.Do("screen"));
		player.Do("click Close");
		player.Do("click Close");

		string favourite = Top(player);
		player.Do("click Favorite");
		player.Do("swipe left");
		Assert.NotEqual(favourite, Top(player));
		player.Do("click Dashboard");
		player.Do("click Favorites");
		// The list shows the favourite's title field, chosen by whichever question came first.
		Assert.Contains("Text FavoriteTitle: " + (favourite == Shown("الشاي") ? "الطعام" : "المكان"), player.Do("screen"));
		// Open closes the dashboard and shows the favourite, lit, as the current question.
		player.Do("click Open");
		List<string> screen = player.Do("screen");
		Assert.DoesNotContain("Button Close", screen);
		Assert.Contains("TMP_Text TopText: " + favourite, screen);
		Assert.Contains("Image FavoriteHighlight #FFCC00", screen);
		// Swiping right from the opened favourite moves to a different question.
		player.Do("swipe right");
		Assert.NotEqual(favourite, Top(player));
	}

	[Fact]
	public void TwitterSignInWelcomesGoesWithRequestsAndLastsUntilSignOut()
	{
		using Server server = new Server(5, Tea);
		string prefs;
		using (Player player = new Player(server))
		{
			prefs = player.Prefs;
			player.Do("click Dashboard");
			player.Do("click Login");
			// A code sent before one was asked for is ignored, and asking still works.
			player.Do("click SubmitCode");
			// GetCode prints a line with PIN followed by digits, and the first such match is the
			// code typed next.
			string pin = player.Do("click GetCode").Select(l => Regex.Match(l, @"PIN (\d+)")).First(m => m.Success).Groups[1].Value;
			player.Do("type Code " + pin);
			player.Do("click SubmitCode");
			Assert.Contains("Text Username: Welcome, tester!", player.Do("screen"));
			player.Do("click Close");
			player.Do("click Close");
			player.Do("click Top");
			// Signed in, the vote goes with the username: the row the server returns for question
			// 1 and username tester ends in 1.
			Assert.EndsWith("\t1\n", server.Get("question?id=1&username=tester"));
		}
		// A second Player started with the saved prefs is still signed in, and SignOut empties the
		// welcome text.
		using (Player player = new Player(server, prefs))
		{
			player.Do("click Dashboard");
			player.Do("click Login");
			Assert.Contains("Text Username: Welcome, tester!", player.Do("screen"));
			player.Do("click SignOut");
			Assert.Contains("Text Username: ", player.Do("screen"));
		}
	}

	[Fact]
	public void BackKeyGoesToTheBackScreen()
	{
		using Server server = new Server(5, Tea);
		using Player player = new Player(server);
		// On the play screen Back has no target set, so it only logs.
		Assert.Contains("log: Back State not set.", player.Do("back"));
		player.Do("click Comments");
		Assert.Contains("Button Write", player.Do("screen"));
		// From the comment screen, Back returns to the play screen.
		player.Do("back");
		List<string> screen = player.Do("screen");
		Assert.Contains("Button Comments", screen);
		Assert.DoesNotContain("Button Write", screen);
	}

	[Fact]
	public void Benchmark03SpawnsTextMeshProOrTextMeshLabels()
	{
		using Server server = new Server(5, Tea);
		using Player player = new Player(server, pastSplash: false);
		// Mode 0 spawns TextMeshPro labels and mode 1 spawns TextMesh labels, with the second
		// number as the count. The earlier three labels remain after the second call.
		player.Do("benchmark03 0 3");
		Assert.Equal(3, player.Do("screen").Count(l => l == "TextMeshPro New Game Object: @"));
		player.Do("benchmark03 1 2");
		List<string> screen = player.Do("screen");
		Assert.Equal(2, screen.Count(l => l == "TextMesh New Game Object: @"));
		Assert.Equal(3, screen.Count(l => l == "TextMeshPro New Game Object: @"));
	}
}
