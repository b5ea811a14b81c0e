using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using static World;

/// <summary>
/// The console paths: sign-in, sign-out and change of user on the PS4 and Xbox
/// stand-ins; achievements, trophies and their popup; rich presence.
/// </summary>
public class ConsoleTests
{
	static UserBase user()
	{
		return GameController.instance.userEvent.currentUser;
	}

	/// <summary>Names of the scenes loaded from now on.</summary>
	static List<string> loads()
	{
		List<string> names = new List<string>();
		SceneManager.sceneLoaded += (s, m) => names.Add(s.name);
		return names;
	}

	[Fact]
	public void Ps4SignsInAtStartAndItsSignOutAndSignInKeepTheGameWhereItIs()
	{
		World.Fresh(RuntimePlatform.PS4);
		StartTests.toMainMenu();
		Assert.Equal(Sony.StandIn.UserId, user().id);
		Assert.Equal(Sony.StandIn.OnlineName, user().nombre);
		Assert.True(Sony.StandIn.TrophyPackRegistered);

		// PS4UE raises SIGN_OUT and SIGN_IN, which GameController does not leave the scene for.
		List<string> loaded = loads();
		Sony.StandIn.SignIn(false);
		Engine.RunFrames(2);
		Sony.StandIn.SignIn(true);
		Engine.RunFrames(2);
		Assert.Empty(loaded);
		Assert.False(GameController.instance.isLogOutStart);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void XboxSignOutGoesBackToPreIntroAndThePickerSignsInAgain()
	{
		World.Fresh(RuntimePlatform.XboxOne);
		StartTests.toMainMenu();
		Xbox.StandIn.SignOut();
		Assert.Null(user());
		Engine.RunFrames(1);
		Assert.Equal("PreIntro", StartTests.scene());
		Assert.True(Engine.RunUntil(() => StartTests.scene() == "Intro", 200)); // PreIntro's 3 s wait, no user
		Assert.False(GameController.instance.isInitialized);

		// At the title, pressing start without a user opens the account picker; its completed
		// sign-in starts the game over from PreIntro with that user.
		StartTests.key();
		Assert.True(Engine.RunUntil(() => GameObject.Find("TextPressStart") != null, 900));
		List<string> loaded = loads();
		StartTests.key();
		Assert.True(Engine.RunUntil(() => loaded.Contains("PreIntro"), 10));
		Assert.Equal(Xbox.StandIn.GamerTag, user().nombre);
		Assert.True(GameController.instance.isInitialized);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void XboxChangeOfUserAtTheTitleGoesBackToPreIntro()
	{
		World.Fresh(RuntimePlatform.XboxOne);
		StartTests.toMainMenu();
		List<string> loaded = loads();
		Users.User second = Xbox.StandIn.SignIn(2, "Second");
		Assert.Equal(Xbox.StandIn.UserId, user().id); // a sign-in while a user is held changes nothing
		Xbox.StandIn.PairController((Users.User)GameController.instance.userEvent.userObj, second);
		Engine.RunFrames(1);
		// Back in PreIntro, the new user's start-up completes at once, which ends PreIntro's wait.
		Assert.Equal("PreIntro", loaded[0]);
		Assert.Equal("Second", user().nombre);
		Assert.True(GameController.instance.isInitialized);
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(RuntimePlatform.WindowsPlayer)]
	[InlineData(RuntimePlatform.PS4)]
	public void TheMasambaCutSceneEndUnlocksItsAchievement(RuntimePlatform platform)
	{
		World.Fresh(platform);
		GameObject end = null;
		SpecialLevelTests.Scene(WordsLevel.WordsLevelType.NO_WORDS, go => {
			go.AddComponent<CutSceneMasamba>();
			end = Child(go, "EndOfLevel", typeof(BoxCollider2D), typeof(EndOfLevel));
			end.GetComponent<BoxCollider2D>().isTrigger = true;
		});
		GameObject walker = new GameObject("Walker", typeof(Rigidbody2D), typeof(BoxCollider2D));
		walker.tag = "Player";
		walker.transform.position = end.transform.position;
		Engine.RunFrames(2);
		if (platform == RuntimePlatform.PS4)
		{
			Assert.Equal(new[] { 10 }, Sony.StandIn.UnlockedTrophies);
		}
		else
		{
			Assert.True(GameController.instance.achievementsManager.isAchievementUnlocked(10));
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ThePopupSlidesUpWaitsAndSlidesBack()
	{
		World.Fresh();
		AchievementsController popup = null;
		Engine.Setup(() => {
			popup = new GameObject("Achievements").AddComponent<AchievementsController>();
			popup.achivementObject = Child(popup.gameObject, "Popup");
			Child(popup.achivementObject, "Anim", typeof(Animator));
			popup.limitUp = 50;
		});
		Engine.RunFrames(1);
		Transform box = popup.achivementObject.transform;
		popup.achievementUnlocked();
		Assert.True(Engine.RunUntil(() => box.localPosition.y >= 50, 60));
		Engine.RunFrames(100);
		Assert.True(box.localPosition.y >= 50);
		Assert.True(box.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Achievement_out"));
		Assert.True(Engine.RunUntil(() => box.localPosition.y <= 0, 120));
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(RuntimePlatform.PS4)]
	[InlineData(RuntimePlatform.XboxOne)]
	public void TheStartScenePresenceIsSetOnTheConsoles(RuntimePlatform platform)
	{
		World.Fresh(platform, SystemLanguage.Spanish);
		StartTests.toMainMenu();
		if (platform == RuntimePlatform.PS4)
		{
			Assert.Equal(Sony.StandIn.UserId, Sony.StandIn.Presence.UserId.Id);
			Assert.False(string.IsNullOrEmpty(Sony.StandIn.Presence.DefaultGameStatus));
			Assert.Equal("spa", Sony.StandIn.Presence.LocalizedGameStatuses[5].LanguageCode.ToString());
		}
		else
		{
			Assert.Equal(Presence.START, Xbox.StandIn.Presence);
		}
		Assert.Empty(Engine.Exceptions);
	}
}
