/*
 * Checks the title screen the host builds: the first-launch bookkeeping and its once-only grant of
 * hints, the swipe that draws the title line into the set screen, the stored sound setting and its
 * fade of what plays, the achievements sign-in, and the quit dialog and Escape. Several tests
 * relaunch within one test to see what a second start keeps from PlayerPrefs.
 */
using StrataHost;
using UnityEngine;
using Xunit;

/// <summary>Launch and the title screen.</summary>
public class LaunchTest : Play
{
	[Fact]
	public void TheTitleComesUpAndTheFirstLaunchIsPaidOnce()
	{
		// The first launch in Korean, the next in the device's language now.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// The original culture was saved just above, so the second launch can restore it.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ko-KR");
		Scenes.Game();
		Type("wait 0.5");
		TitleScreen title = Assert.IsType<TitleScreen>(Current);
		// Half a second in, the options are still hidden; 2.5 seconds later they have animated in.
		Assert.Equal(0f, title.titleOptionsController.soundButton.alpha);
		Wait(2.5f);
		Assert.Contains("Animating in titleoptions", Output);
		Assert.True(title.titleOptionsController.soundButton.alpha > 0.5f);
		Assert.True(Logged("First Launch"));
		// A first launch logs First Launch, grants five hints and stores a non-empty first-launch
		// date.
		Assert.Equal(5, HintsUI.HintsRemaining);
		string firstDate = PlayerPrefs.GetString("First Launch Date");
		Assert.NotEqual(string.Empty, firstDate);

		// The count is lowered and the recorded calls are cleared. This shows the second launch
		// neither grants hints nor logs First Launch, and it keeps the stored date.
		HintsUI.HintsRemaining = 2;
		AndroidJavaClass.calls.Clear();
		System.Globalization.CultureInfo.CurrentCulture = culture;
		Scenes.Game();
		Wait(1);
		Assert.IsType<TitleScreen>(Current);
		Assert.False(Logged("First Launch"));
		Assert.Equal(2, HintsUI.HintsRemaining);
		Assert.Equal(firstDate, PlayerPrefs.GetString("First Launch Date"));
	}

	[Fact]
	public void SwipingTheTitleLineDrawsIt()
	{
		TitleScreen title = Launch();
		// The swipe is typed as raw down, move and up at the line's screen point. An 80-pixel move
		// must lengthen the drawn line by more than 0.9, and release carries on to the set screen.
		Vector3 start = Camera.main.WorldToScreenPoint(title.interactiveLine.createLineButton.transform.position);
		Type(string.Format("down {0:0} {1:0}", start.x, start.y));
		float before = title.interactiveLine.CurrentLineDistance;
		Type(string.Format("move {0:0} {1:0}", start.x + 80, start.y));
		Assert.True(title.interactiveLine.CurrentLineDistance > before + 0.9f);
		Type(string.Format("up {0:0} {1:0}", start.x + 80, start.y));
		Wait(3);
		Assert.IsType<SetInstance>(Current);
	}

	[Fact]
	public void TheSoundSettingIsKeptAndTurningItOffFadesWhatPlays()
	{
		TitleScreen title = Launch();
		// Something must be playing so the fade can be seen once sound is switched off.
		StrataSoundManager.Instance.PlayWinSting();
		StrataSound playing = Object.FindObjectOfType(typeof(StrataSound)) as StrataSound;
		Tap(title.titleOptionsController.soundButton);
		Assert.False(StrataSoundManager.SoundEnabled);
		Assert.StartsWith("Sound Off", title.titleOptionsController.soundButton.renderer.material.name);
		float volume = playing.audio.volume;
		Wait(0.2f);
		// Within 0.2 seconds the volume drops. A second later the sound object is destroyed, which
		// Unity's overloaded == reports as null.
		Assert.True(playing.audio.volume < volume);
		Wait(1);
		Assert.True(playing == null);
		StrataSoundManager.Instance.PlayWinSting();
		// With sound off, a new sting creates no sound object.
		Assert.Null(Object.FindObjectOfType(typeof(StrataSound)));

		// Relaunching reads the setting back, so sound stays off until it is tapped again.
		title = Launch();
		Assert.False(StrataSoundManager.SoundEnabled);
		Assert.StartsWith("Sound Off", title.titleOptionsController.soundButton.renderer.material.name);
		Tap(title.titleOptionsController.soundButton);
		Assert.True(StrataSoundManager.SoundEnabled);
		Assert.StartsWith("Sound On", title.titleOptionsController.soundButton.renderer.material.name);
	}

	[Fact]
	public void TheAchievementsButtonSignsInThenShowsThem()
	{
		PlayerPrefs.SetInt("checkConnectionAttempts", 2);  // The game has already tried to sign in twice.
		TitleScreen title = Launch();
		Assert.False(PlayGameServices.isSignedIn());
		Tap(title.titleOptionsController.achievementButton);
		// The second press comes before the sign-in answers. It must not show the achievements
		// early, and they must not show twice once the sign-in completes a tenth of a second
		// later.
		title.titleOptionsController.AchievementButtonPressed();  // Pressed again before the sign-in answers.
		Assert.DoesNotContain("achievements unlocked", Output);
		Wait(0.1f);
		Assert.True(PlayGameServices.isSignedIn());
		// The achievements show once.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(Output, "PlayGameServices: achievements unlocked: none"));
		// Also rules out the output folding a repeated line into a repeat note.
		Assert.DoesNotContain("achievements unlocked: none" + System.Environment.NewLine + "(the message above repeated", Output);
	}

	[Fact]
	public void TheQuitDialogClosesOnNoAndQuitsOnYesAsEscapeDoes()
	{
		Launch();
		Button quit = GameObject.Find("Quit Button/Button").GetComponent<Button>();
		Tap(quit);
		Wait(1);
		QuitDialog dialog = Assert.IsType<QuitDialog>(Object.FindObjectOfType(typeof(QuitDialog)));
		Tap(dialog.noButton);
		Wait(1);
		Assert.Null(Object.FindObjectOfType(typeof(QuitDialog)));
		// No only closes the dialog, and quitRequested stays false.
		Assert.False(PlayerLoop.quitRequested);
		Tap(quit);
		Wait(1);
		Tap(((QuitDialog)Object.FindObjectOfType(typeof(QuitDialog))).yesButton);
		Assert.True(PlayerLoop.quitRequested);

		// A fresh launch, so Escape on the bare title requests the quit without any dialog tap.
		Launch();
		Type("key Escape", "wait 0.2");
		Assert.True(PlayerLoop.quitRequested);
	}
}
