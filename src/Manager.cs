/*
 * Runs a swipe-driven track ride. A downward swipe sets a target z ahead of this object, which
 * then eases toward it while tiles of the chosen track are spawned ahead and culled behind. Speed
 * and total distance are shown on screen and saved to PlayerPrefs. Tapping a track goes through
 * chooseClick: tracks 1 to 3 start directly, while locked tracks 4 and 5 first need a rewarded ad,
 * which stores the unlock key. On arrival, endGameWait shows the result screen three seconds
 * later. Reset, called from StartGame and Back, destroys all tiles, stops both coroutines and
 * restores the start position and flags.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Manager : MonoBehaviour
{

    /// <summary>
    /// Tile prefabs indexed by choose, so choices 1 to 5 read entries 1 to 5 and the list needs at
    /// least six entries.
    /// </summary>
    public List<GameObject> newObject = new List<GameObject>();
    /// <summary>
    /// Spawned tiles in spawn order. The last entry is the front tile that repeatObjects extends
    /// from, and destroyObjects and Reset remove entries from here.
    /// </summary>
    private List<GameObject> allObjects = new List<GameObject>();
    /// <summary>
    /// Overwritten by the swipe speed on each down swipe. It sets how far ahead the target lies
    /// (1.5 times its value) and, below 100, selects the faster lerp factor.
    /// </summary>
    public float speedCamera = 100.0f;
    private Vector3 targetCam;
    /// <summary>
    /// Fraction of the remaining gap to the target that is covered per second of frame time.
    /// </summary>
    public float speedConst = 1f;

    public GameObject mainMenu;
    public GameObject gameScreen;
    public GameObject shareMenu;
    public GameObject advMenu;
    public GameObject chooseMenu;

    private bool startScreen = true;
    private bool firstPress = true;
    private bool startGame = true;

    private bool endGame;

    /// <summary>
    /// Gates all swipe handling in Update. It is set by chooseStart and closeResult, and cleared by
    /// endGameWait and Reset.
    /// </summary>
    private bool startMove;
    private int countObjects = 0;
    private int state;
    private Vector3 camStartPosition;
    /// <summary>
    /// While true, the next moving frame may start the spawning coroutine; clearing it keeps only
    /// one chain of that coroutine running per swipe.
    /// </summary>
    private bool startRepeatObjects = true;
    private GameObject repeatObject;
    /// <summary>
    /// Counts Back calls; it selects which ad component Back triggers.
    /// </summary>
    private int countGames;
    private int countKm;

    public GameObject resultScreen;

    private bool startMotion;
    /// <summary>
    /// Speed is measured from this time and oldPosition, both reset on every down swipe, so it
    /// averages over the current swipe only.
    /// </summary>
    private float startTime;
    private float oldPosition;

    /// <summary>
    /// Metres stored from earlier rides, used as the base that the current z travel is added to.
    /// </summary>
    private int distance;

    public int choose = 1; // bg choice

    /// <summary>
    /// Highest displayed speed since Reset; used in the result screen and share text.
    /// </summary>
    private float maxSpeed;

    private bool isInternetConnected;

    /// <summary>
    /// Tiles whose z is more than this far behind this object's z are destroyed.
    /// </summary>
    private float destroyConst = 50.0f;

    /// <summary>
    /// Coroutine handles are kept so StopCoroutine can stop the exact running instance.
    /// </summary>
    private IEnumerator repeatObjectsWaitC;
    private IEnumerator endGameWaitC;

    void Awake()
    {
        
    }

    void Start()
    {
        // The check completes asynchronously; until its callback runs, isInternetConnected stays
        // false.
        StartCoroutine(SFun.checkInternetConnection((isConnected) => {
            isInternetConnected = isConnected;
        }));
        // Captured before any movement so Reset can return here.
        camStartPosition = transform.position;

        openChoose();

    }

    public void openChoose()
    {
        // Only tracks 4 and 5 can be locked. A stored key of 0, which includes an unset key since
        // GetInt defaults to 0, shows the lock sprite; any other value shows the normal icon.
        for (int i = 4; i <= 5; i++)
        {
            if (PlayerPrefs.GetInt("choose" + i).Equals(0))
            {
                SFun.getChildGameObject(chooseMenu, "choose" + i).GetComponent<Image>().sprite = Resources.Load<Sprite>("parts/ic_" + i + "_lock");
            }
            else
            {
                SFun.getChildGameObject(chooseMenu, "choose" + i).GetComponent<Image>().sprite = Resources.Load<Sprite>("parts/ic_" + i);
            }
        }
    }

    public void chooseClick(int ch)
    {
        // The recheck only updates the flag later, so it does not affect the current click.
        if (!isInternetConnected)
        {
            StartCoroutine(SFun.checkInternetConnection((isConnected) => {
                isInternetConnected = isConnected;
            }));
        }
        choose = ch;
        // For example, ch = 4 with "choose4" unset prompts for a video, while ch = 2 starts the
        // ride at once.
        if (choose > 3 && PlayerPrefs.GetInt("choose" + choose).Equals(0))
        {
            // In the editor no dialog is shown and the ad path runs immediately; on a device, a
            // dialog in the system language asks first.
            if (Application.systemLanguage.ToString().Equals("Russian"))
            {
                 if (Application.isEditor)
                {
                    WatchVideoChoose();
                    Debug.Log("Unity AD Show ad");
                }
                else
                {
                    GetComponent<AndroidExtras>().showAlertDialog("Чтобы открыть новую беговую дорожку необходимо посмотреть видео.", "Посмотреть", "Отмена");
                }
            }
            else
            {
                 if (Application.isEditor)
                {
                    Debug.Log("Unity AD Show ad");
                    WatchVideoChoose();
                }
                else
                {
                    GetComponent<AndroidExtras>().showAlertDialog("To unlock a new track you need to watch a video.", "Show", "Cancel");
                }
            }
        }
        else
        {
            chooseStart();
        }
    }

    public void alertButtonYes()
    {
        WatchVideoChoose();
    }

    public void alertButtonNo()
    {
    }

    private void WatchVideoChoose()
    {
        // Uses the cached connection flag. The callback codes come from OpenChoose.showAd: 1
        // unlocks the currently chosen track and refreshes the icons, without starting the ride; 0
        // shows a failure toast; 2 does nothing.
        if (isInternetConnected)
        {
            OpenChoose.showAd((value) =>
            {
                if (value == 1)
                {
                    PlayerPrefs.SetInt("choose" + choose, 1);
                    openChoose();
                }
                else if (value == 0)
                {
                    if (Application.systemLanguage.ToString().Equals("Russian"))
                    {
                        if (Application.isEditor)
                        {
                            Debug.Log("Unity AD Load failed");
                        }
                        else
                        {
                            GetComponent<AndroidExtras>().showToast("Не удалось загрузить видео. Проверьте соединение с интернетом");
                        }
                    }
                    else
                    {
                        if (Application.isEditor)
                        {
                            Debug.Log("Unity AD Failed");
                        }
                        else
                        {
                            GetComponent<AndroidExtras>().showToast("Failed to load the video. Check internet connection");
                        }
                    }
                }
                else
                {
                    //  player skipped the ad
                }
            });
        }
        else
        {
            if (Application.systemLanguage.ToString().Equals("Russian"))
            {
                if (Application.isEditor)
                {
                    Debug.Log("Unity AD No internet");
                }
                else
                {
                    GetComponent<AndroidExtras>().showToast("Не удалось загрузить видео. Проверьте соединение с интернетом");
                }
            }
            else
            {
                if (Application.isEditor)
                {
                    Debug.Log("Unity AD No internet");
                }
                else
                {
                    GetComponent<AndroidExtras>().showToast("Failed to load the video. Check internet connection");
                }
            }
        }
    }

    private void chooseStart()
    {
        // Hides the track menu, loads the background for the track and tilts this object by a
        // per-track pitch. Any other value of choose keeps the current angles.
        chooseMenu.SetActive(false);
        SFun.getChildGameObject(gameObject, "bg").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("parts/landscape_" + choose);

        if(choose == 1)
        {
            transform.eulerAngles = new Vector3(3.5f, 0, 0);
        }
        else if (choose == 2)
        {
            transform.eulerAngles = new Vector3(1.8f, 0, 0);
        }
        else if (choose == 3)
        {
            transform.eulerAngles = new Vector3(3.0f, 0, 0);
        }
        else if (choose == 4)
        {
            transform.eulerAngles = new Vector3(3.5f, 0, 0);
        }
        else if (choose == 5)
        {
            transform.eulerAngles = new Vector3(2.5f, 0, 0);
        }

        // Only a nonzero stored distance replaces the field, so the base is the last saved running
        // total.
        if (PlayerPrefs.GetInt("distance") != 0)
        {
            distance = PlayerPrefs.GetInt("distance");
        }


        float roundDistance = distance;

        // Above 999 m the value becomes kilometres with two decimals: for example, 2468 gives
        // 2.468, times 100 is 246.8, rounded to 247, giving 2.47 km. The inner Round/100 leaves an
        // integer unchanged.
        if (distance > 999)
        {
            roundDistance = Mathf.Round(Mathf.Round(distance * 100f) / 100f / 1000f * 100f) / 100f;
        }


        if (Application.systemLanguage.ToString().Equals("Russian"))
        {
            SFun.getChildGameObject(gameScreen, "speed_text").GetComponent<Text>().text = "0 км/ч";

            if (distance > 999)
            {
                SFun.getChildGameObject(gameScreen, "distance_text").GetComponent<Text>().text = roundDistance + " км";

            }
            else
            {
                SFun.getChildGameObject(gameScreen, "distance_text").GetComponent<Text>().text = roundDistance + " м";
            }
        }
        else
        {
            SFun.getChildGameObject(gameScreen, "speed_text").GetComponent<Text>().text = "0 km/h";

            if (distance > 999)
            {
                SFun.getChildGameObject(gameScreen, "distance_text").GetComponent<Text>().text = roundDistance + " km";

            }
            else
            {
                SFun.getChildGameObject(gameScreen, "distance_text").GetComponent<Text>().text = roundDistance + " m";
            }
        }

        // Enables swipe handling and prebuilds 100 tiles ahead of the start, the first one
        // spanning z from 0 to its length.
        state = 1;
        startMove = true;
        for (int i = 0; i < 100; i++)
        {
            repeatObjects();
        }
    }

    void Update()
    {
        // Escape returns to the menu when it is hidden, and otherwise quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!mainMenu.activeSelf)
            {
                Back();
            }
            else
            {
                Application.Quit();
            }
        }
        // Runs once, so the first target is the current position and no movement happens before a
        // swipe.
        if (startGame)
        {
            startGame = false;
            targetCam = transform.position;
        }

        if (state == 1)
        {

        }

        if (Input.GetMouseButton(0))
        {

        }

        if (Input.GetMouseButtonUp(0))
        {

        }

        if (startMove)
        {

            // Only a down swipe acts, and it is read from SwipeManager's static fields.
            if (SwipeManager.swipeDirection == Swipe.Up)
            {
            }
            else if (SwipeManager.swipeDirection == Swipe.Down)
            {

                Debug.Log("swipe down");
                startMotion = true;

                speedCamera = SwipeManager.swipeSpeed;

                // The target is the current z plus 1.5 times the swipe speed: a speed of 80 at z
                // 200 gives 320. startTime and oldPosition restart the speed measurement here.
                targetCam = transform.position;
                targetCam.z += speedCamera * 1.5f;
                startTime = Time.time;
                oldPosition = transform.position.z;

                if (firstPress)
                {
                    startRepeatObjects = true;
                    firstPress = false;
                }

                // A new swipe during the three-second wait cancels the pending result screen.
                if (endGameWaitC != null)
                {
                    StopCoroutine(endGameWaitC);
                }

            }
            else if (SwipeManager.swipeDirection == Swipe.Left)
            {
            }
            else if (SwipeManager.swipeDirection == Swipe.Right)
            {

            }

            if (startMotion)
            {

                if (speedCamera < 100)
                {
                    speedConst = 2.5f;
                } else
                {
                    speedConst = 0.5f;
                }

                // One tile is spawned every moving frame, in addition to those from
                // repeatObjectsWait.
                repeatObjects();
           
                
                float deltaTime = Time.time - startTime;
                // Rounds the z units per second to whole units, then divides by 10: 25.3 units in
                // 0.5 s gives 50.6, rounded to 51, shown as 5.1.
                float currSpeed = Mathf.Round(((transform.position.z - oldPosition) / deltaTime / 10) * 10) / 10 ;

                // For example, a base of 500 with z at 1260 gives 500 + 13 = 513 m.
                int distanceCurrent = (int)(distance + Mathf.Round(transform.position.z / 100)); //кол-во метров
                // On the swipe frame both deltaTime and travel are 0, so 0/0 yields NaN, shown as
                // 0.
                if (float.IsNaN(currSpeed)){
                    currSpeed = 0;
                }

                if (currSpeed > maxSpeed)
                {
                    maxSpeed = currSpeed;
                }


                float roundDistanceCurrent = distanceCurrent;


                if (distanceCurrent > 999)
                {
                    roundDistanceCurrent = Mathf.Round(Mathf.Round(distanceCurrent * 100f) / 100f / 1000f * 100f) / 100f;
                }


                if (Application.systemLanguage.ToString().Equals("Russian"))
                {
                    SFun.getChildGameObject(gameScreen, "speed_text").GetComponent<Text>().text =  currSpeed + " км/ч";

                    if (distanceCurrent > 999)
                    {
                        SFun.getChildGameObject(gameScreen, "distance_text").GetComponent<Text>().text = roundDistanceCurrent + " км";
                    
                    } else
                    {
                        SFun.getChildGameObject(gameScreen, "distance_text").GetComponent<Text>().text = roundDistanceCurrent + " м";
                    }
                }
                else
                {
                    SFun.getChildGameObject(gameScreen, "speed_text").GetComponent<Text>().text =  currSpeed + " km/h";

                    if (distanceCurrent > 999)
                    {
                        SFun.getChildGameObject(gameScreen, "distance_text").GetComponent<Text>().text = roundDistanceCurrent + " km";

                    }
                    else
                    {
                        SFun.getChildGameObject(gameScreen, "distance_text").GetComponent<Text>().text = roundDistanceCurrent + " m";
                    }

                }


                // Saved every moving frame; endGameWait reads this value, and chooseStart later
                // loads it as the new base.
                PlayerPrefs.SetInt("distance", distanceCurrent);
            

                // Lerp covers this fraction of the remaining gap each frame, so motion eases out:
                // 2.5 at 60 fps is about 0.042 of the gap per frame.
                float fracJourney = speedConst * Time.deltaTime;

                transform.position = Vector3.Lerp(gameObject.transform.position, targetCam, fracJourney);


                // Lerp never lands exactly on the target, so coming within 0.5 counts as arrival.
                // The spawner then stops, speed shows 0, and the results are scheduled after three
                // seconds.
                if (transform.position.z + 0.5f >= targetCam.z)
                {
                    startMotion = false;
                    startRepeatObjects = true;

                    if (repeatObjectsWaitC != null)
                    {
                        StopCoroutine(repeatObjectsWaitC);
                    }

                    if (Application.systemLanguage.ToString().Equals("Russian"))
                    {
                       SFun.getChildGameObject(gameScreen, "speed_text").GetComponent<Text>().text =  "0 км/ч";
                    }
                    else
                    {
                       SFun.getChildGameObject(gameScreen, "speed_text").GetComponent<Text>().text =  "0 km/h";
                    }

                    endGameWaitC = endGameWait(3);
                    StartCoroutine(endGameWaitC);
                }
                else if (startRepeatObjects)
                {
                    // Starts the spawn chain once per swipe; the cleared flag stops further chains
                    // from stacking.
                    startRepeatObjects = false;
                    repeatObjectsWaitC = repeatObjectsWait(0.01f);
                    StartCoroutine(repeatObjectsWaitC);
                }
            }
        }

        if (Input.GetKey(KeyCode.UpArrow))
        {

        }
        if (Input.GetKey(KeyCode.DownArrow))
        {

        }
        if (Input.GetKey(KeyCode.RightArrow))
        {

        }
        if (Input.GetKey(KeyCode.LeftArrow))
        {

        }
    }

    void destroyObjects()
    {
        if (allObjects.Count > 0)
        {
            for (int i = 0; i < allObjects.Count; i++)
            {

                // Destroy is deferred to the end of the frame, but the list entry is removed now.
                // i-- keeps the index on the element that shifts into this slot.
                if (allObjects[i].transform.position.z + destroyConst < gameObject.transform.position.z)
                {
                    Destroy(allObjects[i]); //destroy old objects
                    allObjects.Remove(allObjects[i]);
                    i--;
                }
            }
        }
    }

    void repeatObjects()
    {
        // Tile length along z is taken from the prefab renderer's bounds.
        repeatObject = newObject[choose];
        float height = repeatObject.GetComponent<SpriteRenderer>().bounds.size.z; //height object

        Vector3 startPos = new Vector3();

        Quaternion rot = new Quaternion();

        // The first tile is placed at -height/2 and shifted by height below, so its centre is at
        // height/2. Later tiles are placed one length past the last tile, with its rotation.
        if (allObjects.Count == 0)
        {

            float mX = 0;
            float mY = transform.position.y - 2f;
            float mZ = -height / 2;


            // Vertical drop below this object is 2 by default, 2.5 for track 4 and 3.5 for track
            // 5.
            if (choose == 2)
            {
                mY = transform.position.y - 2f;
            }
            else if (choose == 3)
            {
                mY = transform.position.y - 2f;
            }
            else if (choose == 4)
            {
                mY = transform.position.y - 2.5f;
            }
            else if (choose == 5)
            {
                mY = transform.position.y - 3.5f;
            }

            startPos = new Vector3(mX, mY, mZ);

            rot = Quaternion.Euler(90, 0, 0);
        }
        else
        {
            startPos = allObjects[allObjects.Count - 1].transform.position;
            rot = allObjects[allObjects.Count - 1].transform.rotation;
        }

       
            startPos.z += height;

            GameObject go = Instantiate(repeatObject, startPos, rot);
            go.transform.localScale = new Vector3(1, 1, 1);
            // New tiles are parented to the game screen, and old ones are culled after each spawn.
            go.transform.parent = gameScreen.transform;

            allObjects.Add(go);

            destroyObjects();


    }

    public void More()
    {

         // The editor opens a web store search; a device uses the market scheme.
         if (Application.isEditor)
         {
        Application.OpenURL("http://play.google.com/store/search?q=pub:DalroVo");
        }
        else
        {
            Application.OpenURL("market://search?q=pub:DalroVo");
        }
    }

    public void Share()
    {
        if (Application.systemLanguage.ToString().Equals("Russian"))
        {
            
        }
            // Sharing always runs through the coroutine, whatever the language.
            StartCoroutine(ShareWait());
      
    }

    public void ShareClose()
    {
        shareMenu.SetActive(false);
    }

    IEnumerator ShareWait()
    {
        // ReadPixels reads the current render target, which holds the finished frame only at end
        // of frame.
        yield return new WaitForEndOfFrame();

        string url = "#dalrovo https://skate.example/app";

        RectTransform rt = (RectTransform)SFun.getChildGameObject(resultScreen, "results").transform;
        float shareWidth = rt.rect.width;
        float shareHeight = rt.rect.height;

        Debug.Log("Share size: " + shareWidth + " " + shareHeight + " position: " + SFun.getChildGameObject(resultScreen, "results").transform.position);

        // Captures a rectangle the size of the results panel, centred on its transform position as
        // screen pixels, into the texture origin.
        Texture2D tex = new Texture2D((int)shareWidth, (int)shareHeight, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(SFun.getChildGameObject(resultScreen, "results").transform.position.x - (shareWidth / 2), SFun.getChildGameObject(resultScreen, "results").transform.position.y - (shareHeight / 2), (int)shareWidth, (int)shareHeight), 0, 0);
        tex.Apply();

        if (Application.systemLanguage.ToString() == "Russian")
        {
            // The share text uses maxSpeed and a language-specific sentence.
            GetComponent<ShareBunch>().ShareTextWithImage("Я ехал на скейте со скоростью " + maxSpeed + " км/ч в приложении Скейтборд на пальцах"+url, tex);
        }
        else
        {
            GetComponent<ShareBunch>().ShareTextWithImage("I rode on a skateboard with a speed " + maxSpeed + " km/h in app Skateboard on fingers " + url, tex);
        }
        Destroy(tex);

    }

    IEnumerator repeatObjectsWait(float waitTime)
    {
        // WaitForSeconds resumes no sooner than the next frame, so at most about one tile is added
        // per frame here.
        yield return new WaitForSeconds(waitTime);
        repeatObjects();
        if (startMotion)
        {
            // Reschedules itself while moving, replacing the stored handle so StopCoroutine
            // reaches the latest instance.
            repeatObjectsWaitC = repeatObjectsWait(waitTime);
            StartCoroutine(repeatObjectsWaitC);
        }
    }

    IEnumerator endGameWait(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // This local shadows the field and holds the running total saved by Update.
        int distance = PlayerPrefs.GetInt("distance");

        float dist = distance;

        if (distance > 999)
        {
            dist = Mathf.Round(Mathf.Round(distance * 100f) / 100f / 1000f * 100f) / 100f;
        }


        if (Application.systemLanguage.ToString().Equals("Russian"))
            {
                SFun.getChildGameObject(resultScreen, "result_speed_text").GetComponent<Text>().text = "СКОРОСТЬ\n" + maxSpeed + " км/ч";

            if (distance > 999)
            {
                SFun.getChildGameObject(resultScreen, "result_distance_text").GetComponent<Text>().text = "РАССТОЯНИЕ\n" + dist + " км";

            }
            else
            {
                SFun.getChildGameObject(resultScreen, "result_distance_text").GetComponent<Text>().text = "РАССТОЯНИЕ\n" + dist + " м";

            }
        }
            else
            {
                SFun.getChildGameObject(resultScreen, "result_speed_text").GetComponent<Text>().text = "MAX SPEED\n" + maxSpeed + " km/h";

            if (distance > 999)
            {
                SFun.getChildGameObject(resultScreen, "result_distance_text").GetComponent<Text>().text = "DISTANCE\n" + dist + " km";

            }
            else
            {
                SFun.getChildGameObject(resultScreen, "result_distance_text").GetComponent<Text>().text = "DISTANCE\n" + dist + " m";

            }
        }

        // Swipes are ignored until closeResult re-enables them.
        startMove = false;

        resultScreen.SetActive(true);

    }

    public void closeResult()
    {
        startMove = true;
        resultScreen.SetActive(false);
    }

    public void StartGame()
    {
        Reset();
        mainMenu.SetActive(false);
        // StartGame does not restart the ride; it only resets and hides the main menu.
        GetComponent<Admob>().GameOver();

    }

    public void Back()
    {
        // countGames starts at 0: the first Back triggers Admob, the second triggers SendStat, and
        // later ones trigger Admob again.
        if (countGames == 1)
        {
            GetComponent<SendStat>().showAD();
        }
        else
        {
            GetComponent<Admob>().GameOver();
        }
        countGames++;
        
        Reset();

            mainMenu.SetActive(true);
        // The track menu is shown again so the next ride goes through chooseClick.
        chooseMenu.SetActive(true);
    }
        

    void Reset()
    {
        // The list is cleared only after the loop, so indices stay valid while destroying.
        if (allObjects.Count > 0)
        {
            for (int i = 0; i < allObjects.Count; i++)
            {
                Destroy(allObjects[i]);
            }
        }
        resultScreen.SetActive(false);
        allObjects.Clear();

        if (repeatObjectsWaitC != null)
        {
            StopCoroutine(repeatObjectsWaitC);
        }

        if (endGameWaitC != null)
        {
            StopCoroutine(endGameWaitC);
        }

        // Rotation returns to zero; chooseStart reapplies the track tilt.
        transform.position = camStartPosition;
        transform.eulerAngles = new Vector3(0, 0, 0);


        maxSpeed = 0;
        startTime = 0.0f;
        oldPosition = 0.0f;
        // distance is reloaded from PlayerPrefs by chooseStart, so the saved total survives Reset.
        distance = 0;


        startMotion = false;

        startMove = false;
        firstPress = true;
        endGame = false;
        countObjects = 0;
        state = 0;
        startRepeatObjects = true;
    }
   

}
