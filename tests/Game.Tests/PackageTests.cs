/*
 * Checks the pack and level selection screen, the ready popup shown before a level, and what
 * follows a cleared level: stars filling, the pack clear reward, the next pack unlocking and the
 * ads-free offer. Boot starts a run at the main screen on a save seeded with raw PlayerPrefs
 * strings in the JSON form the records use. It also resets the play counter that the ads-free
 * offer reads. PlayAndClear starts the recorded level and Clear empties the board with hammers, so
 * tests that clear seed the wallet with ten hammers. W and L are the scene paths of the pack and
 * level widgets.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PackageTests
{
	const string W = "PackageScene/packageScrollableArea/contentContainer/PackageWidget";
	const string L = "PackageScene/levelScrollableArea/contentContainer/LevelWidget";

	/// <summary>
	/// JSON in the form the save keeps under record_game; Clear gives a record_level value.
	/// </summary>
	static string Game(int pack, int level) => "{\"currentPackageIndex\":" + pack + ",\"currentLevelIndex\":" + level + "}";
	static string Clear(int stars) => "{\"isClear\":true,\"starCount\":" + stars + "}";

	/// <summary>A run on a save holding these records (as the play and result code leave them), past the entry popups.</summary>
	static void Boot(params string[] keyValues)
	{
		// A static counter, so without this reset it would carry over between tests.
		AdsFreePopupHandler.PlayCount = 0;
		Harness.AtMain(() =>
		{
			// keyValues holds pairs: a key at each even index, its value right after it.
			for (int i = 0; i < keyValues.Length; i += 2)
				PlayerPrefs.SetString(keyValues[i], keyValues[i + 1]);
		});
	}

	const string Hammers = "{\"coin\":1000,\"hammer\":10}";

	/// <summary>Plays the level that record_game names from the main screen, as TutorialTests does, and clears it.</summary>
	static string PlayAndClear(params string[] then)
	{
		Harness.Play("click OnClickPlay", "click OnClickPlay", "wait 4", "click OnClickSkip");
		return Clear(then);
	}

	/// <summary>
	/// Hammers a face-up card until the board is empty (ranks are dealt at random, a hammer takes
	/// any face-up card), waits out the result popup's stars, then runs the commands.
	/// </summary>
	static string Clear(params string[] then)
	{
		// At most 10 hammer uses, each taking one face-up card; a board with more cards left would
		// fail the ResultPopup check below.
		for (int i = 0; i < 10 && CardHandler.Instance.GetCardCount() > 0; i++)
		{
			// The card is picked before the hammer is chosen, and OnMouseDown is sent straight to
			// it instead of a tap.
			Card card = CardHandler.Instance.VisibleCardList.First(c => c.IsVisible);
			Harness.Play("click OnClickHammerItem");
			card.gameObject.SendMessage("OnMouseDown");
			Harness.Play("wait 2");
		}
		Harness.Play("wait 8");
		Assert.Equal("ResultPopup", Harness.Popups());
		return Harness.Play(then);
	}

	[Fact]
	public void PacksShowClearedOpenLockedAndComingSoonAndTheSelectedPacksLevelsWithStars()
	{
		// Pack 0 is cleared, the game is at pack 1 level 2, and level 0 of pack 1 has 2 stars. So
		// pack 1 shows open and selected, pack 2 locked, level 2 open and level 3 locked.
		Boot("record_game", Game(1, 2), "record_pack_0", "{\"isClearPack\":true}", "record_level_1_0", Clear(2));
		var s = Harness.Play("click OnClickPackage", "show");
		Assert.Contains(W + "/icon: package_clear", s);
		Assert.Contains(W + "#1/icon: package_open", s);
		Assert.Contains(W + "#1/bg: package_bg_select", s);
		Assert.Contains(W + "#2/icon: package_lock", s);
		Assert.Contains(W + "#16/title: Coming soon", s);
		Assert.Contains(L + "/stars1: star_on", s);
		Assert.Contains(L + "/stars2: star_off", s);
		Assert.Contains(L + "#2/bg: level_open", s);
		Assert.Contains(L + "#3/bg: level_lock", s);

		// Tapping the locked pack 2 does not select it, so pack 0 stays selected with exactly its
		// 10 levels, L to L#9.
		s = Harness.Play("tap " + W, "tap " + W + "#2", "show");
		Assert.Contains(W + "/bg: package_bg_select", s);
		Assert.Contains(L + "#9/number: 10", s);
		Assert.DoesNotContain(L + "#10/", s);
		Assert.Contains(L + "#3/bg: level_open", s);
	}

	[Fact]
	public void TheNavigationNamesTheSelectedPackWhileItIsScrolledOffAnEdge()
	{
		Boot("record_game", Game(5, 0));
		Harness.Play("click OnClickPackage", "hover PackageScene/packageScrollableArea");
		// Scrolling moves the selected pack 5 off one edge and the navigation names it at that
		// edge; while it is in view the navigation shows nothing.
		Assert.Contains("navigation/bottom: Cove", Harness.Play("scroll 1", "show"));
		Assert.DoesNotContain("navigation/", Harness.Play("scroll -3", "show"));
		Assert.Contains("navigation/top: Cove", Harness.Play("scroll -20", "show"));
	}

	[Fact]
	public void ALevelOpensTheReadyPopupWithCostTitleStarsAndBoostersToToggle()
	{
		Boot("record_game", Game(0, 1), "record_level_0_0", Clear(2), "wallet", "{\"coin\":1000,\"highlight\":2}");
		var s = Harness.Play("click OnClickPackage", "tap " + L + "#2", "tap " + L, "show");
		Assert.Equal("ReadyPopup", Harness.Popups());
		Assert.Contains("ReadyPopup/costCoin: 50 coins", s);
		Assert.Contains("ReadyPopup/title: Beach-1", s);
		var stars = Engine.Roots.Last().GetComponent<ReadyPopupHandler>().transform;
		// The popup's stars follow the saved two: stars0 and stars1 on, stars2 off.
		Assert.Equal(new[] { true, true, false }, new[] { "stars0", "stars1", "stars2" }.Select(n => stars.Find(n).gameObject.activeSelf));
		// With enough coins for the level, the video button does not bounce.
		Assert.False(Object.FindObjectOfType<PuddingAnimation>().enabled);

		Assert.Contains("highlight/bg: ready_item_on", Harness.Play("click OnClickItem highlight", "show"));
		Assert.Contains("highlight/bg: ready_item_off", Harness.Play("click OnClickItem highlight", "show"));
		// The wallet holds no bomb, so choosing it opens the booster popup on top.
		Harness.Play("click OnClickItem bomb");
		Assert.Equal("BoosterPopup", Engine.Roots.Last().name);
	}

	[Theory]
	[InlineData("click OnClickPlay", 950, "PlayScene")]
	[InlineData("click OnClickVideoPlay", 1000, "PlayScene")]
	[InlineData("click OnClickClose", 1000, "PackageScene")]
	[InlineData("key Escape", 1000, "PackageScene")]
	public void TheReadyPopupPlaysByPayingOrByVideoOrClosesWithoutPlaying(string command, int coins, string scene)
	{
		Boot();
		var s = Harness.Play("click OnClickPackage", "tap " + L, command, "show");
		Assert.StartsWith("== " + scene, s);
		Assert.Equal("", Harness.Popups());
		Assert.Equal(coins, Harness.Coins());
	}

	[Theory]
	[InlineData(2, true)]
	[InlineData(3, false)]
	public void TheReadyPopupOffersThreeVideoPlaysADay(int played, bool offered)
	{
		// Today's date as the reward date makes the stored count apply, and 3 plays used leave no
		// video button.
		Boot("VIDEOPLAY_REWARD_DATE", System.DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));
		PlayerPrefs.SetInt("VIDEOPLAY_REWARD_COUNT", played);
		Assert.Equal(offered, Harness.Play("click OnClickPackage", "tap " + L, "show").Contains("ReadyPopup/btnVideoPlay"));
	}

	[Fact]
	public void WithTooFewCoinsPlayOpensTheStoreAndTheVideoButtonBounces()
	{
		Boot("wallet", "{\"coin\":10}");
		Harness.Play("click OnClickPackage", "tap " + L);
		var bounce = Object.FindObjectOfType<PuddingAnimation>();
		// 10 coins are below the 50 cost, so the video button bounces and its scale changes within
		// 0.3 seconds.
		Assert.True(bounce.enabled);
		Vector3 scaleBefore = bounce.transform.localScale;
		Harness.Play("wait 0.3");
		Assert.NotEqual(scaleBefore, bounce.transform.localScale);

		Harness.Play("click OnClickPlay");
		// Play without enough coins opens the store with the first offer above it and charges
		// nothing.
		Assert.Equal("ReadyPopup,StorePopup,FirstOfferPopup", Harness.Popups());
		Assert.Equal(10, Harness.Coins());

		// Play pressed again while the store is open neither plays nor charges
		Object.FindObjectOfType<ReadyPopupHandler>().SendMessage("OnClickPlay");
		Assert.Equal("ReadyPopup,StorePopup,FirstOfferPopup", Harness.Popups());
		Assert.Equal(10, Harness.Coins());
	}

	[Fact]
	public void AfterAClearedLevelTheStarsFillAndTheNextLevelIsOffered()
	{
		Boot("record_game", Game(0, 2), "wallet", Hammers);
		// Just after returning, the cleared level's third star is still off; after 1.5 seconds it
		// is on and the ready popup offers the next level.
		var s = PlayAndClear("click OnClickNext", "show");
		Assert.Contains(L + "#2/stars1: star_off", s);
		s = Harness.Play("wait 1.5", "show");
		Assert.Contains(L + "#2/stars2: star_on", s);
		Assert.Contains("ReadyPopup/title: Beach-4", s);
		Assert.True(DataContainer<Data.Root>.Data.packs[0].levels[2].record.isClearAnimation);
	}

	[Theory]
	[InlineData("click OnClickOpen|wait 1|click OnClickClaim", 500)]
	[InlineData("click OnClickOpen|wait 1|click OnClickVideo", 1500)]
	[InlineData("key Escape", 500)]
	[InlineData("click OnClickOpen|wait 1|send OnClickVideo|key Escape", 1500)]
	public void APackClearPaysItsRewardAndTheNextPackUnlocks(string commands, int reward)
	{
		Boot("record_game", Game(0, 9), "wallet", Hammers);
		PlayerPrefs.SetInt("TUTORIAL_0_9", 1);
		PlayAndClear("click OnClickNext");
		Assert.Equal("PackageClearPopup", Harness.Popups());
		int coins = Harness.Coins();
		Harness.Play("wait 1");
		foreach (var command in commands.Split('|'))
			if (command.StartsWith("send ")) // a press with no frame after it (Escape then comes during the count-up)
				Object.FindObjectOfType<PackageClearPopupHandler>().SendMessage(command.Substring(5));
			else
				Harness.Play(command);
		// Waits in 0.1 second steps until every popup has closed, so the payout has finished
		// before coins are compared.
		while (Harness.Popups() != "")
			Harness.Play("wait 0.1");
		Assert.Equal(coins + reward, Harness.Coins());
		Assert.True(DataContainer<Data.Root>.Data.packs[0].record.isClearPack);

		// Right after the popups close, pack 1 still shows locked; 2.5 seconds later it is open
		// and selected and its first level is offered.
		Assert.Contains(W + "#1/icon: package_lock", Harness.Play("show"));
		var s = Harness.Play("wait 2.5", "show");
		Assert.Contains(W + "#1/icon: package_open", s);
		Assert.Contains(W + "#1/bg: package_bg_select", s);
		Assert.Contains("ReadyPopup/title: Harbor-1", s);
	}

	[Fact]
	public void CloseAndBackReturnToTheMainScreen()
	{
		Boot();
		Assert.Contains("== PackageScene", Harness.Play("click OnClickPackage", "show"));
		Assert.StartsWith("== MainScene", Harness.Play("click OnClickClose", "show"));
		Assert.StartsWith("== MainScene", Harness.Play("click OnClickPackage", "key Escape", "show"));
	}

	[Fact]
	public void TheAdsFreeOfferComesAfterTheFifthPlayAndADeclinedPurchaseLeavesItOpen()
	{
		Boot("record_game", Game(0, 2), "wallet", Hammers);
		// Set to 4 after Boot reset it to 0, so this clear counts as the fifth play.
		AdsFreePopupHandler.PlayCount = 4;
		// The purchase is declined, so the ads-free popup stays open and the scene is not locked.
		PlayAndClear("click OnClickNext", "wait 1.5", "click OnClickBuy");
		Assert.Equal("AdsFreePopup", Harness.Popups());
		Assert.False(Scene.IsLocked);
		Harness.Play("click OnClickClose");
		Assert.Equal("ReadyPopup", Harness.Popups());
		// Once closed, the offer cannot show again at once.
		Assert.False(AdsFreePopupHandler.CanShowAdsFreePopup());

		Harness.Play("click OnClickPlay", "wait 4");
		Clear("click OnClickNext", "wait 1.5");
		// The counter restarted with the offer, so one more play gives 1 and only the ready popup
		// follows.
		Assert.Equal(1, AdsFreePopupHandler.PlayCount);
		Assert.Equal("ReadyPopup", Harness.Popups());
	}
}
