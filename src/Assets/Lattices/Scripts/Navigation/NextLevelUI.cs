/*
 * Shows a "next level" prompt once a lattice is finished and, when it is tapped, advances the
 * player. Show activates the object and runs ShowCoroutine. That coroutine builds a scaled-down
 * preview of the upcoming lattice, or a single wave-coloured square when there is no next lattice,
 * then fades it in and starts the looping BloopPrompt pulse. A tap on hitBox, or a direct call to
 * TriggerNextLevel, runs RemoveLines. RemoveLines fades everything out, waits for every colour
 * strip on the screen to finish its end animation, then opens the next lattice or goes back, after
 * an interstitial ad if one is shown.
 */
using System;
using System.Collections;
using UnityEngine;

public class NextLevelUI : MonoBehaviour
{
  /// <summary>
  /// Only this collider is ray-tested on touch end, so taps anywhere else on screen are ignored.
  /// </summary>
  public Collider hitBox;
  public EffectsMesh nextText;
  public GameObject previewSquarePrefab;
  public EffectsMesh frameBox;
  public EffectsMesh perfectCrown;
  public EffectsMesh perfectText;

  public bool IsShowing
  {
    get { return gameObject.active; }
  }

  /// <summary>
  /// Starts hidden; Show is what activates it, and OnEnable then hooks up touch handling.
  /// </summary>
  private void Start()
  {
    gameObject.SetActive(false);
  }

  /// <summary>
  /// The touch subscription follows the active state, so taps are only handled while the prompt is
  /// showing.
  /// </summary>
  private void OnEnable()
  {
    TouchRecorder.OnTouchEnd += OnTouchEnd;
  }

  private void OnDisable()
  {
    TouchRecorder.OnTouchEnd -= OnTouchEnd;
  }

  /// <summary>
  /// Reading renderer.material gives each renderer its own material instance, so those instances
  /// are destroyed here; only children and grandchildren are visited.
  /// </summary>
  private void OnDestroy()
  {
    foreach (Transform child in transform)
    {
      foreach (Transform grandchild in child)
      {
        if (grandchild.renderer != null)
        {
          DestroyImmediate(grandchild.renderer.material);
        }
      }
    }
  }

  private void OnTouchEnd(TouchRecorder.TouchRecord record)
  {
    // Uses the final entry of the gesture, which is where the finger lifted; this assumes the
    // record holds at least one entry.
    TouchRecorder.TouchEntry entry = record.touches[record.touches.Count - 1];

    Ray r = Camera.mainCamera.ScreenPointToRay(new Vector3(entry.position.x, entry.position.y, 0f));
    RaycastHit hit;

    if (hitBox.Raycast(r, out hit, float.MaxValue))
    {
      TriggerNextLevel();
    }
  }

  /// <summary>
  /// Also clears the lattice hint state, so hints do not carry over to the next level.
  /// </summary>
  public void TriggerNextLevel()
  {
    StartCoroutine(RemoveLines());
    LatticeHintState.ClearHintState();
  }

  public void Show(float delay = 0f)
  {
    gameObject.SetActive(true);
    StartCoroutine(ShowCoroutine(delay));
  }

  IEnumerator ShowCoroutine(float delay)
  {
    GameObject[] colorSquareList = null;

    Lattice lattice = NavigationManager.NextLattice;
    // On a tutorial screen the preview shows the current lattice rather than the next one.
    if (NavigationManager.Instance.CurrentScreen().screenType == NavigationManager.ScreenType.Tutorial)
    {
      lattice = NavigationManager.CurrentLattice;
    }

    if (lattice != null)
    {
      LatticeInstance screen = NavigationManager.Instance.CurrentScreen() as LatticeInstance;

      // Sizes the preview so the whole grid spans screen.squareSpacing. Example: spacing 4, size
      // 4, prefab scale 1 gives latticeScale 4/(1.1*4)=0.909, per-square spacing 1.0, total size
      // 4.
      float latticeScale = screen.squareSpacing / (previewSquarePrefab.transform.localScale.x * 1.1f * lattice.size);
      float squareSpacing = previewSquarePrefab.transform.localScale.x * 1.1f * latticeScale;
      float latticeSize = lattice.size * squareSpacing;

      GameObject preview = new GameObject("Preview");
      preview.transform.parent = transform;

      // Offset that centres the grid on this object; with size 4 and spacing 1, squares at 0..3
      // are shifted by -1.5 to sit at -1.5..1.5.
      float latticeCenter = (latticeSize - squareSpacing) / 2f;

      preview.transform.localPosition = new Vector3(-latticeCenter, -latticeCenter, 0f);

      colorSquareList = new GameObject[lattice.lattice.Length];

      Color clearColor = Color.grey;
      for (int row = 0; row < lattice.size; ++row)
      {
        for (int column = 0; column < lattice.size; ++column)
        {
          Color color = clearColor;
          // Cells are stored row-major and -1 marks an empty cell, which stays grey.
          if (lattice.lattice[column + (row * lattice.size)] != -1)
          {
            color = lattice.colorScheme.colors[lattice.lattice[column + (row * lattice.size)]];
          }
          // Every square starts invisible; the fade loop below raises its alpha.
          color.a = 0f;

          GameObject previewSquare = Instantiate(previewSquarePrefab) as GameObject;
          previewSquare.transform.parent = preview.transform;
          previewSquare.transform.localScale = previewSquare.transform.localScale * latticeScale;
          previewSquare.transform.localPosition = new Vector3(column * squareSpacing, row * squareSpacing, 0f);
          previewSquare.transform.localRotation = Quaternion.identity;
          previewSquare.renderer.material.color = color;

          colorSquareList[column + (row * lattice.size)] = previewSquare;
        }
      }

      Localize.SetFont(nextText.GetComponent<TextMesh>());
      nextText.GetComponent<TextMesh>().text = Localize.Get("Next");
      nextText.transform.localPosition = new Vector3(0f, -latticeCenter - .65f, nextText.transform.localPosition.z);

      perfectCrown.transform.localPosition = frameBox.transform.localPosition + Vector3.up * 1f - Vector3.right * .6f;

      Localize.SetFont(perfectText.GetComponent<TextMesh>());
      perfectText.Text = Localize.Get(perfectText.Text);

      // Tutorial lattices shift the whole prompt slightly down and left.
      if (NavigationManager.CurrentLattice.tutorial != null)
      {
        transform.position += new Vector3(-.3f, -.3f, 0f);
      }

      if (NavigationManager.Instance.CurrentScreen().screenType == NavigationManager.ScreenType.Tutorial)
      {
        nextText.GetComponent<TextMesh>().text = Localize.Get("Try It");
      }
    }
    else
    {
      // Wave colours are indexed from the end of the scheme; with 3 waves and wave index 0 this
      // reads colors[2].
      Color waveColor = NavigationManager.CurrentSet.colorScheme.colors[NavigationManager.CurrentSet.waves.Length - 1 - NavigationManager.currentWaveIndex];
      waveColor.a = 0f;

      float squareSize = 1f;

      GameObject preview = new GameObject("Preview");
      preview.transform.parent = transform;
      preview.transform.localPosition = Vector3.zero;

      colorSquareList = new GameObject[1];

      GameObject previewSquare = Instantiate(previewSquarePrefab) as GameObject;
      previewSquare.transform.parent = preview.transform;
      previewSquare.transform.localScale = Vector3.one * squareSize;
      previewSquare.transform.localPosition = Vector3.zero;
      previewSquare.transform.localRotation = Quaternion.identity;
      previewSquare.renderer.material.color = waveColor;

      colorSquareList[0] = previewSquare;

      Localize.SetFont(nextText.GetComponent<TextMesh>());
      nextText.Text = Localize.Get("Complete");
      nextText.transform.localPosition = new Vector3(0f, -squareSize / 2f - .5f, nextText.transform.localPosition.z);

      perfectCrown.transform.localPosition = frameBox.transform.localPosition + Vector3.up * 1f - Vector3.right * .6f;

      if (NavigationManager.CurrentLattice.tutorial != null)
      {
        transform.position += new Vector3(-.3f, -.3f, 0f);
        nextText.Text = Localize.Get("Done");
      }
    }
    
    // Text, frame and crown are zeroed before the delay so nothing flashes at full opacity while
    // waiting.
    Color c = nextText.renderer.material.color;
    c.a = 0f;
    nextText.renderer.material.color = c;

    frameBox.alpha = 0f;

    perfectCrown.alpha = 0f;
    perfectText.alpha = 0f;

    yield return new WaitForSeconds(delay);

    float duration = .3f;
    float frequency = 1f/60f;

    // The crown and "perfect" text appear only for a perfected, non-tutorial lattice, and fade on
    // their own timing.
    if (NavigationManager.CurrentLattice.status == LatticeStatus.Perfected && NavigationManager.CurrentLattice.tutorial == null)
    {
      perfectCrown.alpha = 0f;
      perfectCrown.Fade(1f, .5f, .5f);

      perfectText.alpha = 0f;
      perfectText.Fade(1f, .5f, .5f);
    }

    // Steps about every 1/60 s over 0.3 s, so roughly 18 steps, with sequence rising from 0 toward
    // 1.
    for (float t = 0f; t < duration; t += frequency)
    {
      float sequence = t / duration;

      c.a = sequence;
      nextText.renderer.material.color = c;

      frameBox.alpha = sequence;

      if (colorSquareList != null)
      {
        for (int i = 0; i < colorSquareList.Length; ++i)
        {
          GameObject previewSquare = colorSquareList[i];
          Color previewColor = previewSquare.renderer.material.color;
          // Empty cells reach only 15% of the alpha that filled cells get.
          if (lattice != null && lattice.lattice[i] == -1)
          {
            previewColor.a = sequence * .15f;
          }
          else
          {
            previewColor.a = sequence;
          }

          previewSquare.renderer.material.color = previewColor;
        }
      }

      yield return new WaitForSeconds(frequency);
    }

    StartCoroutine(BloopPrompt());
  }

  /// <summary>
  /// Fades the prompt, plays each strip's level-end animation, then leaves the level once all
  /// strips are idle.
  /// </summary>
  IEnumerator RemoveLines()
  {
    // Fade out everything beneath this object
    BroadcastMessage("FadeOut", 0.5f);

    perfectCrown.FadeOut(.5f);
    perfectText.FadeOut(.5f);

    // Animate out the next button
    nextText.FadeOut(0.5f);

    // Disable its collider
    nextText.collider.enabled = false;

    // Finds the screen by type instead of using CurrentScreen.
    LatticeInstance screen = FindObjectOfType(typeof(LatticeInstance)) as LatticeInstance;

    // Starts the strips 0.1 s apart to stagger their end animations.
    foreach (LineController line in screen.activeColorStrips)
    {
      line.StartLevelEndAnimation();
      yield return new WaitForSeconds(0.1f);
    }

    // Waits frame by frame until every strip has returned to LineAction.None before navigating.
    foreach (LineController line in screen.activeColorStrips)
    {
      while (line.currentLineAction != LineController.LineAction.None)
        yield return null;
    }

    Action openNextLattice = () =>
    {
      // Opens the next lattice when one exists, or on a tutorial; otherwise it goes back with the
      // camera aimed at this prompt's parent.
      if (NavigationManager.NextLattice != null || NavigationManager.Instance.CurrentScreen().screenType == NavigationManager.ScreenType.Tutorial)
      {
        NavigationManager.Instance.OpenNextLatticeScreen();
      }
      else
      {
        // Reuses an existing object with this name so repeated level ends do not pile up new ones.
        GameObject dummyCameraTransform = GameObject.Find("Dummy Camera Transform");
        if (dummyCameraTransform == null)
        {
          dummyCameraTransform = new GameObject("Dummy Camera Transform");
        }

        dummyCameraTransform.transform.position = transform.parent.position;

        Transition transition = new Transition();
        transition.transformTo = dummyCameraTransform.transform;
        transition.animateInDelay = 0f;
        transition.velocity = 1;

        NavigationManager.Instance.Back(transition);
      }
    };

    // When an interstitial is shown, navigation waits for its finished event instead of running
    // immediately.
    if (AdManager.ShouldShowInterstitials() && AdManager.ShowInterstitial("Core"))
    {
      Action interstitialFinished = null;  // Declared first so the handler can unsubscribe itself.
      AdManager.OnInterstitialFinished += interstitialFinished = () =>
      {
        AdManager.OnInterstitialFinished -= interstitialFinished;
        openNextLattice();
      };
    }
    else
    {
      openNextLattice();
    }
  }
  
  /// <summary>
  /// Pulses the prompt's scale every few seconds until the coroutine stops, for example when the
  /// object is deactivated.
  /// </summary>
  IEnumerator BloopPrompt()
  {
    // Moves the label and crown to the parent once, so the scale pulse below does not resize them.
    if (nextText.transform.parent == transform)
    {
      nextText.transform.parent = transform.parent;
      perfectCrown.transform.parent = transform.parent;
    }

		float scaleFactor = .1f;
		Vector3 homeScale = transform.localScale;

    float timer = 0f;
    float duration = .75f;
		// The first half grows the scale by up to 0.1 and the second half shrinks it back. At
		// timer 0.375 of 0.75, erpValue is 1 and the added scale peaks at 0.1.
		while(timer < duration) {
			if(timer < duration * .5f) {
				float erpValue = (2f * timer / duration);
          transform.localScale = homeScale + Vector3.one * Mathfx.Hermite(0f, scaleFactor, erpValue);
			}
			else {
			  float erpValue = (2f * timer / duration) - 1f;
        transform.localScale = homeScale + Vector3.one * Mathfx.Hermite(scaleFactor, 0f, erpValue);
			}

      yield return null;

      timer += Time.deltaTime;
    }
	  
    // Restores the exact starting scale, since the last frame's timer may overshoot the duration.
    transform.localScale = homeScale;

    // Waits 3 s, then starts a fresh pulse as a new coroutine.
    yield return new WaitForSeconds(3f);

    StartCoroutine(BloopPrompt());
  }
}
