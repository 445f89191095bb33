/*
 * Covers buying: a sold set's sell dialog and the store call behind its yes button, the hint pack
 * asked for twice before billing answers, the upsell screen between free and sold sets, and the
 * trial's lock on later sets. Billing stays unpaid until GoogleIAB.AnswerPaid(true). Each test
 * therefore checks that an unpaid answer changes nothing, and that a paid one unlocks or adds.
 */
using StrataHost;
using UnityEngine;
using Xunit;

/// <summary>Purchases and the trial. Billing answers unpaid unless a test's own call makes it pay.</summary>
public class PurchaseTest : Play
{
	[Fact]
	public void ASoldSetsWaveAsksToBuyItAndOnlyAPaidPurchaseUnlocksIt()
	{
		// From the second set, Tide, the next-set line leads through the upsell to Ember, the
		// first sold set.
		SetInstance tide = OpenSet(Launch(), 1);
		Tap(tide.nextSetLine.createLineButton);
		Wait(3);
		Tap(((UpsellSetInstance)Current).nextSetLine.createLineButton);
		Wait(3);
		SetInstance ember = (SetInstance)Current;
		Assert.Equal("Ember", NavigationManager.CurrentSet.setName);
		OpenWave(ember, 0);
		SellSetDialog dialog = Assert.IsType<SellSetDialog>(Object.FindObjectOfType(typeof(SellSetDialog)));
		// Opening a wave of an unbought set raises the sell dialog, which names the set and its
		// puzzle count.
		Assert.Equal("Purchase: Ember\n(26 puzzles)", dialog.text.text);

		Tap(dialog.yesButton);
		Wait(1);
		Assert.Contains("Google Play billing: purchase com.cysalix.strata.ember", Output);
		// Unpaid, the set stays unbought, no purchase keys are written, and the dialog stays open.
		Assert.False(NavigationManager.CurrentSet.AllPurchased);
		Assert.False(NavigationManager.CurrentWave.lattices[0].IsUnlocked);
		Assert.False(PlayerPrefs.HasKey("EmberPurchased") || PlayerPrefs.HasKey("Spent Real World Money"));
		Assert.True(dialog != null);

		Tap(dialog.noButton);
		Wait(3);
		Assert.True(dialog == null);
		Assert.Same(ember, Current);

		OpenWave(ember, 0);
		dialog = (SellSetDialog)Object.FindObjectOfType(typeof(SellSetDialog));
		// AnswerPaid before the yes tap makes this purchase succeed. The dialog closes, the set
		// and money flags are saved, and interstitials stop.
		GoogleIAB.AnswerPaid(true);
		Tap(dialog.yesButton);
		Wait(1.5f);
		Assert.True(dialog == null);
		Assert.True(NavigationManager.CurrentSet.AllPurchased);
		Assert.Equal(1, PlayerPrefs.GetInt("Spent Real World Money"));
		Assert.False(AdManager.ShouldShowInterstitials());
		OpenLattice(0);
		Assert.Equal("Ember.1.1", NavigationManager.CurrentLattice.key);
	}

	[Fact]
	public void TwoAsksBeforeTheAnswerRecordOnePurchase()
	{
		Launch();
		GoogleIAB.AnswerPaid(true);
		GoogleProductStore.ShowHintsStoreDialog();
		GoogleProductStore.ShowHintsStoreDialog();
		Wait(1);
		// The count starts at five from the first launch and reaches 15, one pack of ten rather
		// than two.
		Assert.Equal(15, HintsUI.HintsRemaining);
	}

	[Fact]
	public void TheUpsellShowsOnlyFromAFreeSetToASoldOneAndSendsToTheStore()
	{
		SetInstance dawn = OpenSet(Launch(), 0);
		Tap(dawn.nextSetLine.createLineButton);
		Wait(3);
		// Dawn to Tide is free to free, so no upsell appears; Tide to the next set shows it.
		Assert.IsType<SetInstance>(Current);
		Tap(((SetInstance)Current).nextSetLine.createLineButton);
		Wait(3);
		UpsellSetInstance upsell = Assert.IsType<UpsellSetInstance>(Current);
		Assert.Equal("Get More!", upsell.title.text);
		Tap(GameObject.Find("Upsell Set Screen(Clone)/Get It Now").GetComponent<Button>());
		Assert.Contains("Application.OpenURL: market://details?id=com.cysalix.strata", Output);
		// On this platform, Get It Now opens the platform's own store page with the EAN instead.
		PlatformSettings.Instance.platform = Platform.NOOK;
		Tap(GameObject.Find("Upsell Set Screen(Clone)/Get It Now").GetComponent<Button>());
		Assert.Contains("Application.OpenURL: http://www.barnesandnoble.com/s/" + FortumoManager.EAN, Output);

		// On from the upsell to the sold set, then from one sold set to the next: no upsell.
		Tap(upsell.nextSetLine.createLineButton);
		Wait(3);
		Tap(((SetInstance)Current).nextSetLine.createLineButton);
		Wait(3);
		Assert.IsType<SetInstance>(Current);
		// Going from Ember to Frost, sold to sold, shows no upsell.
		Assert.Equal("Frost", NavigationManager.CurrentSet.setName);
	}

	[Fact]
	public void ATrialLocksTheLaterSetsBehindTheFullVersionDialog()
	{
		TitleScreen title = Launch(new Scenes.Settings { trialVersion = true });
		SetInstance dawn = OpenSet(title, 0);
		OpenWave(dawn, 0);
		// The first set is not locked in the trial, so no dialog appears.
		Assert.False(PlatformSettings.IsLockedForTrial);
		Assert.Null(Object.FindObjectOfType(typeof(FullVersionDialog)));
		Type("key Escape");
		Wait(3);
		Tap(dawn.nextSetLine.createLineButton);
		Wait(3);
		SetInstance tide = (SetInstance)Current;
		OpenWave(tide, 0);
		// The second set's wave is locked and raises the full version dialog. No leaves Tide
		// current, and Yes opens the store page while also staying on Tide.
		Assert.True(PlatformSettings.IsLockedForTrial);
		FullVersionDialog dialog = Assert.IsType<FullVersionDialog>(Object.FindObjectOfType(typeof(FullVersionDialog)));
		Wait(1);
		Tap(dialog.noButton);
		Wait(3);
		Assert.Same(tide, Current);

		OpenWave(tide, 0);
		dialog = (FullVersionDialog)Object.FindObjectOfType(typeof(FullVersionDialog));
		Wait(1);
		Tap(dialog.yesButton);
		Wait(3);
		Assert.Contains("Application.OpenURL: market://details?id=com.cysalix.strata", Output);
		Assert.Same(tide, Current);
	}
}
