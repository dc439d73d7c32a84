/*
 * Generates the falling tower for each run and runs the run around it. A coroutine loop started in
 * Start calls _Update about once per frame. _Update keeps the tube column at the player's height
 * and spins the tower after a loss. It also calls CreateRoad whenever the camera drops within
 * roadCamDistance of lastRoad. CreateRoad picks a segment pool from how many segments this run has
 * built, and InstaRoad places the segment 5.63 units below the previous one with an optional coin
 * and a score quad. addScore, StartGame and gameOver update and reset the shared score, colour and
 * segment state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Height the generator restarts from on every new run; the first segment then lands 5.63
    /// lower, at -5.89.
    /// </summary>
    private static float firstRoad = -0.26f; 
    /// <summary>
    /// Look-ahead margin: a segment is built while the camera's y is below lastRoad plus this
    /// value.
    /// </summary>
    public float roadCamDistance;

    /// <summary>
    /// Height of the most recently placed segment; it only decreases during a run and is reset to
    /// firstRoad by FirstGenIE and StartGame.
    /// </summary>
    public float lastRoad = -5.89f;
    private int roadFixer = 1;
    /// <summary>
    /// Holds both the segments and their score quads, two entries per segment in creation order, so
    /// addScore can free the oldest ones by index.
    /// </summary>
    private List<GameObject> roads = new List<GameObject>();
    public Object[] Roads;

    private Player player;

    public GameObject kamera;
    /// <summary>
    /// Parent of every spawned segment and quad, so rotating it spins the whole tower at once.
    /// </summary>
    public GameObject roadsDad;
    private bool roadsSpinning;
    public Transform tubes;

    /// <summary>
    /// Singleton slot filled by the first GameManager to wake; SetNull clears it so a later
    /// instance can register.
    /// </summary>
    private static GameManager instance;
    public static GameManager Instance
    {
        get { return instance; }
    }

    //# GAMEPLAY SETTINGS
    private int colorsCount = 7;

    public Color[] playerColors = new Color[13];
    public Color[] capColors = new Color[13];
    public Color[] helixColors = new Color[13];

    public Color[] upGradColors = new Color[13];
    public Color[] downGradColors = new Color[13];
    public Color[] cameraColors = new Color[13];
    public Color[] inverseColors = new Color[13];

    private Color roadsColor;

    public Object explosion; 

    private float HelixHue;
    private float CapHue;
    private float PlayerHue;

    private int _colorsCount;

    private int colorNow;

    private int roadsCount;

    /// <summary>
    /// Stage boundaries counted in segments: roads 0–1 come from stage 1, roads 2–9 use the stage 2
    /// rules, and road 10 onward uses the stage 3 rules.
    /// </summary>
    private int stage1Count = 2;
    private int stage2Count = 7;

    /// <summary>
    /// Index of the last pick in each stage pool, written by Stage1Random, Stage2Random and
    /// Stage3Random just before InstaRoad reads it.
    /// </summary>
    private int stage1Random = -1;
    private int stage2Random = -1;
    private int stage3Random = -1;

    public Object[] stage1Roads;
    public Object[] stage2Roads;
    public Object[] stage3Roads;

    public Object[] phantomes;

    public Object[] autospringers;
    public Object[] springers;

    public Object[] shooters;

    /// <summary>
    /// Road numbers that must receive a fixed special segment, the segments themselves, and how
    /// many of them have been placed so far.
    /// </summary>
    private List<int> stage2ReqNum;
    private Object[] stage2ReqObjects;
    private int stage2ReqCount;

    /// <summary>
    /// When set, Start skips the first generation and _Update never builds segments.
    /// </summary>
    public bool RoadTest;
    public Object quad;
    /// <summary>
    /// Quads placed since the run started, compared with the high score to mark the best-score
    /// level.
    /// </summary>
    int QwadNum;

    public Material HelixMat;
    public Material CapMat;
    public Material PlayerMat;
    public Material InverseMat;
    public Material BackMat;
    public SpriteRenderer UpGrad;
    public SpriteRenderer DownGrad;
    public SpriteRenderer DownGrad2;

    private Camera mainCam;

    private bool colorChanging;

    private CharacterSlider CSlider;

    private int score;

    private int colorChangeCount;

    private int scoreSoundCount;
    public AudioClip[] scoreClips;
    public AudioSource sound;

    private bool coinGen = true;

    /// <summary>
    /// Prefab used for the previous segment; the Stage*Random pickers reroll to avoid repeating it.
    /// </summary>
    private Object LastGenRoad;

    public GameObject Tutorial1;
    public GameObject Tutorial2;
    public GameObject Tutorial3;
    public GameObject MainStart;
    /// <summary>
    /// Guards gameOver so a second call in the same run does nothing; StartGame clears it.
    /// </summary>
    bool playerDead;

    public Object TrailCopy;
    private GameObject Trail;
    public Material TrailMat;

    private void Awake()
    {
        // A duplicate manager destroys its whole GameObject and returns before it can overwrite
        // the registered instance.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
    }

    public static void SetNull()
    {
        instance = null;
    }

    public Material[] playerMats;
    public Material[] helixMats;
    public Material[] backMats;
    public Material[] capMats;
    public Material[] inverseMats;
    public int colorNum;
    // Use this for initialization
    void Start () {

        // Caps the game at 60 fps; vSync is turned off so the frame-rate target takes effect.
        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 0;

        mainCam = Camera.main;
        // Tweens the materials to menu palette 4 before any run starts.
        setMenuColor();

        CSlider = FindObjectOfType<CharacterSlider>();

        player = FindObjectOfType<Player>();
        if (!RoadTest)
        {
            StartCoroutine(FirstGenIE());
        }
        // Starts the self-repeating tick loop that replaces Update for this class.
        StartCoroutine(UpdateIE(0.1f));
    }

    /// <summary>
    /// Waits 0.1 s before resetting the build height and drawing the required stage 2 road numbers
    /// for the first run.
    /// </summary>
    IEnumerator FirstGenIE()
    {
        yield return new WaitForSeconds(0.1f);
        lastRoad = firstRoad;
        Stage2ReqGen();
    }

    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// One tick of the loop. It builds at most one segment per tick, so if the camera is several
    /// segments ahead the gap closes over the following ticks.
    /// </summary>
    void _Update ()
    {

        tubes.position = new Vector3(
             tubes.position.x,
             player.transform.position.y,
             tubes.position.z
        );

        if (roadsSpinning)
        {
            // Adds 0.6 degrees around y each tick while roadsSpinning is on, which gameOver
            // enables and StartGame or StopRoadsSpin disables.
            roadsDad.transform.eulerAngles +=  new Vector3(0, 0.6f, 0);
        }
        if (kamera.transform.position.y < lastRoad + roadCamDistance && !RoadTest)
        {
            CreateRoad();
        }
    }

    /// <summary>
    /// Draws a palette index different from the current one, which needs at least two entries in
    /// playerColors. The material arrays are indexed with the same value, so each must be at least
    /// as long as playerColors.
    /// </summary>
    void RandomColor()
    {
        int rand;
        do
        {
            rand = Random.Range(0, playerColors.Length);
        } while (rand == colorNow);
        colorNow = rand;
        // Palette 3 gets a black trail tint; every other palette gets white, with the same alpha
        // in both cases.
        if (colorNow == 3)
        {
            TrailMat.SetColor("_TintColor", new Color(0,0,0,0.1451f));
        }
        else
        {
            TrailMat.SetColor("_TintColor", new Color(1,1,1,0.1451f));
        }

    }

    /// <summary>
    /// Tweens every gradient property of the player, helix, cap, inverse and background materials
    /// over 2 seconds toward the palette material at the new colorNow. The change reaches every
    /// renderer using these materials.
    /// </summary>
    void ChangeColor()
    {
        RandomColor();
        float changeSpeed = 2.0f;
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_TopColor"), "_TopColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_BottomColor"), "_BottomColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_FrontTopColor"), "_FrontTopColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_FrontBottomColor"), "_FrontBottomColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_BackTopColor"), "_BackTopColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_BackBottomColor"), "_BackBottomColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_RightTopColor"), "_RightTopColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_RightBottomColor"), "_RightBottomColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_LeftTopColor"), "_LeftTopColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_LeftBottomColor"), "_LeftBottomColor", changeSpeed);


        HelixMat.DOColor(helixMats[colorNow].GetColor("_TopColor"), "_TopColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_BottomColor"), "_BottomColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_FrontTopColor"), "_FrontTopColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_FrontBottomColor"), "_FrontBottomColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_BackTopColor"), "_BackTopColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_BackBottomColor"), "_BackBottomColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_RightTopColor"), "_RightTopColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_RightBottomColor"), "_RightBottomColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_LeftTopColor"), "_LeftTopColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_LeftBottomColor"), "_LeftBottomColor", changeSpeed);

        CapMat.DOColor(capMats[colorNow].GetColor("_TopColor"), "_TopColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_BottomColor"), "_BottomColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_FrontTopColor"), "_FrontTopColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_FrontBottomColor"), "_FrontBottomColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_BackTopColor"), "_BackTopColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_BackBottomColor"), "_BackBottomColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_RightTopColor"), "_RightTopColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_RightBottomColor"), "_RightBottomColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_LeftTopColor"), "_LeftTopColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_LeftBottomColor"), "_LeftBottomColor", changeSpeed);

        InverseMat.DOColor(inverseMats[colorNow].GetColor("_TopColor"), "_TopColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_BottomColor"), "_BottomColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_FrontTopColor"), "_FrontTopColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_FrontBottomColor"), "_FrontBottomColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_BackTopColor"), "_BackTopColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_BackBottomColor"), "_BackBottomColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_RightTopColor"), "_RightTopColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_RightBottomColor"), "_RightBottomColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_LeftTopColor"), "_LeftTopColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_LeftBottomColor"), "_LeftBottomColor", changeSpeed);

        BackMat.DOColor(backMats[colorNow].GetColor("_Color1"), "_Color1", changeSpeed);
        BackMat.DOColor(backMats[colorNow].GetColor("_Color2"), "_Color2", changeSpeed);
        BackMat.DOFloat(backMats[colorNow].GetFloat("_Exponent"), "_Exponent", changeSpeed);
        BackMat.DOVector(backMats[colorNow].GetVector("_Direction"), "_Direction", changeSpeed);
        BackMat.DOFloat(backMats[colorNow].GetFloat("_Intensity"), "_Intensity", changeSpeed);
    }


    /// <summary>
    /// Sets colorNow to 4 and tweens all themed materials to that palette over 2 seconds. The next
    /// RandomColor call therefore avoids palette 4.
    /// </summary>
    public void setMenuColor()
    {
        colorNow = 4;

        float changeSpeed = 2.0f;
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_TopColor"), "_TopColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_BottomColor"), "_BottomColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_FrontTopColor"), "_FrontTopColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_FrontBottomColor"), "_FrontBottomColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_BackTopColor"), "_BackTopColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_BackBottomColor"), "_BackBottomColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_RightTopColor"), "_RightTopColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_RightBottomColor"), "_RightBottomColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_LeftTopColor"), "_LeftTopColor", changeSpeed);
        PlayerMat.DOColor(playerMats[colorNow].GetColor("_LeftBottomColor"), "_LeftBottomColor", changeSpeed);


        HelixMat.DOColor(helixMats[colorNow].GetColor("_TopColor"), "_TopColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_BottomColor"), "_BottomColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_FrontTopColor"), "_FrontTopColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_FrontBottomColor"), "_FrontBottomColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_BackTopColor"), "_BackTopColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_BackBottomColor"), "_BackBottomColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_RightTopColor"), "_RightTopColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_RightBottomColor"), "_RightBottomColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_LeftTopColor"), "_LeftTopColor", changeSpeed);
        HelixMat.DOColor(helixMats[colorNow].GetColor("_LeftBottomColor"), "_LeftBottomColor", changeSpeed);

        CapMat.DOColor(capMats[colorNow].GetColor("_TopColor"), "_TopColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_BottomColor"), "_BottomColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_FrontTopColor"), "_FrontTopColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_FrontBottomColor"), "_FrontBottomColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_BackTopColor"), "_BackTopColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_BackBottomColor"), "_BackBottomColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_RightTopColor"), "_RightTopColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_RightBottomColor"), "_RightBottomColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_LeftTopColor"), "_LeftTopColor", changeSpeed);
        CapMat.DOColor(capMats[colorNow].GetColor("_LeftBottomColor"), "_LeftBottomColor", changeSpeed);

        InverseMat.DOColor(inverseMats[colorNow].GetColor("_TopColor"), "_TopColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_BottomColor"), "_BottomColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_FrontTopColor"), "_FrontTopColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_FrontBottomColor"), "_FrontBottomColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_BackTopColor"), "_BackTopColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_BackBottomColor"), "_BackBottomColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_RightTopColor"), "_RightTopColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_RightBottomColor"), "_RightBottomColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_LeftTopColor"), "_LeftTopColor", changeSpeed);
        InverseMat.DOColor(inverseMats[colorNow].GetColor("_LeftBottomColor"), "_LeftBottomColor", changeSpeed);

        BackMat.DOColor(backMats[colorNow].GetColor("_Color1"), "_Color1", changeSpeed);
        BackMat.DOColor(backMats[colorNow].GetColor("_Color2"), "_Color2", changeSpeed);
        BackMat.DOFloat(backMats[colorNow].GetFloat("_Exponent"), "_Exponent", changeSpeed);
        BackMat.DOVector(backMats[colorNow].GetVector("_Direction"), "_Direction", changeSpeed);
        BackMat.DOFloat(backMats[colorNow].GetFloat("_Intensity"), "_Intensity", changeSpeed);


    }


    void ColorUpdate(int c)
    {
    }

    /// <summary>
    /// Each helper writes one colour straight to its target; the gradient helpers force alpha to 1,
    /// and DownGrad2 keeps 0.49 so it stays translucent.
    /// </summary>
    void HelixColorUpdate(Color a)
    {
        HelixMat.color = a;
    }

    void PlayerColorUpdate(Color a)
    {
        PlayerMat.color = a;
    }

    void CapColorUpdate(Color a)
    {
        CapMat.color = a;
    }

    void UpGradColorUpdate(Color a)
    {
        UpGrad.color = new Color(a.r, a.g, a.b, 1);
    }

    void DownGradColorUpdate(Color a)
    {
        DownGrad.color = new Color(a.r, a.g, a.b, 1);
        DownGrad2.color = new Color(a.r, a.g, a.b, 0.49f);
    }

    void CameraColorUpdate(Color a)
    {
        mainCam.backgroundColor = a;
    }

    void InverseColorUpdate(Color a)
    {
        InverseMat.color = a;
    }


    /// <summary>
    /// Re-arms itself with a fresh coroutine after every tick. A 0.01 s wait is shorter than a 60
    /// fps frame, so in practice the loop resumes once per frame.
    /// </summary>
    IEnumerator UpdateIE(float delay)
    {
        yield return new WaitForSeconds(delay);
        _Update();
        StartCoroutine(UpdateIE(0.01f));
    }

    /// <summary>
    /// Enables the player, restarts the camera zoom and turns camera following on.
    /// </summary>
    void activePlayer(bool active)
    {
        player.setActive(true);
        kamera.GetComponent<CameraZoomer>().restartCam();
        followCam(true);
    }

    /// <summary>
    /// Ends the run once. It explodes at the player's position, counts the finished run, resets the
    /// time scale and hands over to the menu. It then stops camera follow and colour cycling and
    /// sets the tower spinning.
    /// </summary>
    public void gameOver()
    {
        if (!playerDead)
        {
            playerDead = true;
            DestroyTrail();
            GameObject exp = (GameObject)Instantiate(explosion);
            exp.transform.position = player.transform.position;
            // The finished-run counter "v_over" is what StartGame reads to choose which tutorial
            // to show.
            PlayerPrefs.SetInt("v_over", PlayerPrefs.GetInt("v_over") + 1);
            Time.timeScale = 1;
            MenuManager.Instance.gameOver();
            kamera.GetComponent<CameraZoomer>().setFollow(false);
            roadsSpinning = true;
            colorChanging = false;
            // Resetting this makes the next run's first theme change come after exactly three
            // points.
            colorChangeCount = 0;
        }
    }

    public void DestroyTrail()
    {
        StartCoroutine(DestroyTrailIE());
    }

    /// <summary>
    /// Removes the current trail 0.4 s later, measured from the call.
    /// </summary>
    IEnumerator DestroyTrailIE()
    {
        yield return new WaitForSeconds(0.4f);
        Destroy(Trail);
    }

    public void followCam(bool follow)
    {
        kamera.GetComponent<CameraZoomer>().setFollow(follow);
    }

    /// <summary>
    /// Resets everything for a new run. Tutorials are chosen by finished runs: 0 shows Tutorial1, 1
    /// shows Tutorial2, 2 shows Tutorial3, and more than 2 shows MainStart with no tutorial.
    /// </summary>
    public void StartGame()
    {
        Tutorial1.SetActive(false);
        Tutorial2.SetActive(false);
        Tutorial3.SetActive(false);
        int num = PlayerPrefs.GetInt("v_over");
        if (num > 2)
        {
            MainStart.SetActive(true);
        }
        else if (num == 2)
        {
            Tutorial3.SetActive(true);
            MainStart.SetActive(false);
        }
        else if (num == 1)
        {
            Tutorial2.SetActive(true);
            MainStart.SetActive(false);
        }
        else if (num == 0)
        {
            Tutorial1.SetActive(true);
            MainStart.SetActive(false);
        }

        // Rewinding lastRoad makes _Update rebuild the tower from the top on the next ticks.
        lastRoad = firstRoad;
        Trail = (GameObject)Instantiate(TrailCopy);

        activePlayer(true);
        GameObject go = CSlider.getMainSkin();
        go.GetComponentInChildren<Skin>().SkinStartLocalRotation();
        player.setSkin(go);
        

        player.GetToStartPos();

        // Destroys every leftover segment and quad from the previous run before the list is
        // cleared, then straightens the tower and stops its spin.
        foreach (GameObject road in roads)
        {
            Destroy(road);
        }
        roadsDad.transform.eulerAngles = Vector3.zero;
        roadsSpinning = false;
        roads.Clear();
        roadsCount = 0;
        // Draws a new set of required stage 2 road numbers for this run.
        Stage2ReqGen();
        colorChanging = true;
        MenuManager.Instance.UpdateScore(0);
        score = 0;
        QwadNum = 0;
        playerDead = false;
    }


    /// <summary>
    /// Chooses the pool from roadsCount before incrementing it. For example, with stage1Count 2 and
    /// stage2Count 7, road 9 is stage 2 because 9 is not greater than 9, and road 10 is the first
    /// stage 3 road.
    /// </summary>
    void CreateRoad()
    {
        int rand;
        if (roadsCount < stage1Count)
        {
            rand = 1;
        }
        else if (roadsCount > stage1Count + stage2Count)
        {
            rand = 3;
        }
        else
        {
            rand = 2;
        }

        switch (rand)
        {
            case 1 :
            {
                Stage1Random();
                InstaRoad(stage1Roads[stage1Random]);
                    break;
            }
            case 2 :
            {
                // Required segments are handed out in road order, not draw order. If the drawn
                // numbers are 4, 7, 4, 3 and 8, the list keeps 4, 7, 3 and 8. Roads 3, 4, 7 and 8
                // then receive required objects 0 to 3, and the autospringer is never placed.
                if (stage2ReqNum.Contains(roadsCount))
                {
                    InstaRoad(stage2ReqObjects[stage2ReqCount]);
                    stage2ReqCount++;
                }
                else
                {
                    // Otherwise RandomManager decides between a stage 2 segment and a stage 1
                    // segment.
                    if (RandomManager.Stage2Random() == 1)
                    {
                        Stage2Random();
                        InstaRoad(stage2Roads[stage2Random]);
                    }
                    else
                    {
                        Stage1Random();
                        InstaRoad(stage1Roads[stage1Random]);
                    }
                }

                    break;
            }
            case 3:
                {
                    // In stage 3, one RandomManager roll picks between stage 1 and the harder
                    // pools, then RRandom(2) splits the harder case between stage 3 and stage 2.
                    if (RandomManager.Stage3Random() == 1)
                    {
                        if (RandomManager.RRandom(2) == 1)
                        {
                            Stage3Random();
                            InstaRoad(stage3Roads[stage3Random]);
                        }
                        else
                        {
                            Stage2Random();
                            InstaRoad(stage2Roads[stage2Random]);
                        }
                    }
                    else
                    {
                        Stage1Random();
                        InstaRoad(stage1Roads[stage1Random]);
                    }

                    break;
                }
        }
        roadsCount++;
    }

    /// <summary>
    /// Places a segment 5.63 units below the previous one; from the default -0.26 the first lands
    /// at -5.89 and the second at -11.52. The segment goes under roadsDad so the game-over spin
    /// moves it with the rest.
    /// </summary>
    void InstaRoad(Object road)
    {
        lastRoad += -5.63f;
        LastGenRoad = road;
        GameObject instaRoad = (GameObject)Instantiate(road);
        roads.Add(instaRoad);
        instaRoad.transform.parent = roadsDad.transform;
        instaRoad.transform.position = new Vector3(0,lastRoad,0);

        // Gives this segment a coin, then blocks coins for 2 s while the score is under 10 and for
        // 1 s after that. Segments built during the block get no coin.
        if (coinGen)
        {
            instaRoad.GetComponent<Road>().MakeCoin();
            if (score < 10)
            {
                StartCoroutine(coinGenIE(2));
            }
            else
            {
                StartCoroutine(coinGenIE(1));
            }
        }

        // A score quad sits 0.27 above each segment; its name gets the segment height appended,
        // which makes each quad name unique.
        GameObject qd = (GameObject)Instantiate(quad);
        qd.transform.position = new Vector3(0, lastRoad+0.27f, 0);
        qd.transform.parent = roadsDad.transform;
        roads.Add(qd);
        qd.name = qd.name + lastRoad;
        QwadNum++;
        // Marks the quad whose number is one past the high score, skipping the first quad. For
        // example, a high score of 5 marks the sixth quad.
        if (QwadNum != 1 && QwadNum == MenuManager.Instance.highScore + 1)
        {
            qd.GetComponentInChildren<ScoreColor>().Best();
        }

        // The segment is activated only after it is parented and positioned.
        instaRoad.SetActive(true);
        if (roadFixer == 1)
        {
            roadFixer = 0;
        }
        else
        {
            roadFixer = 1;
        }
    }

    /// <summary>
    /// Draws up to five distinct road numbers in the stage 2 range; a duplicate draw is dropped, so
    /// the list can end up shorter than five. The objects are fixed as a phantom, two different
    /// shooters, a springer and an autospringer.
    /// </summary>
    void Stage2ReqGen()
    {
        
        stage2ReqNum = new List<int>();
        stage2ReqObjects = new Object[5];
        stage2ReqCount = 0;
        for (int i = 0; i < 5; i++)
        {
            int rand = (stage1Count + RandomManager.RRandom(stage2Count));
            if (!stage2ReqNum.Contains(rand))
            {
                stage2ReqNum.Add(rand);
            }
        }
        stage2ReqObjects[0] = phantomes[RandomManager.RRandom(phantomes.Length)];
        int rand2 = RandomManager.RRandom(shooters.Length);
        stage2ReqObjects[1] = shooters[rand2];
        int rand3 = rand2;
        // Rerolls until the second shooter differs from the first, which needs at least two
        // shooters.
        do
        {
            rand3 = RandomManager.RRandom(shooters.Length);
        } while (rand3 == rand2);
        stage2ReqObjects[2] = shooters[rand3];
        stage2ReqObjects[3] = springers[RandomManager.RRandom(springers.Length)];
        stage2ReqObjects[4] = autospringers[RandomManager.RRandom(autospringers.Length)];
        
    }

    /// <summary>
    /// Each picker rerolls until the chosen prefab differs from LastGenRoad, so no prefab appears
    /// twice in a row, even across pools. A pool whose only entry is the last prefab would loop
    /// forever.
    /// </summary>
    void Stage1Random()
    {
        int rand;
        do
        {
            rand = RandomManager.RRandom(stage1Roads.Length);
        } while (stage1Roads[rand] == LastGenRoad);
        stage1Random = rand;
    }
    void Stage2Random()
    {
        int rand;
        do
        {
            rand = RandomManager.RRandom(stage2Roads.Length);
        } while (stage2Roads[rand] == LastGenRoad);
        stage2Random = rand;
    }

    void Stage3Random()
    {
        int rand;
        do
        {
            rand = RandomManager.RRandom(stage3Roads.Length);
        } while (stage3Roads[rand] == LastGenRoad);
        stage3Random = rand;
    }

    /// <summary>
    /// Stops the game-over spin and snaps the tower back to zero rotation.
    /// </summary>
    public void StopRoadsSpin()
    {
        roadsSpinning = false;
        roadsDad.transform.eulerAngles = Vector3.zero;
    }

    public void unSetSkin()
    {
        player.unSetSkin();
    }

    /// <summary>
    /// Records one point. Every third point tweens a new theme, the score sound cycles through
    /// clips 0 to 3, and every twentieth point frees the oldest entries.
    /// </summary>
    public void addScore()
    {
        MenuManager.Instance.UpdateScore();
        score++;
        colorChangeCount++;
        if (colorChangeCount == 3)
        {
            ChangeColor();
            colorChangeCount = 0;
        }

        // The sound index wraps after 4, so scoreClips must hold at least four clips; the index is
        // not reset between runs.
        sound.clip = scoreClips[scoreSoundCount];
        sound.Play();
        scoreSoundCount++;
        if (scoreSoundCount == 4)
        {
            scoreSoundCount = 0;
        }
        // Frees the 34 oldest entries, which is 17 segment and quad pairs. This needs at least 34
        // entries in roads, or the indexing throws.
        if (score%20 == 0)
        {
            for (int i = 0; i < 34; i++)
            {
                Destroy(roads[i]);
            }
            roads.RemoveRange(0, 34);
        }
    }

    /// <summary>
    /// Holds coins off for the given delay. Because InstaRoad starts it only while coinGen is true,
    /// only one runs at a time.
    /// </summary>
    IEnumerator coinGenIE(float delay)
    {
        coinGen = false;
        yield return new WaitForSeconds(delay);
        coinGen = true;
    }

    public int getScore()
    {
        return score;
    }
}
