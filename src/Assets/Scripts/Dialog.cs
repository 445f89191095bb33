using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Dialog : MonoBehaviour {

	public LineController[] lines;
	
	public EffectsMesh exclaimation;
	public EffectsMesh text;
	
	
	void Start()
	{
		// Starts invisible so the fades in AnimateIn begin from zero.
		exclaimation.alpha = 0;
		text.alpha = 0;
	}
	
	
	public void AnimateIn(float delay = 0)
	{
		StartCoroutine(AnimateInCoroutine(delay));
	}
	
	private IEnumerator AnimateInCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		var lineDelay = 0.0f;
		foreach (var line in lines)
		{
			var titleScreen = NavigationManager.Instance.titleScreenPrefab.GetComponent<TitleScreen>();
			line.InitializeForAutoLine(titleScreen.titleColorScheme.colors[1]);
			line.line.length = 30;
			line.AnimateIn(lineDelay);
			lineDelay += 0.2f;
		}
		
		// lineDelay now equals lines.Length × 0.2; for example, 3 lines give 0.6 s.
		yield return new WaitForSeconds(lineDelay);
		
		exclaimation.Fade(1.0f, 0.5f);
		text.Fade(1.0f, 1.0f);
	}
	
	public void AnimateOut(float delay = 0)
	{
		StartCoroutine(AnimateOutCoroutine(delay));
	}
	
	private IEnumerator AnimateOutCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		exclaimation.Fade(0.0f, 0.15f);
		text.Fade(0.0f, 0.15f);
		
		yield return new WaitForSeconds(0.15f);
		
		var lineDelay = 0.0f;
		for (int i = lines.Length - 1; i >= 0; i--)
		{
			LineController line = lines[i];
			StartCoroutine(LineShrinkCoroutine(lineDelay, line));
			lineDelay += 0.2f;
		}
	}
	
	private IEnumerator LineShrinkCoroutine(float delay, LineController lc)
	{
		yield return new WaitForSeconds(delay);
		var frequency = 0.0166666666666666f;
		
		// The line shrinks about 0.117 units per step, one step roughly every 1/60 s, so a 30-unit
		// line takes about 258 steps.
		var velocity = 7 * frequency;
		
		while (lc.line.length > 0.0f)
		{
			lc.line.length -= velocity;
			lc.line.DrawLineFromPathDistance(lc.line.length, false);
			yield return new WaitForSeconds(frequency);
		}
	}
	
	public void Dismiss()
	{
		AnimateOut();
		Destroy(gameObject, 1.75f);
	}
	
}
