using System;
using System.IO;
using StrataHost;
using UnityEngine;
using Xunit;

// The game has one scene and global state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: fresh PlayerPrefs and plug-in files in a folder of the test's own, the scene built by the
/// host's own code, and input handed in as the typed lines the host reads.
/// </summary>
public abstract class Play : IDisposable
{
	/// <summary>
	/// Each test has its own folder, so no PlayerPrefs carry from one test to the next. Dispose
	/// deletes it.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "strata-test-" + Guid.NewGuid().ToString("N"));
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();

	/// <summary>What the game and the stand-ins printed so far.</summary>
	protected string Output { get { return output.ToString(); } }

	protected Play()
	{
		// Output is captured before the scene unloads, so everything the test causes is in Output.
		Console.SetOut(output);
		// This unloads whatever scene the last test left, since state is global.
		Scenes.Unload();
		PlayerPrefs.FilePath = Path.Combine(folder, "PlayerPrefs.json");
		AndroidJavaClass.calls.Clear();
		// Tests start with a network, so anything that checks reachability finds one.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	public void Dispose()
	{
		// The scene is unloaded before the console is restored, so its teardown prints stay
		// captured.
		Scenes.Unload();
		Console.SetOut(console);
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	protected static void Type(params string[] lines)
	{
		// The host must accept every line. The line itself is the failure message.
		foreach (string line in lines) Assert.True(Program.Run(line), line);
	}

	/// <summary>
	/// Invariant culture keeps "0.6" from being written "0,6" under a culture that uses a decimal
	/// comma.
	/// </summary>
	protected static void Wait(float seconds) { Type("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

	/// <summary>Taps the screen where the object is: a down and an up on its place in screen pixels.</summary>
	protected static void Tap(Component target)
	{
		Collider box = target.collider;
		// The tap lands on the collider's centre where there is one, else on the transform's
		// position.
		Vector3 p = Camera.main.WorldToScreenPoint(box != null ? box.bounds.center : target.transform.position);
		// The point is rounded to whole pixels.
		string at = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0} {1:0}", p.x, p.y);
		Type("down " + at, "up " + at);
	}

	protected static ScreenInstance Current { get { return NavigationManager.Instance.CurrentScreen(); } }

	/// <summary>Launches the game and waits out the title's intro.</summary>
	protected static TitleScreen Launch(Scenes.Settings settings = null)
	{
		Scenes.Game(settings);
		// Six seconds cover the title's intro.
		Wait(6);
		return (TitleScreen)Current;
	}

	/// <summary>Swipes the title's nav line, then the next-set lines, to the set of that index.</summary>
	protected static SetInstance OpenSet(TitleScreen title, int index)
	{
		Tap(title.interactiveLine.createLineButton);
		Wait(3);
		for (int i = 0; i < index; i++)
		{
			Tap(((SetInstance)Current).nextSetLine.createLineButton);
			Wait(3);
		}
		// This is null rather than a cast failure if the last swipe did not land on a set.
		return Current as SetInstance;
	}

	protected static WaveInstance OpenWave(SetInstance set, int index)
	{
		Tap(set.waveLines[index].createLineButton);
		Wait(3);
		return (WaveInstance)Current;
	}

	/// <summary>The wave's square of the lattice of that index.</summary>
	protected static ColorSquareButton WaveSquare(int index)
	{
		ColorSquareButton[] buttons = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(ColorSquareButton)), o => (ColorSquareButton)o);
		// Squares show 1-based numbers, so index 0 finds "1".
		return Array.Find(buttons, b => b.myColorSquare.number.Text == (index + 1).ToString());
	}

	/// <summary>Taps the wave's square of that lattice; the lattice (or its tutorial) opens.</summary>
	protected static LatticeInstance OpenLattice(int index)
	{
		Tap(WaveSquare(index));
		Wait(3);
		return (LatticeInstance)Current;
	}

	/// <summary>Lays the lattice's stripes in the order of its row actions, each in its colour by number key.</summary>
	protected static void Solve(LatticeInstance lattice, Lattice data)
	{
		foreach (RowAction action in data.rowActions)
			Lay(lattice, action.rowIndex, action.colorIndex);
		Wait(2);
	}

	protected static void Lay(LatticeInstance lattice, int stripe, int color)
	{
		// Number keys are 1-based: colour 0 is Alpha1.
		Type("key Alpha" + (color + 1));
		Tap(lattice.allColorStrips[stripe].createLineButton);
		// 0.6 s lets each stripe finish drawing before the next is laid.
		Wait(0.6f);
	}

	protected static bool Logged(string eventName)
	{
		// The first argument of the event call is its name.
		return AndroidJavaClass.calls.Exists(c => c.Key.EndsWith("LogFlurryEvent") && (string)c.Value[0] == eventName);
	}
}
