/*
 * Holds saved game progress and the current session state, storing coins, the highest unlocked
 * level and character choices in PlayerPrefs through four int properties. Start keeps a single
 * surviving instance, loads the saved coin total into currentCoin and registers handlers, so all
 * later work arrives as EventManager events. SelectLevel sets the coin reward range and loads the
 * level scene. AddCoin draws a reward from that range, saves it and announces it. WinRound
 * advances the level and raises the unlock record.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance = null;


    public int DataCoinTotal
    {
        get
        {
            // A missing key is written as 0 on first read, so a fresh install reports 0 and the
            // key exists from then on.
            if (!PlayerPrefs.HasKey("CoinTotal"))
            {
                PlayerPrefs.SetInt("CoinTotal", 0);
            }

            return PlayerPrefs.GetInt("CoinTotal");
        }
        set
        {
            PlayerPrefs.SetInt("CoinTotal", value);
        }
    }

    public int DataLevelUnlock
    {
        get
        {
            if (!PlayerPrefs.HasKey("LevelUnlock"))
            {
                PlayerPrefs.SetInt("LevelUnlock", 0);
            }

            return PlayerPrefs.GetInt("LevelUnlock");
        }
        set
        {
            PlayerPrefs.SetInt("LevelUnlock", value);
        }
    }


    public int DataCharacterUnlock
    {
        get
        {
            if (!PlayerPrefs.HasKey("CharacterUnlock"))
            {
                PlayerPrefs.SetInt("CharacterUnlock", 0);
            }

            return PlayerPrefs.GetInt("CharacterUnlock");
        }
        set
        {
            PlayerPrefs.SetInt("CharacterUnlock", value);
        }
    }


    public int DataCharacterCurrent
    {
        get
        {
            if (!PlayerPrefs.HasKey("CharacterCurrent"))
            {
                PlayerPrefs.SetInt("CharacterCurrent", 0);
            }

            return PlayerPrefs.GetInt("CharacterCurrent");
        }
        set
        {
            PlayerPrefs.SetInt("CharacterCurrent", value);
        }
    }


    /// <summary>
    /// Handlers in this class write every change back to the CoinTotal key.
    /// </summary>
    [HideInInspector] public int currentCoin;
    [HideInInspector] public int currentLevel;

    private int maxCoin;
    private int minCoin;
    private int baseCoin = 25;

    private void Start()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        currentCoin = DataCoinTotal;

        EventRegister();
    }
    private void EventRegister()
    {
        EventManager.Register(EventID.AddCoin, parameter =>
        {
            AddCoin();
        });


        EventManager.Register(EventID.WinRound, parameter =>
        {
            WinRound();
        });

        EventManager.Register(EventID.LoadShopReceive, parameter =>
        {
            LoadShopReceive();
        });

        EventManager.Register(EventID.LoadLevelReceive, parameter =>
        {
            LoadLevelReceive();
        });

        EventManager.Register(EventID.MinusCoin, parameter =>
        {
            MinusCoin((int)parameter);
        });

        EventManager.Register(EventID.LoadSelectReceive, parameter =>
        {
            LoadSelectReceive();
        });

        EventManager.Register(EventID.SelectLevel, parameter =>
        {
            SelectLevel((int)parameter);
        });

        EventManager.Register(EventID.BuyCharacter, parameter =>
        {
            BuyCharacter((int)parameter);
        });

        EventManager.Register(EventID.SelectCharacter, parameter =>
        {
            SelectCharacter((int)parameter);
        });
    }

    private void SelectCharacter(int index)
    {
        DataCharacterCurrent = index;
       
    }


    private void BuyCharacter(int index)
    {
        // Only the given index is stored, and it replaces any earlier value.
        DataCharacterUnlock = index;
    }


    public void MinusCoin(int amount)
    {
        currentCoin -= amount;
        DataCoinTotal = currentCoin;

    }
    private void AddCoin()
    {
        // Random.Range with ints excludes the max, so the reward runs from minCoin up to maxCoin -
        // 1.
        currentCoin += UnityEngine.Random.Range(minCoin, maxCoin);
        DataCoinTotal = currentCoin;
        EventManager.Trigger(EventID.UpdateCoinText, currentCoin);
    }

    private void SelectLevel(int level)
    {
        
        currentLevel = level;
        // Integer division pairs the levels: level 3 gives (1 + 1) * 25 = 50, so rewards run 50 to
        // 74, and level 2 shares that range.
        minCoin = (currentLevel / 2 + 1) * baseCoin;
        maxCoin = minCoin + baseCoin;
        Application.LoadLevel((int)Scenes.Level);
    }


    private void WinRound()
    {
        // Levels run 0 to 29, and winning level 29 wraps back to 0.
        if (currentLevel + 1 <= 29)
        {
            currentLevel++;
        }
        else
        {
            currentLevel = 0;
        }

        // The unlock record only rises, so replaying an earlier level never lowers it.
        if (currentLevel > DataLevelUnlock)
        {
            DataLevelUnlock = currentLevel;

        }
    }

    private void LoadShopReceive()
    {
        // The payload is this instance itself rather than a value.
        EventManager.Trigger(EventID.LoadShop, this);
    }

    private void LoadSelectReceive()
    {
        EventManager.Trigger(EventID.LoadSelect, DataLevelUnlock);
    }

    private void LoadLevelReceive()
    {
        EventManager.Trigger(EventID.LoadLevel, this);
    }
}
