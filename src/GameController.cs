/*
 * Drives level progression by flattening several level arrays into one ordered list and indexing
 * it with a saved counter. Each frame, Update activates the current level, waits until its
 * TaskRenderer reports it solved, then shows a continue prompt and saves progress. It advances
 * only after a tap. A menu panel scales up and down through coroutines, and while it is open the
 * level and buttons are blocked. The counter, levelActivated, continueProcedureStarted,
 * continueTabActivated and tapped flags form the shared state machine behind these steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Carries the Playable flag from one level to the next, so a state set on a finished level is
    /// applied to its successor.
    /// </summary>
    bool playableCurrent = true;
 

    public GameObject[] introLevel;
    public GameObject[] hexaLevel;
    public GameObject[] touchLevel;
    public GameObject[] hexaTouchLevel;
    public GameObject[] world1;
    public GameObject[] hexaABLevel;
    public GameObject[] touchABLevel;
    public GameObject[] finalLevel;



    /// <summary>
    /// Width the start and inner circles are reset to before each new level; the inner one gets
    /// half.
    /// </summary>
    private static float StartBrickWidth = 0.01f;

    GameObject[] singleArr;

    /// <summary>
    /// Index into singleArr of the current level, persisted under the "Zaeler" PlayerPrefs key.
    /// </summary>
    public int counter;

    private Camera cam;

    public GameObject panel;

    private float panelScaleX;
    private float panelScaleY;

    private float actualScaleX;
    private float actualScaleY;

    private float targetScaleX;
    private float targetScaleY;

    public TextMeshProUGUI levelText;

    public GameObject swipe;

    /// <summary>
    /// Set once the current level object has been enabled, so activation happens only once per
    /// level.
    /// </summary>
    private bool levelActivated;

    /// <summary>
    /// Keeps the one-time solved actions (save, ad notice, prompt timer) from repeating on every
    /// frame after solving.
    /// </summary>
    private bool continueProcedureStarted; 


    private bool continueTabActivated;

    public float SWIPE_THRESH = 20f;

    private bool tapped;

    public Color backgroundColor;
    public Color gridColor;
    public Color markedColor;
    public Color solutionColor;

    public AdManager ad;

    public GameObject skip;

    public GameObject tabContinue;

    public GameObject repeat;

    public GameObject startCircle;

    public GameObject innerCircle;

    private bool panelOpen;

    /// <summary>
    /// The swipe hint is shown only when no progress has ever been saved.
    /// </summary>
    void Awake()
    {
        if (PlayerPrefs.HasKey("Zaeler"))
        {
            counter = PlayerPrefs.GetInt("Zaeler");
        }
        else
        {
            counter = 0;
            swipe.gameObject.SetActive(true);
        }
    }

    void Start()
    {
        cam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        cam.backgroundColor = backgroundColor;

        // Concatenation order fixes the global level order, so reordering these arrays changes
        // which level each saved counter points to.
        singleArr = introLevel.Concat(hexaLevel).Concat(touchLevel).Concat(hexaTouchLevel).Concat(world1).Concat(hexaABLevel).Concat(touchABLevel).Concat(finalLevel).ToArray();
        repeat.gameObject.SetActive(true);

        GameObject.Find("Canvas").transform.Find("LevelText").gameObject.SetActive(true);
        SetLevelText(counter + 1);

        panelScaleX = panel.GetComponent<RectTransform>().localScale.x;
        panelScaleY = panel.GetComponent<RectTransform>().localScale.y;

        // The popup grows to 1.5 times the panel's designed scale.
        targetScaleX = panelScaleX * 1.5f;
        targetScaleY = panelScaleY * 1.5f;

        actualScaleX = panelScaleX;
        actualScaleY = panelScaleY;
    }

    void Update()
    {
        if (counter < singleArr.Length)
        {

            if (!levelActivated)
            {
                singleArr[counter].gameObject.SetActive(true);
                levelActivated = true;
                SetLevelText(counter + 1);
                singleArr[counter].GetComponent<TaskRenderer>().Playable = playableCurrent;
            }

            if (singleArr[counter].GetComponent<TaskRenderer>().Solved())
            {

                // The saved value is counter + 1, so a restart resumes at the next level even
                // before the player taps.
                if (!continueProcedureStarted)
                {
                    skip.gameObject.SetActive(false);
                    Invoke("ActivateTab", 0.5f);
                    continueProcedureStarted = true;
                    ad.InformManager(counter + 1);
                    PlayerPrefs.SetInt("Zaeler", counter + 1);
                }

                // Input only counts after ActivateTab has run, 0.5 s after solving, so an ongoing
                // touch from the last move does not skip the prompt.
                if (continueTabActivated)
                {
                    if (Input.touches.Length != 0|| Input.GetMouseButton(0))
                    {
                        tapped = true;
                    }
                }


                // Clears every state flag so the next frame activates the following level from
                // scratch.
                if (tapped)
                {
                    playableCurrent = singleArr[counter].GetComponent<TaskRenderer>().Playable;
                    Destroy(singleArr[counter]);
                    levelActivated = false;
                    startCircle.GetComponent<CircleRenderer>().actualWidth = StartBrickWidth;
                    innerCircle.GetComponent<CircleRenderer>().actualWidth = StartBrickWidth / 2;
                    counter += 1;
                    tabContinue.gameObject.SetActive(false);
                    tapped = false;
                    continueTabActivated = false;
                    continueProcedureStarted = false;

                    // Reaching exactly 250 ends the game and shows the thanks text.
                    if (counter == 250)
                    {
                        Finish();
                    }
                    


                }




            }

        }

    }

    public void ActivateTab()
    {
        tabContinue.gameObject.SetActive(true);
        continueTabActivated = true;
    }

    public void SetParticlesPosition(float x, float y)
    {
        // Adds 0.5 on x to centre the particles on a cell whose left edge is at x.
        GetComponent<ParticleSystem>().transform.position = new Vector3(x+0.5f, y, 0f);
    }

    public void ResetLevel()
    {
        singleArr[counter].GetComponent<TaskRenderer>().reset();
    }

    void SetLevelText(int level)
    {
        levelText.text = "LEVEL " + level;
    }

    void Finish()
    {
        GameObject.Find("Canvas").transform.Find("Repeat").gameObject.SetActive(false);
        GameObject.Find("Canvas").transform.Find("LevelText").gameObject.SetActive(false);
        startCircle.gameObject.SetActive(false);
        GetComponent<ParticleSystem>().Stop();
        GameObject.Find("Canvas").transform.Find("ThanksText").gameObject.SetActive(true);
    }

    public TaskRenderer getCurrentLvl()
    {
        return singleArr[counter].GetComponent<TaskRenderer>();
    }

    public void InformSkipOption()
    {
        if(ad.RewardIsLoaded())
        {
            skip.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Multiplies by 1.1 until both axes reach the target. Starting at 1, the steps go 1.1, 1.21,
    /// 1.331, 1.4641, 1.61, so the panel stops slightly past 1.5.
    /// </summary>
    public IEnumerator PopUpPanel()
    {
        panel.gameObject.SetActive(true);

        while (actualScaleX < targetScaleX || actualScaleY < targetScaleY)
        {
            actualScaleX *= 1.1f;
            actualScaleY *= 1.1f;
            panel.GetComponent<RectTransform>().localScale = new Vector3(actualScaleX, actualScaleY, 0);
            yield return new WaitForSeconds(0.005f);
        }
    }

    public void OpenPanel()
    {
        StartCoroutine(PopUpPanel());
        singleArr[counter].GetComponent<TaskRenderer>().Playable = false;
        repeat.GetComponent<Button>().interactable = false;
        skip.GetComponent<Button>().interactable = false;
        panelOpen = true;
    }

    public void ClosePanel()
    {
        StartCoroutine(FlushPanel());

        singleArr[counter].GetComponent<TaskRenderer>().Playable = true;
        repeat.GetComponent<Button>().interactable = true;
        skip.GetComponent<Button>().interactable = true;
        panelOpen = false;
    }

    /// <summary>
    /// Shrinks by 0.9 per step until both axes are at or below the original, then snaps to the
    /// exact original scale and hides the panel.
    /// </summary>
    public IEnumerator FlushPanel()
    {

        while (actualScaleX > panelScaleX || actualScaleY > panelScaleY)
        {
            actualScaleX *= 0.9f;
            actualScaleY *= 0.9f;
            panel.GetComponent<RectTransform>().localScale = new Vector3(actualScaleX, actualScaleY, 0);
            yield return new WaitForSeconds(0.005f);
        }
        panel.GetComponent<RectTransform>().localScale = new Vector3(panelScaleX, panelScaleY, 0);
        actualScaleX = panelScaleX;
        actualScaleY = panelScaleY;
        panel.gameObject.SetActive(false);
        
    }

    public void HandleMenuButton()
    {
        if (!panelOpen)
        {
            OpenPanel();
            singleArr[counter].GetComponent<TaskRenderer>().Playable = false;
        }
        else
        {
            ClosePanel();
        }
    }
}
