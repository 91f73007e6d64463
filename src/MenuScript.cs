/*
 * Drives the main menu. Awake migrates old save keys, tracks a daily-reward timer, seeds the
 * starting inventory, picks quality and resolution on first start, spawns the saved character and
 * opens the first menu. SaveSystem holds progress and selections, while PlayerPrefs holds UI
 * flags, inventory slots and resolution. Shop buttons rely on CurrentShopType, which
 * SelectedPrefName, AvailablePrefName, SetShopItem and ShowShopItem all switch on to choose keys
 * and previews. ShowMenu activates the child with the matching name and titles it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using System.Globalization;
using ControlFreak2;

public class MenuScript: MonoBehaviour {

    /// <summary>
    /// Selects which key names and preview path the shop methods use.
    /// </summary>
    [System.Serializable]
    public enum ShopType
    {
        Character,
        Hat,
        ChainSaw,
        Parachute,
        Skins
    };

    /// <summary>
    /// Static, so the value set by ChangeItem stays readable after this menu object is gone.
    /// </summary>
    public static int ChangeItemIndex;
    public Text MenuName;
    public GameObject[] CharacterPrefabs;
    public GameObject CurrentCharacter;
    public string firstMenu = "Main";
    public bool OnFirst=true;
    /// <summary>
    /// Weapon ids written to inventory slots 0 to 5 when slot 0 has never been stored.
    /// </summary>
    public static int[] FirstStartWeapons = { 4, 11, 2, 51, 40, 21 };
    private AudioSource audioSource;
    /// <summary>
    /// Captured once per run while still 0, so the downscaled sizes below come from the native
    /// resolution rather than an already reduced one.
    /// </summary>
    public static int ScreenW;
    public static int ScreenH;
    public GameObject BuyButton;
    public GameObject Donthaveenught;
    public static MenuScript instatiate;
    public int debugTime;
    public GameObject InstagramAlert, RewardAlert;
    [SerializeField]
    private GameObject NotEnoughRamPanel;
    [SerializeField]
    private GameObject DisconnectedPanel;
    /// <summary>
    /// Static flag; when true at Awake, the disconnected panel is spawned once and the flag is
    /// cleared.
    /// </summary>
    public static bool Disconnected = false;
    public void GoToHudLayoutTool()
    {
        SceneManager.LoadScene("hudlayoutTool");
    }

    void Update()
    {
        // The file name uses a random number from 1 to 999, so a later capture can overwrite an
        // earlier one.
        if (Input.GetKeyDown(KeyCode.T))
        {
            ScreenCapture.CaptureScreenshot("Pic" + UnityEngine.Random.Range(1, 1000) + ".png");
        }
    }
    static bool firstStart = true;
    void Awake() {
        // The first Awake in a run skips saving; every later Awake of this menu writes SaveSystem
        // to disk.
        if (firstStart)
            firstStart = false;
        else
            SaveSystem.SaveToDisk();
        if (PlayerPrefs.GetInt("getmoreopened") == 0)
        {
            InstagramAlert.SetActive(true);
        }

        // Today's date at midnight in round-trip format; ParseExact below reads it back with the
        // same "O" pattern.
        string datestr = System.DateTime.Today.ToString("O");
        bool oldSaveUsed = false;
        // A StartTime in PlayerPrefs marks an old-style save. Listed keys that exist are copied
        // into SaveSystem, and the PlayerPrefs StartTime is deleted so this migration does not
        // repeat on the next start.
        if (PlayerPrefs.HasKey("StartTime"))
        {
            string[] intKeys = { "noads",
                               "char0",
                               "char1",
                               "char2",
                               "char3",
                               "Hat0",
                               "Hat1",
                               "Hat2",
                               "Hat3",
                               "Hat4",
                               "Hat5",
                               "Hat6",
                               "Hat7",
                               "Hat8",
                               "Hat9",
                               "Hat10",
                               "Hat11",
                               "Hat12",
                               "Hat13",
                               "Hat14",
                               "Hat15",
                               "Hat16",
                               "Hat17",
                               "Hat18",
                               "Hat19",
                               "Hat20",
                               "Hat21",
                               "Hat22",
                               "Hat23",
                               "Hat24",
                               "Hat25",
                               "Hat26",
                               "characters",
							   "DailyUsed0",
							   "DailyUsed1",
							   "DailyUsed2",
							   "DailyUsed3",
							   "DailyUsed4",
							   "DailyUsed5",
							   "DailyUsed6",
                               "Daily",
                               "infinityrecord",
                               "multirecord",
                               "rocketrecord",
                               "Insta",
                               "uploadedScoreR",
                               "uploadedNameR",
                               "uploadedScoreI",
                               "uploadedNameI",
                               "uploadedScoreM",
                               "uploadedNameM",
                               "momo",
                               "Share",
                               "Character"
                                };
            string[] stringKeys = { "StartTime" };

            // Only keys that are present are copied, so absent ones are never written into
            // SaveSystem.
            for (int i = 0; i < intKeys.Length; i++)
            {
                if (PlayerPrefs.HasKey(intKeys[i]))
                {
                    SaveSystem.SetInt(intKeys[i], PlayerPrefs.GetInt(intKeys[i]));
                }
            }
            for (int i = 0; i < stringKeys.Length; i++)
            {
                if (PlayerPrefs.HasKey(stringKeys[i]))
                {
                    SaveSystem.SetString(stringKeys[i], PlayerPrefs.GetString(stringKeys[i]));
                }
            }
            PlayerPrefs.DeleteKey("StartTime");
            SaveSystem.SaveToDisk();
            oldSaveUsed = true;
        }
        // oldSaveUsed ends true whenever a StartTime already existed in either store; it feeds the
        // one-time quality bump below.
        if (!SaveSystem.HasKey("StartTime"))
        {
            SaveSystem.SetString("StartTime", datestr);
        } else
        {
            oldSaveUsed = true;
        }
        Debug.LogError("dfsd: " + SaveSystem.GetString("StartTime"));
        System.DateTime oldDate = System.DateTime.ParseExact(SaveSystem.GetString("StartTime"), "O", CultureInfo.InvariantCulture);
        System.DateTime newDate = System.DateTime.Now;
        newDate= newDate.AddHours(debugTime);
        // debugTime hours are added to now. At 10:00 with debugTime 48, the gap from today's
        // midnight is 58 h, counted below as 2 days.
        System.TimeSpan difference = newDate - oldDate;
        Debug.Log(" Last claim was " + (long)difference.TotalHours + " hours ago.");


        // Whole days from the absolute gap, so a clock set back counts too: 30 h gives 1, 47 h
        // gives 1, -25 h gives 1.
        int days = (int)(System.Math.Abs(difference.TotalHours) / 24);
        Debug.LogError("keramia " + days);
        // Any gap of a day or more adds only 1 to Daily and resets StartTime to today. The reward
        // alert flag is raised only while Daily stays below 12 after the increment.
        if (days >= 1)
        {
            SaveSystem.SetInt("Daily", SaveSystem.GetInt("Daily") + 1);
            SaveSystem.SetString("StartTime", System.DateTime.Today.ToString("O"));
            if (SaveSystem.GetInt("Daily") < 12)
                PlayerPrefs.SetInt("DailyRewardOpened", 1);
        }
        instatiate = this;
        // -1 is SleepTimeout.NeverSleep, keeping the screen awake in the menu.
        Screen.sleepTimeout = -1;
        audioSource = GetComponent<AudioSource>();
        CFCursor.lockState = CursorLockMode.None;
        CFCursor.visible = true;
        if (OnFirst)
            ShowMenu(firstMenu);
        // Seeding checks only whether slot 0 was ever written, so a slot saved as -1 (empty) does
        // not trigger it again.
        if (!PlayerPrefs.HasKey("inventory" + 0))
        {
            for (int i = 0; i < FirstStartWeapons.Length; i++)
            {
                PlayerPrefs.SetInt("inventory" + i, FirstStartWeapons[i]);
            }
        }
        ChangeCharacter(SaveSystem.GetInt("Character",0));
        // An open PhotonNetwork connection is closed on entering the menu; Play later decides
        // between online and offline.
        if (PhotonNetwork.connected)
        {
            print("photonDisconnect");
            PhotonNetwork.Disconnect();
        }
        if (ScreenW == 0)
        {
            Resolution resl= Screen.currentResolution;
            ScreenW = resl.width;
            ScreenH = resl.height;
        }
        // lbCheck makes this one-time: a save that already had a StartTime gets one quality level
        // above its current one.
        if (!PlayerPrefs.HasKey("lbCheck"))
        {
            PlayerPrefs.SetInt("lbCheck", 1);
            if (oldSaveUsed)
                QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel() + 1, true);
        }
        if (Disconnected)
        {
            Disconnected = false;
            Instantiate(DisconnectedPanel);
        }

        // First start only: the quality level follows systemMemorySize in MB. For example, 2048
        // gives level 3, and 1200 gives level 1 with 70% of native resolution. At 1000 or less it
        // shows the low-memory panel, sets level 0 and uses 60%.
        if (!SaveSystem.HasKey("FirstStart"))
        {
            SaveSystem.SetInt("FirstStart", 1);
            if (SystemInfo.systemMemorySize > 2700)
            {
                QualitySettings.SetQualityLevel(5, true);
            }else if (SystemInfo.systemMemorySize > 2300)
            {
                QualitySettings.SetQualityLevel(4, true);
            }
            else if (SystemInfo.systemMemorySize > 2000)
            {
                QualitySettings.SetQualityLevel(3, true);
            }
            else if (SystemInfo.systemMemorySize > 1350)
            {
                QualitySettings.SetQualityLevel(2, true);
            }
            else if (SystemInfo.systemMemorySize > 1000)
            {
                QualitySettings.SetQualityLevel(1, true);
                PlayerPrefs.SetInt("ResW", Mathf.RoundToInt(ScreenW * 0.7f));
                PlayerPrefs.SetInt("ResH", Mathf.RoundToInt(ScreenH * 0.7f));
            }
            else
            {
                Instantiate(NotEnoughRamPanel);
                QualitySettings.SetQualityLevel(0, true);
                PlayerPrefs.SetInt("ResW", Mathf.RoundToInt(ScreenW * 0.6f));
                PlayerPrefs.SetInt("ResH", Mathf.RoundToInt(ScreenH * 0.6f));
            }
        }
        // A saved resolution is applied on every menu load, keeping the current fullscreen state.
        if (PlayerPrefs.HasKey("ResW"))
        {
            Screen.SetResolution(PlayerPrefs.GetInt("ResW"), PlayerPrefs.GetInt("ResH"), Screen.fullScreen);
        }
        StartCoroutine(MoneyAddWait());
        // The default of 1 shows the reward alert until ShowMenu("DailyReward") stores 0.
        if (PlayerPrefs.GetInt("DailyRewardOpened", 1) == 1)
            RewardAlert.SetActive(true);
    }

    /// <summary>
    /// A pending showAds flag first triggers one default ad. Then the pending wam and wax amounts
    /// are paid through AddMoney and AddXp one second apart, each zeroed afterwards so it is
    /// granted only once.
    /// </summary>
    System.Collections.IEnumerator MoneyAddWait()
    {
        yield return new WaitForSeconds(1);
        if (PlayerPrefs.GetInt("showAds", 0) == 1)
        {
            PlayerPrefs.SetInt("showAds", 0);
            UnityAds.ShowDefaultAd();
        }

        var amount = SaveSystem.GetInt("wam");
        if (amount > 0)
        {
            MoneyPanelScript.AddMoney(amount, 0);
            SaveSystem.SetInt("wam", 0);
        }
        yield return new WaitForSeconds(1);
        amount = SaveSystem.GetInt("wax");
        if (amount > 0)
        {
            MoneyPanelScript.AddXp(amount, 0);
            SaveSystem.SetInt("wax", 0);
        }
    }
    public int selectedID, selectedcost;
    public ShopType CurrentShopType;

    /// <summary>
    /// -1 means the hat saved for the current character; nothing is shown if no character is
    /// spawned.
    /// </summary>
    public void ShowHat(int id)
    {
        if (id == -1)
        {
            id = SaveSystem.GetInt("Hat" + SaveSystem.GetInt("Character"));
        }
        if (CurrentCharacter)
            CurrentCharacter.GetComponent<SkinManager>().ShowHat(id);
    }
    public void ShowSkin(int id)
    {
        if (id == -1)
        {
            id = SaveSystem.GetInt("Skin" + SaveSystem.GetInt("Character"));
        }
        if (CurrentCharacter)
            CurrentCharacter.GetComponent<SkinManager>().ShowSkin(id);
    }

    [SerializeField]
    private Transform ItemShowPos;
    [SerializeField]
    private ClothItems clothItems;

    /// <summary>
    /// SaveSystem key holding the chosen item for the current shop. Hats and skins are stored per
    /// character, e.g. Hat2 for character 2.
    /// </summary>
    public string SelectedPrefName
    {
        get
        {
            switch (CurrentShopType)
            {
                case ShopType.Character:
                    return "Character";
                case ShopType.Hat:
                    return "Hat"+ SaveSystem.GetInt("Character");
                case ShopType.ChainSaw:
                    return "ChainS";
                case ShopType.Parachute:
                    return "Para";
                case ShopType.Skins:
                    return "Skin" + SaveSystem.GetInt("Character");
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Key prefix for the current shop's availability keys; only the skin prefix depends on the
    /// character, e.g. Skinav2_ for character 2.
    /// </summary>
    public string AvailablePrefName
    {
        get
        {
            switch (CurrentShopType)
            {
                case ShopType.Character:
                    return "char";
                case ShopType.Hat:
                    return "Hatav";
                case ShopType.ChainSaw:
                    return "ChainSav";
                case ShopType.Parachute:
                    return "Parav";
                case ShopType.Skins:
                    return "Skinav" + SaveSystem.GetInt("Character")+"_";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Saves the choice and previews it. Character goes through ChangeCharacter, which saves and
    /// respawns. Chainsaw and parachute models go to preview slots 0 and 1 under ItemShowPos.
    /// </summary>
    public void SetShopItem(int id)
    {
        switch (CurrentShopType)
        {
            case ShopType.Character:
                ChangeCharacter(id);
                break;
            case ShopType.Hat:
                SaveSystem.SetInt(SelectedPrefName, id);
                ShowHat(id);
                break;
            case ShopType.ChainSaw:
                SaveSystem.SetInt(SelectedPrefName, id);
                ShowShopItem(clothItems.ChainSawModels[id],0);
                break;
            case ShopType.Parachute:
                SaveSystem.SetInt(SelectedPrefName, id);
                ShowShopItem(clothItems.ParachuteModels[id], 1);
                break;
            case ShopType.Skins:
                SaveSystem.SetInt(SelectedPrefName, id);
                ShowSkin(id);
                break;
        }
    }

    /// <summary>
    /// Same dispatch as SetShopItem, but nothing is saved, so the stored choice is unchanged.
    /// </summary>
    public void ShowShopItem(int id)
    {
        switch (CurrentShopType)
        {
            case ShopType.Character:
                ShowCharacter(id);
                break;
            case ShopType.Hat:
                ShowHat(id);
                break;
            case ShopType.ChainSaw:
                ShowShopItem(clothItems.ChainSawModels[id], 0);
                break;
            case ShopType.Parachute:
                ShowShopItem(clothItems.ParachuteModels[id], 1);
                break;
            case ShopType.Skins:
                ShowSkin(id);
                break;

        }
    }

    /// <summary>
    /// Empties every preview slot, hides the character and spawns the model under the slot at
    /// index, so only the newest preview is shown.
    /// </summary>
    public void ShowShopItem(GameObject pref,int index)
    {
        foreach (Transform chs in ItemShowPos)
        {
            if (chs.childCount > 0)
            {
                foreach (Transform ch in chs)
                    Destroy(ch.gameObject);
            }
        }
        CurrentCharacter.SetActive(false);
        ItemShowPos.gameObject.SetActive(true);
        Instantiate(pref, ItemShowPos.GetChild(index));
    }

    public void HideShopItem()
    {
        CurrentCharacter.SetActive(true);
        ItemShowPos.gameObject.SetActive(false);
    }

	public void Click(){
		audioSource.Play();
	}
    /// <summary>
    /// Mode 5 (default 1) keeps Photon online and opens the Lobby scene. Any other mode
    /// disconnects, switches to offline mode and loads Loading through PhotonNetwork.
    /// </summary>
    public void Play()
    {
        if (PlayerPrefs.GetInt("Mode", 1) == 5)
        {
            PhotonNetwork.offlineMode = false;
            SceneManager.LoadScene("Lobby");
        }
        else
        {
            PhotonNetwork.Disconnect();
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.LoadLevel("Loading");
        }
    }
	public void ChangeItem(int Index){
		ChangeItemIndex = Index;
	}
    /// <summary>
    /// -1 means the saved character; the current one is destroyed before the new prefab is spawned.
    /// </summary>
    public void ShowCharacter(int Index)
    {
        if (Index == -1)
        {
            Index = SaveSystem.GetInt("Character");
        }
        if (CurrentCharacter)
        {
            Destroy(CurrentCharacter);
        }
        CurrentCharacter = Instantiate(CharacterPrefabs[Index]);
    }
	public void ChangeCharacter(int Index){
        SaveSystem.SetInt("Character", Index);
        ShowCharacter(Index);
        
	}

	/// <summary>
	/// Opening GetMore or DailyReward clears its alert flag. The title gets a space before each
	/// capital letter: "DailyReward" becomes " Daily Reward", shown as "| Daily Reward |".
	/// </summary>
	public void ShowMenu(string menuName){
        if (menuName == "GetMore")
        {
            PlayerPrefs.SetInt("getmoreopened", 1);
            InstagramAlert.SetActive(false);
        }
        if (menuName == "DailyReward")
        {
            PlayerPrefs.SetInt("DailyRewardOpened", 0);
            RewardAlert.SetActive(false);
        }
        string replaced = string.Empty;
        for (int i = 0; i < menuName.Length; i++)
        {
            if (char.IsLetter(menuName[i]) && char.IsUpper(menuName[i]))
            {
                replaced += " ";
            }
            replaced += menuName[i];
        }
        MenuName.text = "|" + replaced + " |";

        // Children whose name equals menuName are shown and all others hidden, so an unknown name
        // hides every child.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == menuName)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
	}
}
