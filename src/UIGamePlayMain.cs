/*
 * Runs the in-game interface of a raft survival game: menu windows, HUD bars, pop-up
 * notifications, touch buttons for use, rotate and jump, ads, daily rewards, gold purchases,
 * save-list browsing and map loading, settings, sharing and rating prompts. Start sets the static
 * Singleton and schedules the periodic ad. Init builds the start menu and applies stored
 * preferences, and OnMapLoaded switches into play. After that, Update refreshes control widgets,
 * the gold label, held-button timers and the HUD every frame. Pointer and button callbacks set
 * static flags that other systems read through the static getters, and OnGUI clears the one-frame
 * flags again. Most settings and one-off states persist in PlayerPrefs, and several flows finish
 * in ad callbacks rather than at the call site.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Facebook.Unity;
using UnityEngine.Purchasing;

using UnityEngine.Advertisements;


/// <summary>
/// Derives from IUIController and overrides its Init, OnMapLoaded and OnChangedActiveItem hooks.
/// Other systems reach it through the static Singleton.
/// </summary>
public class UIGamePlayMain : IUIController
{

    [Header("GameElements")]

    public static bool IsMouseDownSafe = false;
    /// <summary>
    /// Stays true from a primary-button press on a safe area until OnPointerUpSafe, unlike
    /// IsMouseDownSafe, which OnGUI clears on its next pass.
    /// </summary>
    public static bool IsInfMouseDownSafe = false;
    /// <summary>
    /// Set by Clicked_UseItemDown and cleared by OnGUI or Clicked_UseItemUp, so it marks a use
    /// press only until the next GUI pass.
    /// </summary>
    public static bool bUseDownThisFrame = false;
    public static bool bUseHeld = false;
    public static bool bRotateHeld = false;
    /// <summary>
    /// Seconds the rotate button has been held. Update adds deltaTime while bRotateHeld is true,
    /// and Clicked_RotateItemDown resets it to 0.
    /// </summary>
    public static float time_total_rotate = 0;

    public GameObject MultiplayerButton;


    /// <summary>
    /// Seconds the use button has been held. It is reset on each press and on map load, grows in
    /// Update, and is passed to the OnUseHeld and OnUseEnd broadcasts.
    /// </summary>
    public static float time_total_use = 0;
    /// <summary>
    /// UpdateGUISCaleFromUserPrefs writes its referenceResolution, and GetCanvasScalerScreenScale
    /// reads the height back.
    /// </summary>
    public CanvasScaler CanvasScalerForCanvas1 = null;

    public GameObject NotificationBox;
    public Text NotificationText;
    public Text InventoryText;
    public Text CurrentItemText;

    public Button PrefabButton3D;
    public Button PrefabHint3D;

    public Button ResumeBtn;

    public GameObject Overlay_Menu;



    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static UIGamePlayMain Singleton;

    public GameObject WindowMain;
    public GameObject WindowNewGame;
    public GameObject WindowGameList;
    public GameObject WindowHelpTopics;



    public UnityEngine.Object Prefab_DefaultBtn;
    public UnityEngine.Object Prefab_DefaultBtnForMapLoading;

    public ScrollRect ScrollView_GameList;

    public InputField Input_NewGameName;

    public GameObject MapLoadingScreen;

    public Button Btn_Back;
    public Button Btn_ShowMenu;


    public Image FillFood;
    public Image FillHeart;
    public Image FillDrink;

    /// <summary>
    /// True while the menu overlay is hidden and the HUD is shown, false while the menu is open;
    /// API_SwitchMenuMode keeps it in step with the overlay.
    /// </summary>
    public bool IsGameMenuMode = false;

    public Text RevokeWindowDeathReason;
    public Button RestoreIapsBtn;

    public GameObject Hud = null;

    public Text HelpTopicDesc;

    public GameObject[] HidesForAndroid;
    public GameObject[] HidesForMac;

    /// <summary>
    /// One-shot guard, so the notification update in RegisterForLocalNotifsAndUpdateNotifs runs at
    /// most once per instance.
    /// </summary>
    private bool WasNotifsRegistered = false;

    public Image FracCircle;


    /// <summary>
    /// Real time since startup at which ShowAd last got past its gate. Starting at 0 means the
    /// first "video" ad needs AdInterval seconds of uptime.
    /// </summary>
    float LastAdTime = 0;
    /// <summary>
    /// Minimum seconds between "video" ads, and also the delay and period of the AutoAdTrigger
    /// repeat set up in Start.
    /// </summary>
    float AdInterval = 300;
    /// <summary>
    /// Cooldown in seconds between rewarded ads for free gold, measured from lastRewardedAdTime.
    /// </summary>
    float MinSecsToShowNextRewardedAd = 100;


    public GameObject[] HideWhenNoAds;

    public GameObject OptionsWin;

    public float m_refreshTime = 0.1f;

    /// <summary>
    /// Last drag delta reported by the tap detector; nothing here resets it when the drag ends.
    /// </summary>
    public static Vector2 dragDeltaTapDet;


    public GameObject SteeringInfoScreen;

    public GameObject GameExitButton;

    /// <summary>
    /// Becomes true only in OnMapLoaded. Until then menu switching leaves the time scale alone and
    /// Update skips the HUD block.
    /// </summary>
    private bool gameStared = false;

    public Slider SensivitySlider;
    /// <summary>
    /// Updated by the sensitivity slider and kept static for movement code to read without an
    /// instance.
    /// </summary>
    public static float GlobalSensivity = 1;

    public Slider DrawDistSlider;
    public Dropdown DropdownControllingMode;

    public Text SharkDestroyingNotif;


    public GameObject SleepingWindow;

    /// <summary>
    /// Hours to sleep, 1 to 24, taken from the slider. The same number is the gold price.
    /// </summary>
    int sleepingTime = 0;
    public Slider SleepingTimeSlider;
    public Text SleepingTxtTime;
    public Text SleepingTxtPriceGold;

    /// <summary>
    /// The order of these values differs from the help dropdown's index order; OnHelpTopicChanged
    /// does the mapping.
    /// </summary>
    public enum HelpTopics
    {
        GettingStarted,
        Gold,
        ItemShop,
        Crafting,
        AboutHook,
        AboutHealing,
        AboutFood,
        AboutWater,
        AboutBuilding,
        AboutCatchingNet,
        AboutPotatoes,
        AboutPalms,
        AboutShark,
        AboutItems,
        AboutInventory
    }

    public RawImage FullScreenDamage = null;


    public Button UseBtn = null;
    public Button BtnBackBuildable = null;

    public Animator AnimatorFood;
    public Animator AnimatorHealth;
    public Animator AnimatorDrink;

    public Text GoldAmountLabel;

    public GameObject JoystickSystem;
    public GameObject ArrayControlSystem;

    /// <summary>
    /// Gold value shown on the label. Update eases it toward the stored gold so changes count up or
    /// down over several frames.
    /// </summary>
    private float actualGold = 0;

    public Button NextItemBtn;
    public Button NextRotBtn;

    
    private enum  WindowType
    {
        Main,
        NewGame,
        GameList,
        Options,
        HelpTopics,
        
    }


    public static bool IsbUseHeld()
    {
        return bUseHeld;
    }

    public static bool IsbUseDownThisFrame()
    {
        return bUseDownThisFrame;
    }

    public static bool IsRotateHeld()
    {
        return bRotateHeld;
    }

    /// <summary>
    /// Both branches come to the same value: 1 + (h - r) / r equals h / r. With a 1200-pixel screen
    /// and a 600 reference this gives 1 + 1 = 2, and with 300 it gives 0.5. The reference height
    /// must not be zero.
    /// </summary>
    public float GetCanvasScalerScreenScale()
    {
        float curScY = Screen.height;
        float refScY = CanvasScalerForCanvas1.referenceResolution.y;

        float mlt = 1;
        if (curScY > refScY)
        {
            float p = (curScY - refScY) / refScY;
            mlt = 1 + p;
        }
        else
        {
            mlt = curScY / refScY;
        }
        return mlt;
    }

    public void HideForMac()
    {
        foreach (GameObject elem in HidesForMac)
        {
            elem.SetActive(false);
        }
    }

    public void HideForAndroid()
    {
        foreach (GameObject elem in HidesForAndroid)
        {
            elem.SetActive(false);
        }
    }

    /// <summary>
    /// Only the first call does any work; later calls return at once because the flag is set.
    /// </summary>
    public void RegisterForLocalNotifsAndUpdateNotifs()
    {
        if (WasNotifsRegistered == true) { return; }
        updateLocalNotificationsSystem();

        WasNotifsRegistered = true;
    }

    public static void updateLocalNotificationsSystem()
    {
    }


    /// <summary>
    /// All fifteen HelpTopics values have a case. The trailing single space is returned only for a
    /// value outside the enum.
    /// </summary>
    public string GetTextForHelpTopics(UIGamePlayMain.HelpTopics topic)
    {
        switch(topic)
        {
            case UIGamePlayMain.HelpTopics.GettingStarted:

                return "Hook is the only item you have at the beginning of the game. Use it to catch other items that are floating in the ocean. Don't get into the water, because Shark will attack and kill you. You should focus on collecting items, so you can craft things. Start with crafting empty mug and Water Purifier in order to get drinkable water. Then craft fishing rod and Cooker so you can get some better food. After that you can try planting potatoes and palms or expanding the raft.";

            

            case UIGamePlayMain.HelpTopics.Gold:

                return "Gold is the only currency in our game. You can buy gold in our Shop or sometimes look it from boxes and barrels. Gold is very precious because you can exchange it for any other item in our shop! Only gold might let your raft dreams come true!";

       

            case UIGamePlayMain.HelpTopics.ItemShop:

                return "Do you need some more items? Would you like to get them fast? It's possible in our Shop! You can buy anything you want there for our gold currency and expand your raft very fast!";

       

            case UIGamePlayMain.HelpTopics.Crafting:

                return "Crafting is a process of making items from other items. For example, you can make rope from leaves, or the fishing rod from rope and wooden planks. You can only craft new items if you have sufficient funds. Crafting is located in the Craft menu.";

  

            case UIGamePlayMain.HelpTopics.AboutHook:

                return "Hook is very useful for getting items from ocean. You can't just get into the water because shark will attack and kill you. You should use hook to catch floating stuff, like leaves, wood, scrap, barrels and boxes. Remember that the longer you hold the USE button, the farther hook will travel.";

      

            case UIGamePlayMain.HelpTopics.AboutHealing:

                return "You can heal yourself by eating food and drinking purified water. You can't drink the salt water taken directly from ocean. Also remember that it's better to cook your food before eating, because cooked food will give you more health.";

     

            case UIGamePlayMain.HelpTopics.AboutFood:

                return "Food is very important for your survival. You will die if you don't eat.\nYou can find food in barrels and creates (potatoes) or get it from ocean (fishes).\nYou need to craft the Fishing Rod in order to catch fishes.\nAlso remember that it's better to cook your food before eating, because cooked food will give you more health. You can cook your food with the Cooker. You can build the Cooker in the Craft Menu and then select it and press USE to place it on the raft. After that just select the item you want to cook, go to the Cooker and press USE to start cooking. Wait until it's ready and then press the big button in the 3D view to pickup cooked food.";

       

            case UIGamePlayMain.HelpTopics.AboutWater:

                return "Water is very important for your survival. You will die if you don't drink.\nIn order to get water, you must craft the empty mug from some scraps. Collect scrap from the ocean and then use Craft menu to craft empty mug. Then you should fill it with salt water - just equip the empty mug, go look at the ocean and press USE. Now you will get salt water mug. Salt water must be purified before drinking, so it can become drinkable. You must craft and build a Water Purifier. After the Water Purifier is build, go to it with Salt Water mug equipped and press USE. The Water Purifier will start purifying the salt water, what you can easily observe because the fire will be visible. Wait until it's finished and press the big button in the 3D view over the purifier to collect the drinkable water mug. After that you can equip it and drink with USE button.";

        

            case UIGamePlayMain.HelpTopics.AboutBuilding:

                return "First you should craft the hammer. Hammer is the only item you need in order to expand your raft. Then equip hammer and use the control buttons to switch between buildables. Arrow button allows you to browse through the available objects and the rotation button allows you to change the orientation of the object. The new object is shown in green colour if you have enough items to build it, otherwise it will be shown red. You can build floor, walls, windows, balustrades, stairs and item catchers. Remember that you can always destroy wrongly placed object with Axe.";

        

            case UIGamePlayMain.HelpTopics.AboutCatchingNet:

                return "First you should craft and equip the hammer. Then you can cycle between buildables, one of them is the item catching net. Item catching net is automatically catching every item that passes trough, so you can collect them easily later. This is very useful especially at the later stages of game, so you can expand your raft really fast.";

     

            case UIGamePlayMain.HelpTopics.AboutPotatoes:

                return "Potatoes are sometimes found in boxes and barrels, but you can also harvest them yourself. First you need to craft the seedbox and then place it on your raft. After that equip the potato, go to the seedbox, look at it and press USE. You should receive the notification that you have planted the potatoe. You can plant up to 3 potatoes in the single seedbox. Now wait patiently, they will grow over time and you'll be able to harvest them when they're ready.";

          

            case UIGamePlayMain.HelpTopics.AboutPalms:

                return "Palms, like the potateos, can be also planted and harvested. You need to find palm seeds in the boxes or barrels, and then craft the palm box. After that just equip the seeds and USE them on palm box. Wait patiently while the tree is growing. Then you should craft an axe and use it to harvest the tree. You will get a lot of planks that way.";

      

            case UIGamePlayMain.HelpTopics.AboutShark:

                return "Shark is very aggressive and dangerous, so you should always avoid swimming in the water. In worst case you can always try to scare it away with melee weapons like spear, axe or crowbar. Sharks are also afraid of the fire, so creating torch might be a good idea. But don't get too risky, because you can lose all your items when shark kills you!";

      

            case UIGamePlayMain.HelpTopics.AboutItems:

                return "There are many items in our game. We will also add more items in next updates, so stay tuned. Items can be looted from the ocean or crafted. Of course, you can also buy anything you want in our shop. Some items have special functions, for example only fishing rod can be used to catch fish. You can find out more about items by reading their in-game descriptions.";

           

            case UIGamePlayMain.HelpTopics.AboutInventory:

                return "In the inventory you can find items that you currently have. You can tap them to equip them or drag them to the fast access bar at the bottom of the screen. You must equip item before using it. Remember that you will lose all your items when you die.";

        }
        return " ";
    }

    /// <summary>
    /// The id is the dropdown index. Index 0 and anything above 15 clear the description to a
    /// single space, and the rest map out of enum order, for example 2 to AboutShark and 7 to Gold.
    /// </summary>
    public void OnHelpTopicChanged(int id)
    {
        switch (id)
        {
            case 0:
                HelpTopicDesc.text=" ";

                break;
            case 1:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.GettingStarted);
                break;

            case 2:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutShark);
                break;

            case 3:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutItems);
                break;

            case 4:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutInventory);
                break;

            case 5:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.Crafting);
                break;

            case 6:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.ItemShop);
                break;

            case 7:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.Gold);
                break;

            case 8:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutHealing);
                break;

            case 9:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutWater);
                break;


            case 10:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutFood);
                break;

            case 11:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutBuilding);
                break;

            case 12:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutHook);
                break;

            case 13:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutCatchingNet);
                break;
            case 14:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutPotatoes);
                break;
            case 15:
                HelpTopicDesc.text = GetTextForHelpTopics(UIGamePlayMain.HelpTopics.AboutPalms);
                break;
            
            default:
                HelpTopicDesc.text = " ";
                break;

        }
    }

    public void API_SetFracCircleFrac(float frac)
    {
        FracCircle.fillAmount = frac;
    }

    /// <summary>
    /// GetInt returns 0 for a missing key, so ads count as removed only after RemoveAds has stored
    /// 1.
    /// </summary>
    public static bool AreAdsRemoved()
    {
        return (PlayerPrefs.GetInt("removed_ads") == 1) ? true : false;
    }
    /// <summary>
    /// Only starts the purchase with the store helper; whatever follows a completed purchase
    /// happens outside this method.
    /// </summary>
    public void Clicked_BuyRemoveAds()
    {
        CoreGameplay.Singleton.iaps.BuyProductID("rft.remove__ads");
    }

    /// <summary>
    /// Shows or hides every object in HideWhenNoAds according to the stored removal flag. Call it
    /// again after the flag changes so the buttons follow.
    /// </summary>
    public void checkAndHideRemoveAdsBtn()
    {
        if (AreAdsRemoved() == true)
        {
            foreach (GameObject elem in HideWhenNoAds)
            {
                elem.SetActive(false);
            }
        }
        else
        {

            foreach (GameObject elem in HideWhenNoAds)
            {
                elem.SetActive(true);
            }
        }
    }

    public void Clicked_RestoreIaps()
    {
        CoreGameplay.Singleton.iaps.RestorePurchases();
    }
    /// <summary>
    /// Only stores the flag. Visible buttons stay as they are until checkAndHideRemoveAdsBtn runs.
    /// </summary>
    public void RemoveAds()
    {
        PlayerPrefs.SetInt("removed_ads", 1);
    }

    /// <summary>
    /// With AdInterval 300 and the last ad at 100 s, a call at 350 s sees 250 s elapsed and returns
    /// false, while a call at 400 s returns true.
    /// </summary>
    bool CanShowNormalAd()
    {
        if (AreAdsRemoved() == true)
        {
            return false;
        }

        if (Time.realtimeSinceStartup - LastAdTime >= AdInterval)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Only the "video" zone is checked against the interval and the removal flag; rewarded zones
    /// always go through. Every ad that gets past the check still resets LastAdTime, so a rewarded
    /// ad pushes the next interstitial back by a full AdInterval.
    /// </summary>
    public void ShowAd(string zone, System.Action<ShowResult> callback, bool pauseGameDuringAd = true)
    {
        if (zone == "video" && CanShowNormalAd() == false)
        {
            return;
        }

        LastAdTime = Time.realtimeSinceStartup;

        // An empty zone becomes null before Advertisement.Show is called.
        if (string.IsNullOrEmpty(zone))
        {
            zone = null;
        }

        var options = new ShowOptions();
        options.resultCallback = callback;

        Advertisement.Show(zone, options);
    }

    /// <summary>
    /// Mode 0 is the stored default, 1 turns on the joystick and 2 the arrow controls in Update;
    /// OnMapLoaded shows the steering info only for mode 0.
    /// </summary>
    public void SetControllingMode(int id)
    {
        PlayerPrefs.SetInt("controlling_mode", id);
    }

    public int GetControllingMode()
    {
        return PlayerPrefs.GetInt("controlling_mode");
    }

    /// <summary>
    /// Each press first rolls the chance of the rating prompt. The BtnType checks that follow are
    /// independent ifs, so exactly one branch matches a given type.
    /// </summary>
    public void OnButtonAction(DefaultButtonHandler handler)
    {
        DecideToShowRaitingWindow();

        if (handler.BtnType == ButtonType.Show_CreateMap)
        {
            ShowWindow(WindowType.NewGame);
        }

        if (handler.BtnType == ButtonType.Show_MapList)
        {
            ShowWindow(WindowType.GameList);
        }

        if (handler.BtnType == ButtonType.Show_MainMenuAkaBack)
        {
            ShowWindow(WindowType.Main);
        }

        if (handler.BtnType == ButtonType.Pause)
        {
            API_SwitchMenuMode(false);
            MapSystem.Singleton.autoSaveGame();
        }

        if (handler.BtnType == ButtonType.Options)
        {
            ShowWindow(WindowType.Options);

        }

        if (handler.BtnType == ButtonType.HelpTopics)
        {
            ShowWindow(WindowType.HelpTopics);
        }

        if (handler.BtnType == ButtonType.Resume)
        {
            API_SwitchMenuMode(true);
        }

        if (handler.BtnType == ButtonType.LoadMap)
        {
            OnSelectedLocalMap(handler.DataStr);
        }

        if (handler.BtnType == ButtonType.CreateMap)
        {
            // An empty name is rejected. The existence check looks for the name plus ".sav", while
            // API_CreateMap and the loader get the bare name.
            if (Input_NewGameName.text.Length >= 1)
            {
                if (DataSystem.isMapExisting(Input_NewGameName.text + ".sav") == false)
                {


                    bool didCreate = MapSystem.API_CreateMap(Input_NewGameName.text);

                    if (didCreate == true)
                    {
                        API_LoadMapNice(Input_NewGameName.text);
                    }
                    else
                    {
                        API_ShowNotification("Failed to create map.");
                    }
                }
                else
                {
                    API_ShowNotification("Map exists. Choose another name.");
                }


            }
            else
            {
                API_ShowNotification("Name too short.");
            }
        }

    }


    /// <summary>
    /// Stream overload: it shows the loading screen and starts loading, but takes no screenshot of
    /// the current map and leaves the game list as it is.
    /// </summary>
    public void API_LoadMapNice(Stream s)
    {
        MapLoadingScreen.SetActive(true);
        MapSystem.API_LoadMap(s);
    }

    /// <summary>
    /// Any name other than the three listed returns true. For those three, it returns true when the
    /// save file's creation time, converted to a Unix timestamp, is below the fixed cutoff.
    /// Otherwise it returns true only when PlayerPrefs holds a positive int under a key built from
    /// the name.
    /// </summary>
    bool MapAnticheat(string mapName)
    {
        if (mapName == "Premium_Big_Villa" || mapName == "Premium_Raft_House" || mapName == "Premium_Cozy_Home")
        {
            string pathss = System.IO.Path.Combine(Application.persistentDataPath, mapName + ".sav");
            long unixTime = Main.UnixTimestampFromDateTime(System.IO.File.GetCreationTime(pathss).ToUniversalTime());

            if (unixTime < 1486857600)
            {
                return true;
            }
            else
            {
                // The suffix is appended before hashing, so the PlayerPrefs key comes from the
                // extended name and not from the plain map name.
                mapName += "_i256";

                string hk = Main.GetMD5Hash(mapName);

                if (PlayerPrefs.GetInt(hk) > 0)
                {
                    return true;
                }
            }

            return false;
        }

        return true;
    }
    /// <summary>
    /// Before loading, it stores a screenshot of the map currently loaded, if there is one, so the
    /// save list can preview it. OnMapLoaded later hides the loading screen turned on here.
    /// </summary>
    public void API_LoadMapNice(string mapName)
    {
        if (MapSystem.curMapID != string.Empty)
        {
            InGameScreenshoot.Singleton.TakeMapScreenshoot(MapSystem.curMapID);
        }

        WindowGameList.SetActive(false);
        MapLoadingScreen.SetActive(true);
        MapSystem.API_LoadMap(mapName);
    }


    /// <summary>
    /// Sets the flags only if the primary button went down in this same frame, so pointer events
    /// from touches that began elsewhere are ignored.
    /// </summary>
    public void OnPointerDownSafe()
    {
        if (Input.GetMouseButtonDown(0))
        {
            IsMouseDownSafe = true;
            IsInfMouseDownSafe = true;
        }
    }

    /// <summary>
    /// Expects a PointerEventData; any other event type makes the cast yield null and the delta
    /// read fails.
    /// </summary>
    public void OnDragOnTapDetector(BaseEventData evData)
    {
        PointerEventData data = evData as PointerEventData;
        dragDeltaTapDet = data.delta;
    }

    /// <summary>
    /// Clears the one-frame flags on each GUI pass, so IsMouseDownSafe and bUseDownThisFrame are
    /// true only until the next OnGUI call after they were set. Readers have to check them before
    /// then.
    /// </summary>
    void OnGUI()
    {
        IsMouseDownSafe = false;
        bUseDownThisFrame = false;
    }
    /// <summary>
    /// Clears only the held flag. The one-frame flag has already been cleared by OnGUI.
    /// </summary>
    public void OnPointerUpSafe()
    {
        if (Input.GetMouseButtonUp(0))
        {
            IsInfMouseDownSafe = false;
        }
    }



    void HideSteeringInfoScreen()
    {
        SteeringInfoScreen.SetActive(false);
    }

    void RegisterNotificationsInGameCool()
    {
        RegisterForLocalNotifsAndUpdateNotifs();
    }

    /// <summary>
    /// Clears input flags and the use timer so a press made in the menu does not carry into play.
    /// gameStared is set before API_SwitchMenuMode(true) so that call resets the time scale and
    /// broadcasts the menu close.
    /// </summary>
    public override void OnMapLoaded()
    {
        IsMouseDownSafe = false;
        IsInfMouseDownSafe = false;
        bUseDownThisFrame = false;
        gameStared = true;

        MapLoadingScreen.SetActive(false);
        API_SwitchMenuMode(true);

        Hud.SetActive(true);


        time_total_use = 0;

        UIMultiplayer.Singleton.HideMultiplayerUI();

        if (CoreGameplay.Singleton.bIsPlayingFirstTime == true && GetControllingMode() == 0)
        {
            SteeringInfoScreen.SetActive(true);
            // The steering help only appears on a first play in control mode 0 and hides itself
            // after 8 seconds; notification registration is put off by 30 seconds.
            Invoke("HideSteeringInfoScreen", 8);
        }

        Invoke("RegisterNotificationsInGameCool", 30);

    }
    public void API_ToggleMenu()
    {
        API_SwitchMenuMode(!IsGameMenuMode);
    }

    /// <summary>
    /// Passing true closes the menu and resumes play, false opens it. Main.FixedTimeScale changes
    /// only after a map has loaded; before that only windows, overlay and HUD switch.
    /// </summary>
    public void API_SwitchMenuMode(bool isGameMenuMode)
    {
        HideWindows();

        if (gameStared == true)
        {
            ResumeBtn.gameObject.SetActive(true);

            if (isGameMenuMode == true)
            {
                Main.FixedTimeScale = 1;
            }
            else
            {
                Main.FixedTimeScale = 0;
            }
        }

        IsGameMenuMode = isGameMenuMode;


        if (IsGameMenuMode == true)
        {
            Overlay_Menu.SetActive(false);

            if (gameStared == true)
            {
                CoreGameplay.Singleton.SendToAll_OnMenuClosed();
            }

            Hud.SetActive(true);
        }
        else
        {
            Overlay_Menu.SetActive(true);

            API_ShowMenuFromEntryPoint();

            if (gameStared == true)
            {
                CoreGameplay.Singleton.SendToAll_OnMenuOpened();
            }

            Hud.SetActive(false);
        }
    }

    public void API_ShowMenuFromEntryPoint()
    {
        ShowWindow(WindowType.Main);
    }

    /// <summary>
    /// Also hides the credits and back buttons. ShowWindow turns them back on for the windows that
    /// need them.
    /// </summary>
    void HideWindows()
    {
        WindowMain.SetActive(false);
        WindowNewGame.SetActive(false);
        WindowGameList.SetActive(false);
        OptionsWin.SetActive(false);
        WindowHelpTopics.SetActive(false);

        CredtisBtn.SetActive(false);

        Btn_Back.gameObject.SetActive(false);
    }

    public void ShowHelpTopicsWindow()
    {
        WindowHelpTopics.SetActive(true);
    }
    public void HideHelpTopicsWindow()
    {
        WindowHelpTopics.SetActive(false);
    }

    /// <summary>
    /// Every call first hides all windows and asks Unity to unload unused assets. For GameList and
    /// HelpTopics only the back button comes on here; their windows are opened by ShowLocalMaps and
    /// ShowHelpTopicsWindow.
    /// </summary>
    void ShowWindow(WindowType type)
    {
        HideWindows();

        Resources.UnloadUnusedAssets();

        if (type == WindowType.Main)
        {
            WindowMain.SetActive(true);
        }
        else
        {
            Btn_Back.gameObject.SetActive(true);
        }

        if (type == WindowType.Options)
        {
            OptionsWin.SetActive(true);



            // Options controls are filled from the stored settings each time the window opens, so
            // they show what was saved last.
            WaterQualityDropdown.value = PlayerPrefs.GetInt("setting_water_quality");
            GraphicsQualityDropdown.value = PlayerPrefs.GetInt("setting_graphics_quality");
            SensivitySlider.value = DataSystem.GetPlayerSensivity();
            SliderGUISCale.value = DataSystem.GetPlayerGUIScale();

            CredtisBtn.SetActive(true);
            DropdownDifficulity.value = Main.GetDifficulityRaw();
            DropdownControllingMode.value = GetControllingMode();
            // The slider shows the draw distance inverted: a draw distance of 0.3 puts the slider
            // at 0.7.
            DrawDistSlider.value = 1f - CoreGameplay.Singleton.GetDrawDistance();
            
        }

        if (type == WindowType.NewGame)
        {
            WindowNewGame.SetActive(true);
            Input_NewGameName.text = string.Empty;
            Input_NewGameName.caretWidth = 0;

        }
    }

    /// <summary>
    /// Each call clones the prefab under the prefab's own parent and marks it as a clickable button
    /// rather than a hint. The caller owns the new instance.
    /// </summary>
    public MyButton3D createButton3D()
    {
        Button copy = UnityEngine.Object.Instantiate<Button>(PrefabButton3D);
        copy.transform.SetParent(PrefabButton3D.transform.parent);
        copy.GetComponent<MyButton3D>().bIsHintOnly = false;
        return copy.GetComponent<MyButton3D>();
    }

    public MyButton3D createHint3D()
    {
        Button copy = UnityEngine.Object.Instantiate<Button>(PrefabHint3D);
        copy.transform.SetParent(PrefabHint3D.transform.parent);
        copy.GetComponent<MyButton3D>().bIsHintOnly = true;
        return copy.GetComponent<MyButton3D>();
    }

    /// <summary>
    /// Fades over one second regardless of time scale, so it also fades while the game is paused.
    /// It turns off the button and raycast target so the fading box stops catching touches, and
    /// cancels any pending auto-hide.
    /// </summary>
    void HideNotification()
    {


        NotificationBox.GetComponent<Image>().CrossFadeAlpha(0, 1f, true);
        NotificationText.CrossFadeAlpha(0, 1f, true);
        NotificationBox.GetComponent<Button>().enabled = false;
        NotificationBox.GetComponent<Image>().raycastTarget = false;

        CancelInvoke("HideNotification");
    }

    /// <summary>
    /// Hiding first cancels the previous auto-hide timer, then the box snaps to full opacity.
    /// Display time is 0.2 s per character, so a 50-character message stays for 10 seconds.
    /// </summary>
    void ShowNotification(string text)
    {
        HideNotification();
        NotificationBox.gameObject.SetActive(true);
        NotificationBox.GetComponent<Image>().CrossFadeAlpha(1, 0, true);
        NotificationText.CrossFadeAlpha(1, 0, true);
        NotificationBox.GetComponent<Button>().enabled = true;
        NotificationBox.GetComponent<Image>().raycastTarget = true;

        NotificationText.text = text;
        Invoke("HideNotification", text.Length * 0.2f);
    }

    public void API_SetCurrentItemText(string text)
    {
        CurrentItemText.text = text;
    }

    public void API_SetInventoryText(string text)
    {
        if (InventoryText == null)
        {
            return;
        }
        InventoryText.text = text;
    }


    public void API_ShowNotification(string text)
    {
        ShowNotification(text);
    }

    public void API_HideNotification()
    {
        HideNotification();
    }


    public void LikeFB()
    {
        Application.OpenURL("fb://profile/YOUR_PAGE_ID");
    }

    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Saves and screenshots the current map before quitting, so the save list preview matches the
    /// saved state.
    /// </summary>
    public void Clicked_ExitGame()
    {
        MapSystem.Singleton.autoSaveGame();
        InGameScreenshoot.Singleton.TakeMapScreenshoot(MapSystem.curMapID);
        Application.Quit();
    }

    /// <summary>
    /// Pixel sizes are divided by the float dpi, so the division is in floating point. A 1080 by
    /// 1920 screen at 400 dpi gives 2.7 by 4.8 inches and a diagonal of about 5.5.
    /// </summary>
    public static float DeviceDiagonalSizeInInches()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
        return diagonalInches;
    }

    /// <summary>
    /// Resets the interface to the start menu with HUD and Resume hidden, then applies stored
    /// quality settings and daily reward state. Seeding actualGold here keeps the label from
    /// counting up from zero on the first frame.
    /// </summary>
    public override void Init()
    {
        LocalMapInfoColumn.SetActive(false);
        MultiplayerButton.SetActive(false);
        SharkDestroyingNotif.CrossFadeAlpha(0, 0f, true);
        NotificationBox.gameObject.SetActive(true);
        HideNotification();
        GameExitButton.SetActive(true);
        HideForAndroid();
        IsMouseDownSafe = false;
        ResumeBtn.gameObject.SetActive(false);
        API_ShowMenuFromEntryPoint();
        Hud.SetActive(false);

        if (InventorySystem.Singleton != null)
        {
            InventorySystem.Singleton.onInventoryModified();
        }

        checkAndHideRemoveAdsBtn();
        RestoreIapsBtn.gameObject.SetActive(false);

        UpdateGraphicsQuality();
        UpdateWaterQuality();
        ProcessDailyRewards();

        actualGold = DataSystem.API_GetGold();

        // Runs once per install. iPad models get a GUI scale of 0.6, other devices 0 with a hint
        // for returning players, and the flag is then stored so this block does not repeat.
        if (CoreGameplay.Singleton.IsUsingGUIScaleFirstTime())
        {
            if (SystemInfo.deviceModel.Contains("iPad"))
            {
                DataSystem.SetPlayerGUISCale(0.6f);
                API_ShowNotification("We improved GUI scale for your iPad. You can change it in options!");
            }
            else
            {
                DataSystem.SetPlayerGUISCale(0f);
                if (CoreGameplay.Singleton.bIsPlayingFirstTime == false)
                {
                    API_ShowNotification("Would you like to change your GUI scale? You can change it in game options. Have a nice play!");
                }
            }
            CoreGameplay.Singleton.SetUsingGUISCaleFirstTime();
        }

        UpdateGUISCaleFromUserPrefs();
    }

    /// <summary>
    /// The damage overlay is left active but fully transparent so OnTakeDamage only has to change
    /// its alpha. The periodic ad first fires after AdInterval seconds and then repeats at that
    /// period.
    /// </summary>
    void Start()
    {

        FullScreenDamage.gameObject.SetActive(true);
        FullScreenDamage.CrossFadeAlpha(0,0f, true);

        Singleton = this;

        if (InventorySystem.Singleton != null)
        {
            InventorySystem.Singleton.onInventoryModified();
        }

        InvokeRepeating("AutoAdTrigger", AdInterval, AdInterval);
    }

    /// <summary>
    /// Snaps the overlay to opaque white, then fades it out over two seconds, unaffected by pause.
    /// </summary>
    public void OnTakeDamage()
    {
        FullScreenDamage.canvasRenderer.SetColor(new Color(1f,1f,1f,1f));
        FullScreenDamage.CrossFadeAlpha(0f, 2f, true);
    }
    void doBreathing()
    {
    }

    /// <summary>
    /// Goes through the "video" zone, so it does nothing when ads are removed or the last ad was
    /// too recent.
    /// </summary>
    void AutoAdTrigger()
    {

        ShowAd ("video", null, true);
    }

    void Update()
    {

        // The controlling mode is read from PlayerPrefs on every frame, so a change in options
        // takes effect on the next frame.
        if (GetControllingMode() == 1)
        {
            JoystickSystem.SetActive(true);
        }
        else
        {
            JoystickSystem.SetActive(false);
        }

        if (GetControllingMode() == 2)
        {
            ArrayControlSystem.SetActive(true);
        }
        else
        {
            ArrayControlSystem.SetActive(false);
        }


        int goldAmount = DataSystem.API_GetGold();
        if(actualGold != goldAmount)
        {
            // Moving 20% of the gap per frame from 0 toward 100 gives 20, 36, 48.8 and so on,
            // shown rounded up as 20, 36, 49.
            actualGold = Mathf.Lerp(actualGold, goldAmount,0.2f);
            // The last half gold is skipped, so a float step above the gold never shows as one more.
            if (Mathf.Abs(actualGold - goldAmount) < 0.5f) actualGold = goldAmount;
            GoldAmountLabel.text = Mathf.CeilToInt(actualGold).ToString() + " Gold";
        }
        else
        {
            GoldAmountLabel.text = goldAmount.ToString() + " Gold";
        }






        if (PlayerSystem.Singleton.isPlacingItemOnMap())
        {
            ItemEditingRotButton.SetActive(true);

        }
        else
        {
            ItemEditingRotButton.SetActive(false);
        }

        // While use is held, the growing duration is broadcast every frame, for example to extend
        // the hook throw.
        if (bUseHeld == true)
        {
            time_total_use += Time.deltaTime;

            CoreGameplay.Singleton.SendToAll_OnUseHeld(time_total_use);
        }

        if (IsRotateHeld() == true)
        {
            time_total_rotate += Time.deltaTime;

            CoreGameplay.Singleton.SendToAll_OnRotateHeld(time_total_rotate);
        }
       

        // HUD bars only update once a map is loaded. Any of the three values below 0.15 keeps the
        // breathing loop playing. A bar's animator is stopped once its value is 0.15 or more;
        // nothing here starts it.
        if (gameStared == true)

        {

            float val;
            bool playbreathing = false;
            val = PlayerLifeFunctionsSystem.Singleton.getFracFood();
            FillFood.fillAmount = val;

            if (val < 0.15f)
            {
                playbreathing = true;
            }
            else
            {
                AnimatorFood.Stop();
            }


            val = PlayerLifeFunctionsSystem.Singleton.getFracHealth();
            FillHeart.fillAmount = val;

            if (val < 0.15f)
            {
                playbreathing = true;
            }
            else
            {
                AnimatorHealth.Stop();
            }

            val = PlayerLifeFunctionsSystem.Singleton.getFracDrink();
            FillDrink.fillAmount = val;

            if (val < 0.15f)
            {
                playbreathing = true;
            }
            else
            {
                AnimatorDrink.Stop();
            }


            if (playbreathing)
            {
                if (!SoundSystem.Singleton.AudioSource_Breath.isPlaying)
                {
                    SoundSystem.Singleton.AudioSource_Breath.Play();
                }
            }
            else
            {
                if (SoundSystem.Singleton.AudioSource_Breath.isPlaying)
                {
                    SoundSystem.Singleton.AudioSource_Breath.Stop();
                }
            }


            // Building buttons are hidden each frame and shown again only while the hammer is the
            // active item.
            NextItemBtn.gameObject.SetActive(false);
            BtnBackBuildable.gameObject.SetActive(false);
            NextRotBtn.gameObject.SetActive(false);

            if (PlayerSystem.Singleton.getActiveItem() == ItemType.Hammer)
            {
                NextItemBtn.gameObject.SetActive(true);
                NextRotBtn.gameObject.SetActive(true);
                BtnBackBuildable.gameObject.SetActive(true);
            }

            // The buildable window is opened and re-rendered only when it turns from inactive to
            // active, not on every frame.
            if (BuildSystem.Singleton.getActiveBuildable() == null)
            {
                UIInventory.Singleton.HideBuildableWindow();
            }
            else
            {
                if (UIInventory.Singleton.Window_Buildable.active == false)
                {
                    UIInventory.Singleton.ShowBuildableWindow();
                    UIInventory.Singleton.ReRenderBuildableWindow();
                }
            }

         

            // The use button is hidden when no item is active or the active item is not usable.
            if (PlayerSystem.Singleton.getActiveItem() == ItemType.None || ItemSystem.isItemUseable(PlayerSystem.Singleton.getActiveItem()) == false)
            {
                UseBtn.gameObject.SetActive(false);
            }
            else
            {
                UseBtn.gameObject.SetActive(true);
            }
        }

    }

    public void OnJumpBtnUp()
    {
        PlayerMovement.Singleton.jump = false;
    }

    public void OnJumpBtnDown()
    {
        PlayerMovement.Singleton.jump = true;
    }

    /// <summary>
    /// Ignores a release with no recorded press, so OnUseEnd is never broadcast without a matching
    /// OnUseBegin. It carries the total held time.
    /// </summary>
    public void Clicked_UseItemUp()
    {
        if (bUseHeld == false)
        {
            return;
        }

        bUseDownThisFrame = false;
        bUseHeld = false;
        CoreGameplay.Singleton.SendToAll_OnUseEnd(time_total_use);
    }

    /// <summary>
    /// Resets the held timer before broadcasting the start, so Update counts from zero for this
    /// press.
    /// </summary>
    public void Clicked_UseItemDown()
    {
            bUseDownThisFrame = true;
            bUseHeld = true;
            time_total_use = 0;
            CoreGameplay.Singleton.SendToAll_OnUseBegin();
    }


    public void Clicked_SetBuildingElement()
    {
        if (PlayerSystem.Singleton.getActiveItem() == ItemType.Hammer)
        {
            BuildSystem.Singleton.selectedNextBuildable();
        }
    }

    public void Clicked_SetBuildingElementPrev()
    {
        if (PlayerSystem.Singleton.getActiveItem() == ItemType.Hammer)
        {
            BuildSystem.Singleton.selectedPrevBuildable();

        }
    }

    public override void OnChangedActiveItem()
    {
    }







    public Dropdown WaterQualityDropdown;
    public Dropdown GraphicsQualityDropdown;

    public GameObject AutoQualityChooser;
    public Dropdown DropdownDifficulity;

    public void ChangeGraphicsQuality(int id)
    {
        PlayerPrefs.SetInt("setting_graphics_quality", id);
        UpdateGraphicsQuality();
    }

    /// <summary>
    /// Value 0 means automatic: the chooser object is turned on and the quality level is left
    /// alone. Otherwise the index counts down from the top; with 6 levels, 1 selects level 5 and 6
    /// selects level 0.
    /// </summary>
    public void UpdateGraphicsQuality()
    {
        int id = PlayerPrefs.GetInt("setting_graphics_quality");

        if (id == 0)
        {
            AutoQualityChooser.SetActive(true);
        }
        else
        {
            AutoQualityChooser.SetActive(false);
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - id);
        }

    }



    public void ChangeDifficulity(int id)
    {
        PlayerPrefs.SetInt("difficulity", id);
    }



    public void ChangeWaterQuality(int id)
    {
        PlayerPrefs.SetInt("setting_water_quality", id);
        UpdateWaterQuality();
    }

    /// <summary>
    /// Every water object is turned off first, then only the stored index is turned on. An index
    /// past the array leaves none active.
    /// </summary>
    public void UpdateWaterQuality()
    {
        int id = PlayerPrefs.GetInt("setting_water_quality");

        for(int i=0;i<WaterQualitis.Length;i++)
        {
            WaterQualitis[i].SetActive(false);
        }
        if(id < WaterQualitis.Length)
        {
            WaterQualitis[id].SetActive(true);
        }
    }


    public GameObject[] WaterQualitis;

    public GameObject RevokeDeathWindow;



    /// <summary>
    /// Zero until a free-gold or sleeping rewarded ad reports back; death revoke and daily reward
    /// ads do not update it.
    /// </summary>
    float lastRewardedAdTime=0f;


    /// <summary>
    /// Stops the game through Time.timeScale rather than Main.FixedTimeScale, so the revoke window
    /// stays in control until Revoke or OnRevokeDeath_Response_No sets it back to 1.
    /// </summary>
    public void OnPreKilled()
    {
        RevokeDeathWindow.SetActive(true);
        UIInventory.Singleton.HideAllWindows();
        Hud.SetActive(false);

        Time.timeScale = 0;

        RevokeWindowDeathReason.text = PlayerLifeFunctionsSystem.Singleton.GetFormatedDeathReason().ToUpper();

        API_ShowNotification("You're dead. You can revoke your death by watching the short video, otherwise you'll lose your entire inventory!");
    }

    /// <summary>
    /// The death is undone only if the ad reports Finished; a skip leaves the window open and a
    /// failure only shows a notice.
    /// </summary>
    public void OnRevokeDeath_Response_Yes()
    {
        ShowAd("rewardedVideo", RewardAd_Callback_Continue, true);
    }

    public void Revoke()
    {
        Time.timeScale = 1;

        RevokeDeathWindow.SetActive(false);
        Hud.SetActive(true);

        MapSystem.Singleton.restorePlayerNiceAfterDeath();
    }
    /// <summary>
    /// The player dies, then a "video" ad is requested, and that request is still subject to the
    /// interval and removal check.
    /// </summary>
    public void OnRevokeDeath_Response_No()
    {
        Time.timeScale = 1;
        RevokeDeathWindow.SetActive(false);
        Hud.SetActive(true);

        PlayerLifeFunctionsSystem.Singleton.Die();

        UIGamePlayMain.Singleton.ShowAd("video", null, false);
    }



    public void RewardAd_Callback_Continue(ShowResult result)
    {

        switch (result)
        {
            case ShowResult.Finished:
                Revoke();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                API_ShowNotification("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
                break;
        }
    }

    /// <summary>
    /// The cooldown starts on any result, failures included. A finished video grants 2 gold.
    /// </summary>
    public void RewardAd_Callback_FreeGold(ShowResult result)
    {

        lastRewardedAdTime = Time.realtimeSinceStartup;
        switch (result)
        {
            case ShowResult.Finished:
                Main.GiveGold( 2);
               
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                API_ShowNotification("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
                break;
        }
    }

    public void TryRewardedAdForFreeGold()
    {
        // With a 100-second cooldown, the last ad at 500 s and now 530 s, 70 seconds remain and
        // the message says "70 sec". A stored time of 0 skips the cooldown.
        float time_left_to_show = MinSecsToShowNextRewardedAd - (Time.realtimeSinceStartup - lastRewardedAdTime);

        if (lastRewardedAdTime != 0 && Time.realtimeSinceStartup - lastRewardedAdTime < MinSecsToShowNextRewardedAd)
        {
       
            API_ShowNotification("The next reward video for FREE GOLD can be displayed in " + ((int)time_left_to_show).ToString()+" sec.");

            return;
        }
        UIGamePlayMain.Singleton.ShowAd("rewardedVideo", RewardAd_Callback_FreeGold, false);
    }

    public string selectedLocalMap;
    public RawImage mapPreviewTex;
    public Text LocalMapName;
    public GameObject LocalMapInfoColumn;

    /// <summary>
    /// Hides the preview when no screenshot is stored for the map. The label turns underscores into
    /// spaces and uppercases, so "my_raft" shows as "MY RAFT".
    /// </summary>
    public void OnSelectedLocalMap(string mapName)
    {
        LocalMapInfoColumn.SetActive(true);
        selectedLocalMap = mapName;
        mapPreviewTex.texture = InGameScreenshoot.Singleton.GetMapScreenshoot (mapName);

        if (mapPreviewTex.texture == null)
        {
            mapPreviewTex.gameObject.SetActive(false);
        }
        else
        {
            mapPreviewTex.gameObject.SetActive(true);
        }
        LocalMapName.text = mapName.Replace("_", " ").ToUpper();

    }

    public void PlaySelectedMap()
    {
        if (!MapAnticheat(selectedLocalMap))
        {
            API_ShowNotification("Buy this premium map to play it!");
            return;
        }
        API_LoadMapNice(selectedLocalMap);
    }
    /// <summary>
    /// With no saves, the new-game window opens instead of an empty list.
    /// </summary>
    public void ShowLocalMaps()
    {
        List<string> list = DataSystem.getSavesList();

        if (list.Count == 0)
        {
            ShowWindow(UIGamePlayMain.WindowType.NewGame);
            API_ShowNotification("You have no maps, create a new map!");
            return;
        }

        WindowGameList.SetActive(true);

        // Each child is detached before Destroy because Destroy only takes effect at the end of
        // the frame; without the detach childCount would not drop and the loop would never end.
        while (ScrollView_GameList.content.transform.childCount > 0 && ScrollView_GameList.content.transform.GetChild(0) != null)
        {
            GameObject child = ScrollView_GameList.content.transform.GetChild(0).gameObject;
            child.transform.SetParent(null);
            UnityEngine.Object.Destroy(child);
        }

        foreach (string str in list)
        {
            // One button per save. The label shows spaces for underscores, while DataStr keeps the
            // raw name so OnButtonAction hands the exact save name to OnSelectedLocalMap.
            GameObject mapButton = UnityEngine.Object.Instantiate(Prefab_DefaultBtnForMapLoading) as GameObject;

            mapButton.transform.SetParent(ScrollView_GameList.content.transform);
            mapButton.transform.localScale = Vector3.one;


            mapButton.transform.GetChild(0).GetComponent<Text>().text = str.Replace("_", " ");

            mapButton.transform.GetChild(0).gameObject.AddComponent<Shadow>();
            mapButton.transform.GetChild(0).gameObject.GetComponent<Shadow>().effectColor = Color.black;

            mapButton.GetComponent<DefaultButtonHandler>().DataStr = str;
            mapButton.GetComponent<DefaultButtonHandler>().BtnType = ButtonType.LoadMap;

        }

        // Refreshes the current map's screenshot so its preview is up to date when it is selected.
        InGameScreenshoot.Singleton.TakeMapScreenshoot (MapSystem.curMapID);
    }

    public void HideLocalMaps()
    {
        WindowGameList.SetActive(false);
    }


    int m_frameCounter = 0;
    float m_timeCounter = 0.0f;
    float m_lastFramerate = 0.0f;
    public Text InfoTxt;

    /// <summary>
    /// Averages frames over each m_refreshTime window; 6 frames in 0.1 s gives 60. The frame that
    /// closes a window is not counted in the next one.
    /// </summary>
    void PerfromanceTask()
    {
        InfoTxt.gameObject.SetActive(true);

        if (m_timeCounter < m_refreshTime)
        {
            m_timeCounter += Time.deltaTime;
            m_frameCounter++;
        }
        else
        {
            m_lastFramerate = m_frameCounter / m_timeCounter;
            m_frameCounter = 0;
            m_timeCounter = 0.0f;
        }

        InfoTxt.text=string.Empty + (int)m_lastFramerate+", q="+QualitySettings.GetQualityLevel();
    }



    /// <summary>
    /// Stored for later sessions and mirrored into the static GlobalSensivity for immediate use.
    /// </summary>
    public void Options_OnSensivityChanged(float val)
    {
        DataSystem.SetPlayerSensivity(val);

        GlobalSensivity = val;
    }


    public void Options_OnGUIScaleChanged(float val)
    {
        DataSystem.SetPlayerGUISCale(val);

        UpdateGUISCaleFromUserPrefs();
    }


    public Slider SliderGUISCale;

    /// <summary>
    /// Interpolates the reference resolution linearly: 0 gives 800 by 600, 1 gives 1000 by 800, and
    /// 0.6 gives 920 by 720.
    /// </summary>
    void UpdateGUISCaleFromUserPrefs()
    {

        float val = DataSystem.GetPlayerGUIScale();

        float width_max = 800;
        float height_max = 600;
        float width_min = 1000;
        float height_min = 800;

        float width_fin=width_max+(width_min-width_max)*val;
        float height_fin=height_max+(height_min-height_max)*val;

        CanvasScalerForCanvas1.referenceResolution = new Vector2(width_fin, height_fin);

    }





    public GameObject Window_GoldPurchables;
    bool IsGoldPurchableWindow = false;

    /// <summary>
    /// Only the gold purchase window is tracked; other open windows do not count.
    /// </summary>
    public bool IsAnyImportantWindowOpen()
    {
        if(IsGoldPurchableWindow == true)
        {
            return true;
        }

        return false;
      
    }



    public void OpenGoldPurchables()
    {
        Window_GoldPurchables.SetActive(true);
        IsGoldPurchableWindow = true;
    }

    public void CloseGoldPurchables()
    {
        Window_GoldPurchables.SetActive(false);
        IsGoldPurchableWindow = false;
    }

    /// <summary>
    /// Nothing happens unless TryTakeGold succeeds. Every successful purchase reports the
    /// achievement and shows the confirmation, including types with no case below.
    /// </summary>
    public void RequestPurchaseForGold(UIExtrasItem item)
    {
        if(Main.TryTakeGold(item.Amount) == true)
        {
            switch (item.PurchType)
            {
                // Adding 1000 is meant to push each bar to its maximum.
                case PurchaseForGold.FullFood: PlayerLifeFunctionsSystem.Singleton.addFood(1000); break;
                case PurchaseForGold.FullHealth: PlayerLifeFunctionsSystem.Singleton.addHealth(1000); break;
                case PurchaseForGold.FullWater: PlayerLifeFunctionsSystem.Singleton.addDrink(1000); break;

                case PurchaseForGold.SetDay: CoreGameplay.Singleton.timeofdaymanager.timeline = 6; break;
                case PurchaseForGold.SetNight: CoreGameplay.Singleton.timeofdaymanager.timeline = 18; break;

                case PurchaseForGold.DisableSharkAttackPlayer:
                    {
                        CoreGameplay.Singleton.IsSharkAttackPlayerDisabled = true;
                        // Shark protection lasts 60 seconds.
                        CancelInvoke("BackupSharkAttackTime_Player");
                        Invoke("BackupSharkAttackTime_Player", 60);
                        break;
                    }

                // CancelInvoke before Invoke means buying again restarts the full timer instead of
                // an earlier timer ending the new protection early.
                case PurchaseForGold.DisableSharkAttackRaft:
                    {
                        CoreGameplay.Singleton.IsSharkAttackRaftDisabled = true;
                        CancelInvoke("BackupSharkAttackTime_Raft");
                        Invoke("BackupSharkAttackTime_Raft", 60);

                        break;
                    }

                    case PurchaseForGold.SetClearSky: WeatherSystem.Singleton.SetClearSky(); break;
                    case PurchaseForGold.SetMediumFoggyWeather: WeatherSystem.Singleton.SetMediumFoggy(); break;
                    case PurchaseForGold.SetVeryFoggyWeather: WeatherSystem.Singleton.SetVeryFoggy(); break;
            }

            ScoreSystem.ReportFinishedAchievment(GameAchievment.BuyAnyExtras);
            API_ShowNotification("Purchase completed!");

        }
    }

    void BackupSharkAttackTime_Raft()
    {
        CoreGameplay.Singleton.IsSharkAttackRaftDisabled = false;
    }
    void BackupSharkAttackTime_Player()
    {
        CoreGameplay.Singleton.IsSharkAttackPlayerDisabled = false;
    }

    /// <summary>
    /// Snaps the text to opaque and then fades it out over five seconds, unaffected by pause.
    /// </summary>
    public void ShowImportantNotification(string text)
    {
        SharkDestroyingNotif.CrossFadeAlpha(1, 0f, true);
        SharkDestroyingNotif.CrossFadeAlpha(0, 5f, true);
        SharkDestroyingNotif.text = text.ToUpper();

    }

    public void OnSharkAttackingRaft()
    {
        ShowImportantNotification("The shark started attacking your raft!");

    }



    public DailyRewardItem[] DailyRewards;
    public Button ClaimRwrd;
    public DailyRewardItem TodayDailyRewardItem = null;

    public GameObject[] ElementsToShowBeforeClaimed;
    public GameObject[] ElementsToShowAfterClaimed;

    /// <summary>
    /// The stored day count is folded into a five-day cycle: a count of 7 gives 7 % 5 + 1 = 3. Days
    /// before 3 are checked, day 3 is checked if already claimed today or else becomes today's
    /// reward, and later days are dimmed.
    /// </summary>
    public void ProcessDailyRewards()
    {
        int rewardDayNum = Main.GetLastRewardDayNum() % 5 + 1;
        foreach (DailyRewardItem RWRD in DailyRewards)
        {
            if (RWRD.day < rewardDayNum)
            {
                RWRD.Checkmark.SetActive(true);
               
            }
            else if (RWRD.day == rewardDayNum)
            {
                if (Main.GetLastRewardMonthDay() == DateTime.Now.Day)
                {
                    RWRD.Checkmark.SetActive(true);
                }
                else
                {
                    RWRD.Checkmark.SetActive(false);
                    TodayDailyRewardItem = RWRD;
                }
            }
            else
            {
                RWRD.Checkmark.SetActive(false);
                RWRD.GetComponent<CanvasGroup>().alpha = 0.6f;
            }

            RWRD.TxtAmount.text = RWRD.amount.ToString() + " C";
            RWRD.TxtDay.text = "DAY "+RWRD.day.ToString();
        }

        // A stored day of the month equal to today's counts as claimed: the claim button is
        // disabled and the after-claim elements are shown.
        if(Main.GetLastRewardMonthDay() == DateTime.Now.Day)
        {
            ClaimRwrd.interactable = false;
            foreach(GameObject elem in ElementsToShowBeforeClaimed)
            {
                elem.SetActive(false);
            }

            foreach (GameObject elem in ElementsToShowAfterClaimed)
            {
                elem.SetActive(true);
            }
        }
        else
        {
            ClaimRwrd.interactable = true;
            foreach (GameObject elem in ElementsToShowBeforeClaimed)
            {
                elem.SetActive(true);
            }

            foreach (GameObject elem in ElementsToShowAfterClaimed)
            {
                elem.SetActive(false);
            }
        }

    }

    int GoldForDailyReward = 0;
    /// <summary>
    /// The amount is captured before the ad because the gold is paid later in
    /// Callback_RewardAd_DailyReward. Nothing happens when no reward is pending today.
    /// </summary>
    public void ClaimReward()
    {
        if(TodayDailyRewardItem == null) { return; }

        GoldForDailyReward = TodayDailyRewardItem.amount;

        UIGamePlayMain.Singleton.ShowAd("rewardedVideo", Callback_RewardAd_DailyReward);
    }

    public GameObject DailyRewardWindow;

    public void ShowDailyRewardsWindow()
    {
        DailyRewardWindow.SetActive(true);
    }

    public void HideDailyRewardsWindow()
    {
        DailyRewardWindow.SetActive(false);
    }


    /// <summary>
    /// Only a finished video pays the gold, advances the stored day count, records today and
    /// re-runs ProcessDailyRewards so the window switches to its claimed state.
    /// </summary>
    public void Callback_RewardAd_DailyReward(ShowResult result)
    {

        switch (result)
        {
            case ShowResult.Finished:
                Main.GiveGold(GoldForDailyReward);
                API_ShowNotification("You have received your DAILY REWARD, come back tomorrow to grab a more valuable one!");
                Main.SetRewardDayNum();
                Main.SetRewardMonthDay(DateTime.Now.Day);
                ProcessDailyRewards();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                API_ShowNotification("Video not available right now, try again soon!");
                break;
        }
    }


    public void ShareFeedShare()
    {
        FB.FeedShare(
     string.Empty,
     new Uri("https://itunes.apple.com/app/idYOUR_APP_ID"),
     string.Empty,
     string.Empty,
     string.Empty,
     null,
     string.Empty,
     ShareCallback
 );
    }

    /// <summary>
    /// Success needs both no cancellation and an empty error; any error that is not a cancellation
    /// reports "Error!".
    /// </summary>
    private void ShareCallback(IShareResult result)
    {
        if (!result.Cancelled && String.IsNullOrEmpty(result.Error))
        {
            API_ShowNotification("Thank you!");
        }
        else if (result.Cancelled)
        {
            API_ShowNotification("Cancelled!");
        }
        else
        {
            API_ShowNotification("Error!");
        }
  
    }

    public GameObject ImagePreviewWin;
    public RawImage ImagePreviewTex;


    /// <summary>
    /// Images without a texture are ignored. The preview shows the same texture object rather than
    /// a copy.
    /// </summary>
    public void ShowImagePreviewWindow(RawImage image)
    {
        if(image.texture == null) { return; }

        ImagePreviewWin.SetActive(true);
        ImagePreviewTex.texture = image.texture;
    }

    public void ClsoeImagePreviewWindow()
    {
        ImagePreviewWin.SetActive(false);
    }

    public void OpenInvitingFriendsDialog()
    {
        FB.AppRequest(
    "Come play this great game!",
    null,
    null,
    null,
    null,
    null,
    null,
    delegate (IAppRequestResult result)
    {
        if (result.Cancelled)
        {
            API_ShowNotification("Cancelled!");
        }
        else if (result.To != null)
        {

            // Only recipients not already recorded by FriendsDataSystem are counted and recorded,
            // so inviting the same friend again earns nothing.
            int c = 0;
            foreach (string elem in result.To)
            {
                if (FriendsDataSystem.IsInvited(elem) == false)
                {
                    FriendsDataSystem.SetInvited(elem);
                    c++;
                }
            }

            // A fifth of a gold per new invite, rounded down: 4 new friends give 0, 5 give 1 and
            // 12 give 2.
            int earnedGold = (int)(0.20 * c);

            if (earnedGold > 0)
            {
                Main.GiveGold(earnedGold);
            }

            API_ShowNotification("You invited " + c.ToString() + " new friends. You earned: " + earnedGold.ToString() + " Gold. Remember that you won't be rewarded for inviting the same friends.");
        }
        else
        {
            API_ShowNotification("No one has been invited!");
        }
    }
);
    }


    public GameObject FBInviteFriendsOfferWindow;


    public void OpenFBInviteFriendsWindow()
    {
        FBInviteFriendsOfferWindow.SetActive(true);
    }

    public void CloseFBInviteFriendsWindow()
    {
        FBInviteFriendsOfferWindow.SetActive(false);
    }

    public GameObject Window_GameRating;
    bool allowRating = false;

    public RawImage[] RatingStars;

    /// <summary>
    /// Resets every star to the dim color before a rating is shown or redrawn.
    /// </summary>
    void FadeRatingStars()
    {
        for(int i=0;i< RatingStars.Length;i++)
        {
            RatingStars[i].color = new Color(0.47843137f, 0.41568628f, 0.25490198f, 1f);
        }
    }

    /// <summary>
    /// starId counts from 1: a value of 3 lights the first three stars, at indices 0 to 2, and then
    /// records the rating.
    /// </summary>
    public void Rating_OnPointerDownOnStar(int starId)
    {
        FadeRatingStars();

        for(int k  = 1;k<=starId;k++)
        {
            RatingStars[k-1].color = new Color(1f, 0.7254902f, 0f, 1f);
        }
        RateGame(starId);


    }


    public void ShowRatingWindow()
    {
        FadeRatingStars();
        Window_GameRating.SetActive(true);
    }

    /// <summary>
    /// Only four or five stars lead to the store page. The window closes half a second later so the
    /// lit stars stay visible briefly.
    /// </summary>
    public void RateGame(int stars)
    {
        allowRating = false;
        if (stars >= 4)
        {
            //rate at store
            allowRating = true;
        }

        Invoke("CloseRatingWindow", 0.5f);

    }

    public void HideRatingWindow()
    {
        Window_GameRating.SetActive(false);
    }
    /// <summary>
    /// Storing the current app version stops DecideToShowRaitingWindow from offering the prompt
    /// again until the version changes.
    /// </summary>
    public void CloseRatingWindow()
    {
        if (allowRating == true)
        {
            Application.OpenURL("market://details?id=com.ralmedor.raftsimulator");
        }

        HideRatingWindow();

        API_ShowNotification("Thank you for your feedback!");

        PlayerPrefs.SetString("rated_ver",Application.version);
    }
    public void DecideToShowRaitingWindow()
    {
        string rt_ver = PlayerPrefs.GetString("rated_ver");
        string currentVer = Application.version;

        if (rt_ver != currentVer)
        {
            // Random.Range with ints excludes the upper bound, so this passes 3 times in 100 on
            // average, and only for players holding at least one gold.
            if (UnityEngine.Random.Range(0, 100) < 3)
            {
                if(DataSystem.API_GetGold() >= 1)
                {
                    ShowRatingWindow();
                }
            }
        }
    }

    public void OnSleepingTimeSliderChanged(float frac)
    {
        // The slider fraction maps to 1 to 24 hours: 0 gives 1, 0.5 gives 12, 1 gives 24.
        sleepingTime = 1 + (int)(23f * frac);

        SleepingTxtTime.text = sleepingTime.ToString()+" h";
        SleepingTxtPriceGold.text = "-"+sleepingTime.ToString() + " Gold";
    }

    /// <summary>
    /// Resets the slider and updates the labels directly so they show the minimum of 1 hour.
    /// </summary>
    public void ShowSleepingWindow()
    {
        SleepingWindow.SetActive(true);
        SleepingTimeSlider.value = 0;

        OnSleepingTimeSliderChanged(0);
    }

    public void HideSleepingWindow()
    {
        SleepingWindow.SetActive(false);
    }

    public void StartSleeping()
    {
        // The time of day drops its fraction before the hours are added and wraps at 24: 22.7 plus
        // 5 hours gives 27 % 24 = 3. Health rises by the number of hours slept.
        CoreGameplay.Singleton.timeofdaymanager.timeline = ((int)CoreGameplay.Singleton.timeofdaymanager.timeline + sleepingTime) % 24;
        API_ShowNotification("You slept for "+sleepingTime+" hours.");
        HideSleepingWindow();
        PlayerLifeFunctionsSystem.Singleton.addHealth(sleepingTime);

        ScoreSystem.ReportFinishedAchievment(GameAchievment.GoToSleep);
    }

    public GameObject CredtisWindow;

    public GameObject CredtisBtn;

    public void CREDITS_ShowCreditWindow()
    {
        CredtisWindow.SetActive(true);
    }

    public void CREDITS_HideCreditsWindow()
    {
        CredtisWindow.SetActive(false);
    }



    public StreamableImage[] streamableImagesToFetch;

    public GameObject PremiumMapWindow;

    public void ShowPremiumMapsWindow()
    {
        PremiumMapWindow.SetActive(true);


        foreach(StreamableImage elem in streamableImagesToFetch)
        {
            elem.OnShow();
        }
    }

    public void HidePremiumMapsWindow()
    {
        PremiumMapWindow.SetActive(false);
    }

    /// <summary>
    /// Shares lastRewardedAdTime with the free-gold ad, so sleeping through an ad also starts the
    /// free-gold cooldown.
    /// </summary>
    public void RewardAd_Callback_Sleeping(ShowResult result)
    {
        lastRewardedAdTime = Time.realtimeSinceStartup;
        switch (result)
        {
            case ShowResult.Finished:
                StartSleeping();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                API_ShowNotification("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
                break;
        }
    }

    /// <summary>
    /// Method 0 pays the hours in gold and sleeps only if the gold could be taken, method 1 sleeps
    /// after a finished rewarded ad, and any other value does nothing.
    /// </summary>
    public void RequestSleep(int paymentMethod)
    {
        if (paymentMethod == 0)
        {
            if (Main.TryTakeGold(sleepingTime) == true)
            {
                StartSleeping();
            }
        }else if(paymentMethod == 1)
        {
            UIGamePlayMain.Singleton.ShowAd("rewardedVideo", RewardAd_Callback_Sleeping, false);
        }



    }


    public void BuyBuyableMap()
    {
    }

    public GameObject ItemEditingRotButton;
    /// <summary>
    /// Broadcasts the total hold time that Update gathered while the button was down.
    /// </summary>
    public void Clicked_RotateItemUp()
    {
        bRotateHeld = false;
        CoreGameplay.Singleton.SendToAll_OnRotateEnd(time_total_rotate);
    }

    /// <summary>
    /// A press rotates once straight away, then Update keeps counting the hold time for the
    /// OnRotateHeld broadcasts.
    /// </summary>
    public void Clicked_RotateItemDown()
    {
        bRotateHeld = true;
        time_total_rotate = 0;
        ClickedRotateBuildable();
    }

    /// <summary>
    /// Rotation only applies while the hammer is the active item.
    /// </summary>
    public void ClickedRotateBuildable()
    {
        if (PlayerSystem.Singleton.getActiveItem() == ItemType.Hammer)
        {
            BuildSystem.Singleton.selectedNextRotation();
        }
    }
}
