/*
 * Drives a board square that reacts to colored ribbon colliders passing through its trigger,
 * counting the overlapping ribbons and checking whether the newest one matches its target color.
 * The trigger callbacks push and pop ribbon colors on a list whose front entry is the newest, then
 * choose a bloop. The public bloop methods only reset the shared timer and duration and set
 * currentColorAction. Update then advances that action every frame until its Complete method
 * returns the state to None. Pop-in, bloop-out, fade and bad-pulse animations run as coroutines
 * alongside this state machine. A square ignores triggers until Initialize or AnimateIn makes it
 * reactive, and a square whose target is Color.clear skips nearly every animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class ColorSquare : MonoBehaviour {

    /// <summary>
    /// Raised when a bloop-out coroutine finishes fading; clear squares return early and never
    /// raise it.
    /// </summary>
    public static System.Action ColorSquareBloopedOut;

    #region Legacy
    /*-----------------
     * Configuration *
     *-----------------*/

    public Transform rayCaster;

    /*------------------
     * Renderer Fields *
     *------------------*/

    public EffectsMesh effectSquare;
    public EffectsMesh solid;
    public EffectsMesh outline;
    public EffectsMesh number;
    public EffectsMesh perfect;
    [HideInInspector] public Warning instantiatedWarning;
    public Warning warningPrefab;

    /*----------------
     * Runtime Fields *
     *----------------*/
    public Color colorToMatch = Color.white;
    public bool isMatched;
    private bool isClear = false;
    private bool isReactive = false;
    /// <summary>
    /// Number of ribbon colliders currently inside the trigger, kept in step with colorRibbonList.
    /// </summary>
    public int ribbonCount;
    private float homeScale = 1f;
    /// <summary>
    /// One-shot flag: the next trigger enter or exit still updates ribbon state but plays no bloop,
    /// then clears itself.
    /// </summary>
    public bool dontBloopNextTime;
    public bool perfectTagVisible;
    [System.Serializable]
    public enum PopInState { Solid, SolidFaded, Outline, Perfect }

    /// <summary>
    /// Selects which per-frame update Update runs. Starting any bloop overwrites timer and
    /// duration, so a bloop in progress is cut short by the next one.
    /// </summary>
    private ColorAction currentColorAction = ColorAction.None;
    private float timer;
    private float duration;
    private bool fadeOutline;
    private float startScale;

    /// <summary>
    /// Seconds between repeated bad pulses on a mismatched game square.
    /// </summary>
    private float badSquareFeedBackFrequency = 3;
    private float badSquareFeedBackTimer;
    public PopInState popInState;

    /// <summary>
    /// The previous frame's action, compared in Update so a bloop sound plays only on the frame its
    /// action begins.
    /// </summary>
    private ColorAction previousColorAction;

    /*------------------
     * Color References *
     *------------------*/

    private ColorScheme colorScheme;
    /// <summary>
    /// Set to -1 when Initialize finds no color scheme source.
    /// </summary>
    private int colorIndex;

    private bool hasRibbon {
        get { return ribbonCount > 0;}
    }

    /*------------
     * Properties *
     *------------*/
    public bool IsMatched {
        get { return isMatched; }
    }

    public bool IsGameSquare {
        get;
        set;
    }

    private Vector3 HomeScale {
        get { return Vector3.one * homeScale; }
    }

    private List<Color> colorRibbonList = new List<Color>();

    /// <summary>
    /// Color of the newest ribbon still inside the trigger, or clear when none is.
    /// </summary>
    public Color Color {
        get {
            if (colorRibbonList.Count > 0) {
                return colorRibbonList[0];
            }
            return Color.clear;
        }
    }

    /// <summary>
    /// Accessing renderer.material gives this object its own material instance, which is destroyed
    /// here along with the square.
    /// </summary>
    private void OnDestroy() {
        if (renderer != null) {
            DestroyImmediate(renderer.material);
        }
    }

    /*---------------
     *Unity Methods *
     *---------------*/

    void Update() {
        //If you are in the middle of a color action, don't be waiting for new color activity
        switch (currentColorAction) {
            case ColorAction.BloopGoodColor:
                // The sound fires once on the first frame of the action, not every frame while it
                // runs.
                if (previousColorAction != ColorAction.BloopGoodColor) StrataSoundManager.Instance.PlayGoodBloop();
                BloopGoodColorUpdate();
                break;
            case ColorAction.BloopBadColor:
                if (previousColorAction != ColorAction.BloopBadColor) StrataSoundManager.Instance.PlayBadBloop();
                BloopBadColorUpdate();
                break;
            case ColorAction.BloopEmpty:
                // Any warning shown by Exclaim is removed while an empty bloop plays.
                if (instantiatedWarning != null) instantiatedWarning.Destroy();
                BloopEmptyUpdate();
                break;
            case ColorAction.BloopPressMePrompt:
                BloopPressMePromptUpdate();
                break;

            //No states to worry about
            default:
                break;
        }

        // Game squares covered by two or more ribbons without a match pulse every 3 seconds. While
        // that condition is false the timer is held at 3, so the first pulse comes a full period
        // after a mismatch begins.
        if (IsGameSquare && ribbonCount >= 2 && !isMatched) {
            badSquareFeedBackTimer -= Time.deltaTime;
            if (badSquareFeedBackTimer <= 0) {
                badSquareFeedBackTimer = badSquareFeedBackFrequency;
                // Started by name so that BloopGoodColor and BloopPressMePrompt can cancel it with
                // StopCoroutine("BadPulseCoroutine").
                StartCoroutine("BadPulseCoroutine");
            }
        } else {
            badSquareFeedBackTimer = badSquareFeedBackFrequency;
        }
        
        // Must run after the switch so the next frame can tell whether an action has just begun.
        previousColorAction = currentColorAction;
    }
    #endregion
    private void OnTriggerEnter(Collider collider) {
        if (!isReactive) return;

        ribbonCount++;

        // The newest ribbon goes to the front of the list, and the match is tested against it
        // alone.
        Color hitLineColor = collider.gameObject.renderer.material.color;
        colorRibbonList.Insert(0, hitLineColor);
        isMatched = DoesHueMatch(colorToMatch, hitLineColor);

        if (dontBloopNextTime) {
            dontBloopNextTime = false;
            return;
        }
        
        // A single ribbon means the square was empty and has just been covered; two or more mean a
        // ribbon landed on another one, so the bloop depends on whether the new top color matches.
        if (ribbonCount >= 2) {
            if (isMatched) {
                //if bad color -> good color
                BloopGoodColor();
            }
            else {
                BloopBadColor();
            }
        }
        else {
            //if cover is empty -> color
            BloopEmpty();
        }
    }

    private void OnTriggerExit(Collider collider) {
        // The hasRibbon guard keeps the count from going negative and RemoveAt from running on an
        // empty list.
        if (!isReactive || !hasRibbon) return;

        ribbonCount--;
        // Drops the front, newest entry regardless of which collider exited.
        colorRibbonList.RemoveAt(0);
        if (dontBloopNextTime) {
            dontBloopNextTime = false;
            return;
        }

        if (IsGameSquare) {
            BloopEmpty();
        } else {
            // Non-game squares replay their pop-in animation instead of the empty bloop.
            StartCoroutine(AnimateSquareStateCoroutine(0, popInState));
        }
        // Rechecked against the new top ribbon after removal; false once no ribbon is left.
        isMatched = hasRibbon && DoesHueMatch(colorToMatch, Color);
    }

    /*--------------------
     * Initialize Method *
     *--------------------*/

    public void Initialize(Color _colorToMatch,  bool isGameSquare) {
        IsGameSquare = isGameSquare;
        colorToMatch = _colorToMatch;
        // A clear target marks the square as clear, which turns every bloop and pop-in into a
        // no-op.
        if (colorToMatch == Color.clear) {
            isClear = true;
        }

        // Only the rgb channels become the mesh hue; the target's alpha is ignored.
        Vector3 hue = new Vector3(colorToMatch.r, colorToMatch.g, colorToMatch.b);
        effectSquare.hue = hue;
        solid.hue = hue;
        outline.hue = hue;

        effectSquare.alpha = 0.0f;
        solid.alpha = 0.0f;
        outline.alpha = 0.0f;

        startScale = transform.localScale.x;

        if (number != null) {
            number.alpha = 0.0f;
        }

        if (perfect != null) {
            perfect.alpha = 0.0f;
        }

        isReactive = true;
        ribbonCount = 0;

        //Set the Color Scheme
        if (LevelEditorManager.Instance != null && LevelEditorManager.Instance.CurrentLattice != null) {
            // The level editor's current lattice is tried first, then a LatticeInstance on the
            // current navigation screen. If neither exists, colorIndex becomes -1.
            colorScheme = LevelEditorManager.Instance.CurrentLattice.colorScheme;
        } else if (NavigationManager.Instance != null && NavigationManager.Instance.CurrentScreen() != null && NavigationManager.Instance.CurrentScreen().GetComponent<LatticeInstance>() != null) {
            colorScheme = NavigationManager.Instance.CurrentScreen().GetComponent<LatticeInstance>().colorScheme;
        } else {
            colorIndex = -1;
        }
        //color schemes not completely up and running
        if (colorIndex != -1) {
            // The lookup runs only when colorIndex is not -1. It uses the color that was passed
            // in, which is the same value as colorToMatch.
            colorIndex = colorScheme.GetColorSchemeIndex(_colorToMatch);
        }
    }

    /// <summary>
    /// Gives the SolidFaded look (solid at half alpha, home scale) with no animation.
    /// </summary>
    public void RevealImmediately() {

        solid.alpha = 0.5f;
        solid.transform.localScale = HomeScale;

        if (number != null) {
            number.alpha = 1f;
        }

        if (perfect != null) {
            perfect.alpha = perfectTagVisible ? 1f : 0f;
        }
    }

    /// <summary>
    /// Also turns off reactivity, so trigger events are ignored until AnimateIn or Initialize runs
    /// again.
    /// </summary>
    public void Hide() {
        effectSquare.alpha = 0.0f;
        solid.alpha = 0.0f;
        outline.alpha = 0.0f;

        if (number != null) {
            number.alpha = 0.0f;
        }

        if (perfect != null) {
            perfect.alpha = 0f;
        }

        isReactive = false;
    }

    /*---------------------
     * Pop In Animations *
     *---------------------*/

    public void AnimateIn(float delay, PopInState initialPopInState = PopInState.SolidFaded) {
        // Re-enables trigger handling and resets the match flag before the pop-in starts.
        isReactive = true;
        isMatched = false;

        if (perfect != null) {
            perfect.alpha = 0f;
        }

        popInState = initialPopInState;
        StartCoroutine(AnimateSquareStateCoroutine(delay, popInState));
    }

    public void ChangeState(float delay, PopInState finalState) {
        AnimateIn(delay, finalState);
    }

    /// <summary>
    /// The state picks the mesh and final alpha. Outline animates only the outline and leaves the
    /// solid alone. Perfect falls to the default case (solid at 0.5) and starts no number or
    /// perfect-tag fade.
    /// </summary>
    private IEnumerator AnimateSquareStateCoroutine(float delay, PopInState initialPopInState = PopInState.SolidFaded) {
        EffectsMesh meshToChange;
        float finalAlpha = 1;

        switch(initialPopInState) {
            case PopInState.Solid:
                outline.alpha = 0.0f;
                meshToChange = solid;
                finalAlpha = 1;

                if (number != null) {
                    number.Fade(1f, 0.25f, delay);
                }
                if (perfect != null) {
                    perfect.Fade(perfectTagVisible ? 1f : 0f, 0.25f, delay);
                }
                break;
            case PopInState.SolidFaded:
                outline.alpha = 0.0f;
                meshToChange = solid;
                finalAlpha = 0.5f;

                if (number != null) {
                    number.Fade(1f, 0.25f, delay);
                }
                if (perfect != null) {
                    perfect.Fade(perfectTagVisible ? 1f : 0f, 0.25f, delay);
                }
                break;
            case PopInState.Outline:
                meshToChange = outline;
                finalAlpha = 0.5f;
                break;
            default:
                meshToChange = solid;
                finalAlpha = 0.5f;
                break;
        }

        // This check comes after the switch, so clear squares still set outline alpha and start
        // the number and perfect-tag fades.
        if (isClear) {
            yield break;
        }

        float scaleFactor = 0.1f;

        float timer = 0.0f;
        float duration = 0.3f;

        //Wait if an initial delay is requested
        while (timer < delay) {
            // The requested delay is counted frame by frame using deltaTime.
            timer += Time.deltaTime;
            yield return null;
        }

        timer = 0;

        while (timer < duration) {
            // With homeScale 1, the scale starts near 0.5, rises to 1.1 by mid-duration, and
            // settles back to 1 over the second half.
            if (timer < duration*0.5f) {
                float erpValue = 2f * timer / duration;
                meshToChange.transform.localScale = HomeScale + Vector3.one * Mathfx.Sinerp(-0.5f, scaleFactor, erpValue);
            } else {
                float erpValue = 2f * timer / duration - 1f;
                meshToChange.transform.localScale = HomeScale + Vector3.one * Mathfx.Coserp(scaleFactor, 0f, erpValue);
            }
            // Alpha rises linearly to finalAlpha across the whole 0.3 s.
            meshToChange.alpha = Mathf.Lerp(0.0f, finalAlpha, timer / duration);

            timer += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact end values because the last frame's timer rarely lands on duration.
        meshToChange.transform.localScale = HomeScale;
        meshToChange.alpha = finalAlpha;
    }

    /*-------------------
     * Bloop Animations *
     *-------------------*/

    public void BloopEmpty() {
        // BloopEmpty starts a 0.4 s shrink-and-return on the solid and outline, fading the solid
        // to half alpha.
        if (isClear) {
            return;
        }

        timer = 0.0f;
        duration = 0.4f;
        // The outline is faded only if it was visible when the bloop started.
        fadeOutline = outline.alpha > 0.0f;
        startScale = transform.localScale.x;

        currentColorAction = ColorAction.BloopEmpty;
    }

    private void BloopEmptyUpdate() {
        float bloopFactor = 0.2f;

        if (timer < duration * 0.5f) {
            float erpValue = 2f * timer / duration;
            // Example with homeScale 1 and startScale 1: the scale drops from 1 to 0.8 by
            // mid-duration and returns to 1 in the second half.
            Vector3 newScale = HomeScale - Vector3.one * Mathfx.Sinerp(homeScale - startScale, bloopFactor, erpValue);
            solid.transform.localScale = newScale;
            outline.transform.localScale = newScale;
        } else {
            float erpValue = 2f * timer / duration - 1f;
            Vector3 newScale = HomeScale - Vector3.one * Mathfx.Coserp(bloopFactor, 0f, erpValue);
            solid.transform.localScale = newScale;
            outline.transform.localScale = newScale;
        }
        solid.alpha = Mathf.Lerp(1.0f, 0.5f, timer / duration);
        if (fadeOutline) {
            outline.alpha = Mathf.Lerp(1.0f, 0.0f, timer / duration);
        }

        timer += Time.deltaTime;

        if (timer >= duration) {
            BloopEmptyComplete();
        }
    }

    /// <summary>
    /// Only the solid is restored; the outline keeps its last frame's scale and alpha.
    /// </summary>
    private void BloopEmptyComplete() {
        solid.transform.localScale = HomeScale;
        solid.alpha = 0.5f;
        currentColorAction = ColorAction.None;
    }

    public void BloopPressMePrompt() {
        if (isClear) {
            return;
        }
        // Cancels any running bad pulse so its effect square and outline changes do not overlap
        // the prompt.
        StopCoroutine("BadPulseCoroutine");

        effectSquare.hue = solid.hue;

        timer = 0.0f;
        duration = 0.75f;
        fadeOutline = outline.alpha > 0.0f;
        startScale = transform.localScale.x;

        currentColorAction = ColorAction.BloopPressMePrompt;
    }

    private void BloopPressMePromptUpdate() {
        float bloopFactor = 0.15f;

        if (timer < duration * 0.5f) {
            float erpValue = 2f * timer / duration;
            // Hermite easing grows the scale from home to home + 0.15 and back over 0.75 s,
            // without changing alpha.
            Vector3 newScale = HomeScale + Vector3.one * Mathfx.Hermite(0, bloopFactor, erpValue);
            solid.transform.localScale = newScale;
            outline.transform.localScale = newScale;
        } else {
            float erpValue = 2f * timer / duration - 1f;
            Vector3 newScale = HomeScale + Vector3.one * Mathfx.Hermite(bloopFactor, 0f, erpValue);
            solid.transform.localScale = newScale;
            outline.transform.localScale = newScale;
        }

        timer += Time.deltaTime;

        if (timer >= duration) {
            BloopPressMePromptComplete();
        }
    }

    private void BloopPressMePromptComplete() {
        solid.transform.localScale = HomeScale;
        // The solid ends fully opaque even though the update never changed its alpha.
        solid.alpha = 1f;
        currentColorAction = ColorAction.None;
    }


    public void BloopBadColor() {
        // Skips the bloop when the outline already sits at 0.5, which is where a completed bad
        // bloop leaves it.
        if (isClear || outline.alpha == 0.5f) {
            return;
        }

        timer = 0.0f;
        duration = 0.3f;

        currentColorAction = ColorAction.BloopBadColor;
    }

    private void BloopBadColorUpdate() {
        float bloopFactor = 0.05f;

        if (timer < duration*0.5f) {
            // With homeScale 1, the solid shrinks to 0.9 by mid-duration, eases back to 0.95, and
            // Complete then sets it to 0.94.
            Vector3 newScale = HomeScale - Vector3.one * Mathfx.Sinerp(0, bloopFactor + 0.05f, 2f * timer / duration);
            solid.transform.localScale = newScale;
            outline.transform.localScale = newScale;
        } else {
            Vector3 newScale = HomeScale - Vector3.one * Mathfx.Coserp(bloopFactor + 0.05f, bloopFactor, 2f * timer / duration - 1f);
            solid.transform.localScale = newScale;
            outline.transform.localScale = newScale;
        }
        solid.alpha = Mathf.Lerp(1.0f, 0.0f, timer / duration);
        outline.alpha = Mathf.Lerp(0.0f, 0.5f, timer / duration);

        // Clamping makes the last frame land exactly on duration, so the completion check fires.
        timer = Mathf.Clamp(timer + Time.deltaTime, 0, duration);
        if (timer >= duration) {
            BloopBadColorComplete();
        }
    }

    private void BloopBadColorComplete() {
        solid.transform.localScale = HomeScale - Vector3.one * 0.06f;
        solid.alpha = 0f;
        outline.alpha = 0.5f;
        isMatched = false;
        currentColorAction = ColorAction.None;
    }

    public void BloopGoodColor() {
        if (isClear) {
            return;
        }

        // Cancels any running bad pulse before the good bloop takes over the effect square.
        StopCoroutine("BadPulseCoroutine");
        effectSquare.hue = solid.hue;
        timer = 0.0f;
        duration = 0.3f;
        fadeOutline = outline.alpha > 0.0f;

        currentColorAction = ColorAction.BloopGoodColor;
    }

    private void BloopGoodColorUpdate() {
        float scaleFactor = 2f;
        float bloopFactor = 0.06f;

        // The effect square expands from 1× to 2× home scale while fading from 0.7 to 0.
        effectSquare.transform.localScale = HomeScale * Mathfx.Coserp(1f, scaleFactor, timer / duration);
        effectSquare.alpha = Mathf.Lerp(0.7f, 0.0f, timer / duration);

        if (timer < duration * 0.5f) {
            solid.transform.localScale = HomeScale + Vector3.one * Mathfx.Sinerp(0, bloopFactor + 0.05f, 2f * timer / duration);
        } else {
            // With homeScale 1, the solid peaks at 1.1 and settles to 1.06, matching the value
            // Complete sets.
            solid.transform.localScale = HomeScale + Vector3.one * Mathfx.Coserp(bloopFactor + 0.05f, bloopFactor, 2f * timer / duration - 1);
        }

        // The factor 2 brings the solid to full alpha by mid-duration; Lerp clamps it after that.
        solid.alpha = Mathf.Lerp(0.0f, 1.0f, 2f*timer / duration);

        if (fadeOutline) {
            outline.alpha = Mathf.Lerp(1.0f, 0.0f, 2f*timer / duration);
        }

        timer = Mathf.Clamp(timer + Time.deltaTime, 0, duration);
        if (timer >= duration) {
            BloopGoodColorComplete();
        }
    }

    private void BloopGoodColorComplete() {
        // The effect square takes the solid's last scale so it sits hidden underneath it.
        effectSquare.transform.localScale = solid.transform.localScale;
        effectSquare.alpha = 0f;
        solid.transform.localScale = HomeScale + Vector3.one * 0.06f;
        solid.alpha = 1;
        isMatched = true;
        currentColorAction = ColorAction.None;
    }

    /// <summary>
    /// A selected square grows while it fades; every other square shrinks. The number and
    /// perfect-tag meshes fade in either case.
    /// </summary>
    public void BloopOut(bool isSelected = false) {
        if (number != null) {
            number.Fade(0, 0.25f, 0f);
        }

        if (perfect != null) {
            perfect.Fade(0, 0.25f, 0f);
        }

        // If I was the color picked last, I should animate to zero over time.
        if (isSelected) {
            StartCoroutine(BloopOutPickedHelper());
        } else {
            StartCoroutine(BloopOutHelper());
        }
    }

    private IEnumerator BloopOutHelper() {
        if (isClear) {
            yield break;
        }

        float scaleFactor = 0.4f;

        float startSolidAlpha = solid.alpha;
        float startOutlineAlpha = outline.alpha;
        float startScale = solid.transform.localScale.x;

        float timer = 0.0f;
        float duration = 0.4f;

        while (timer < duration) {
            // Example with homeScale 1 and the solid at scale 1: the scale shrinks toward 0.6
            // while both meshes fade to 0.
            Vector3 newScale = HomeScale - Vector3.one * Mathfx.Sinerp(homeScale - startScale, scaleFactor, timer / duration);
            solid.transform.localScale = newScale;
            outline.transform.localScale = newScale;

            solid.alpha = Mathf.Lerp(startSolidAlpha, 0.0f, timer / duration);
            outline.alpha = Mathf.Lerp(startOutlineAlpha, 0.0f, timer / duration);

            
            timer += Time.deltaTime;
            yield return null;
        }
        // The scale is reset only after the meshes are invisible, so a later pop-in starts from
        // home scale.
        solid.transform.localScale = HomeScale;
        solid.alpha = 0;
        outline.alpha = 0;

        if (ColorSquareBloopedOut != null) ColorSquareBloopedOut();
    }

    private IEnumerator BloopOutPickedHelper() {
        if (isClear) {
            yield break;
        }

        float scaleFactor = 0.4f;

        float startSolidAlpha = solid.alpha;
        float startOutlineAlpha = outline.alpha;
        float startScale = solid.transform.localScale.x;

        float timer = 0.0f;
        float duration = 0.4f;

        while (timer < duration) {
            // The same fade, but the scale grows toward 1.4 when the solid starts at home scale 1.
            Vector3 newScale = HomeScale + Vector3.one * Mathfx.Sinerp(homeScale - startScale, scaleFactor, timer / duration);
            solid.transform.localScale = newScale;
            outline.transform.localScale = newScale;

            solid.alpha = Mathf.Lerp(startSolidAlpha, 0.0f, timer / duration);
            outline.alpha = Mathf.Lerp(startOutlineAlpha, 0.0f, timer / duration);


            timer += Time.deltaTime;
            yield return null;
        }
        solid.transform.localScale = HomeScale;
        solid.alpha = 0;
        outline.alpha = 0;

        if (ColorSquareBloopedOut != null) ColorSquareBloopedOut();
    }

    /// <summary>
    /// ReportColor returns the color of the ribbon currently under this square.
    /// </summary>
    public Color ReportColor() {
        RaycastHit hit;
        int layerMask = 1 << 8; // 1's shift over 8 equals 256. Remember binary!

        // Casts from rayCaster through this square's position for up to 1000 units. It returns the
        // material color of a Line on the first hit, and clear when nothing is hit or the hit
        // object has no Line.
        if (Physics.Raycast(rayCaster.position, this.transform.position - rayCaster.position, out hit, 1000f, layerMask)) {
            Line line = hit.transform.gameObject.GetComponent<Line>();
            if (line != null) {
                //Report the color of the ribbon on execution
                return line.renderer.material.color;
            }
            //Report a Clear 
            return Color.clear;
        }
        return Color.clear;
    }


    public enum ColorAction { None, BloopGoodColor, BloopBadColor, BloopEmpty, BloopPressMePrompt }

    /// <summary>
    /// Exact float equality on r, g and b; alpha is ignored, so colors must match bit for bit.
    /// </summary>
    private bool DoesHueMatch(Color color1, Color color2) {
        return color1.r == color2.r && color1.g == color2.g && color1.b == color2.b;
    }

    /// <summary>
    /// The effect square starts at 1.5× the solid scale and eases down to 0.8× it. Its alpha
    /// follows a sine curve up to 0.4 and back to 0. Once it shrinks below the solid, the outline
    /// follows it inward.
    /// </summary>
    private IEnumerator BadPulseCoroutine() {
        effectSquare.transform.localScale = solid.transform.localScale * 1.5f;
        effectSquare.alpha = 0f;

        StrataSoundManager.Instance.PlayBadBloop();

        float duration = 0.3f;
        float frequency = 1 / 60f;
        Rangef alphaRange = new Rangef(0f, 0.4f);
        Rangef scaleRange = new Rangef(1.5f, 0.8f);
        float outlineDurationOffset = 5 / 7f;

        // Steps of 1/60 s across 0.3 s give about 18 iterations, each waiting a real 1/60 s.
        for (float t = duration; t > 0; t -= frequency) {
            float sequence = (1 - t / duration);
            float scale = Mathfx.Sinerp(scaleRange.min, scaleRange.max, sequence);
            effectSquare.transform.localScale = solid.transform.localScale * scale;
            effectSquare.alpha = alphaRange.Lerp(Mathf.Sin(Mathf.PI * sequence));
            if (scale <= 1f) {
                outline.transform.localScale = effectSquare.transform.localScale;
            }

            yield return new WaitForSeconds(frequency);
        }

        duration = 0.1f;
        Vector3 startScale = outline.transform.localScale;

        // Over about 0.1 s, the outline eases from its shrunken scale back to the solid's scale.
        for (float t = duration; t > 0; t -= frequency) {
            float sequence = t / duration;
            outline.transform.localScale = Vector3x.Sinerp(solid.transform.localScale, startScale, sequence);
            yield return new WaitForSeconds(frequency);
        }

        outline.transform.localScale = solid.transform.localScale;
        effectSquare.alpha = 0f;
        effectSquare.transform.localScale = solid.transform.localScale;
        effectSquare.hue = solid.hue;
    }

    public void FadeOut(float delay = 0f) {
        StartCoroutine(FadeOutCoroutine(delay));
    }

    /// <summary>
    /// Alphas are read after the delay, so the fade starts from whatever values the meshes hold
    /// then. All three meshes ease to 0 over about 0.3 s.
    /// </summary>
    private IEnumerator FadeOutCoroutine(float delay = 0f) {
        yield return new WaitForSeconds(delay);
        var outlineAlpha = outline.alpha;
        var effectAlpha = effectSquare.alpha;
        var solidAlpha = solid.alpha;
        float duration = 0.3f;
        float frequency = 1 / 60f;
        for (float t = 0; t < duration; t += frequency) {
            float sequence = t / duration;
            outline.alpha = Mathfx.Hermite(outlineAlpha, 0, sequence);
            effectSquare.alpha = Mathfx.Hermite(effectAlpha, 0, sequence);
            solid.alpha = Mathfx.Hermite(solidAlpha, 0, sequence);
            yield return new WaitForSeconds(frequency);
        }
        outline.alpha = 0;
        effectSquare.alpha = 0;
        solid.alpha = 0;
    }

    /// <summary>
    /// Exclaim does nothing when no warning prefab is assigned.
    /// </summary>
    public void Exclaim() {
        if (warningPrefab == null) {
            return;
        }

        instantiatedWarning = Instantiate(warningPrefab) as Warning;
        // The warning is placed 3 units along negative z from the square and parented to it, so it
        // moves with the square.
        instantiatedWarning.transform.position = transform.position + Vector3.back * 3;
        instantiatedWarning.transform.parent = this.transform;
        instantiatedWarning.Initialize();
    }

}
