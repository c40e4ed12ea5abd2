/*
 * Runs the game's one-time startup when the first Loader wakes. It reuses or creates a persistent
 * player id, loads or creates save data and writes it back, and caches camera metrics. It then
 * loads each static data table, caches the hero and blood sound effects, and starts the ads,
 * analytics and purchase services. The analytics launch needs the player id set earlier in the
 * same call.
 */
using Heyzap;
using OmniataSDK;
using UnityEngine;

public class Loader : MonoBehaviour
{
    private static string uid;

    [SerializeField]
    private GameObject audioPrefab;

    [SerializeField]
    private GameObject omniataPrefab;

    private void Awake()
    {
        // The flag is static, so a later Loader (for example after a scene reload) returns here
        // without repeating setup.
        if (initialized == true)
        {
            return;
        }
        initialized = true;

        // An empty string means no id has been stored yet, so a new one is generated and saved.
        if (PlayerPrefsX.GetString("uid") != string.Empty)
        {
            uid = PlayerPrefsX.GetString("uid");
        }
        else
        {
            uid = GenerateUID();
            PlayerPrefsX.SetString("uid", uid);
        }

        Application.targetFrameRate = 60;
        Instantiate(audioPrefab);
        TelnotixDataLoader.Load();

        if (!Data.HasSavedData())
        {
            Data.New();
        }
        else
        {
            Data.Load();
        }
        // Save runs on both paths, so a brand-new game is written to storage at once.
        Data.Save();

        // This must run before any code reads MainCamera values, which stay zero until then.
        MainCamera.Initialize();
        UpgradeTree.LoadData();
        HeroStatus.LoadData();
        EnemyStatus.LoadData();
        RefugeeStatus.LoadData();
        Ability.LoadData();
        Stage.LoadData();
        Achievement.LoadData();
        Item.LoadData();
        GoldPack.LoadData();
        Dialog.LoadData();

        LWFLoader.SetLoader();

        // With i from 0 to 2 this caches shot 0–2, reload 0–2 and blood 1–3.
        for (int i = 0; i < 3; i++)
        {
            Audio.CacheSfx("sfx hero shot " + i);
            Audio.CacheSfx("sfx hero reload " + i);
            Audio.CacheSfx("sfx blood " + (i + 1));
        }

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

        // The analytics object is kept across scene loads and exists before appDidLaunch is
        // called.
        DontDestroyOnLoad(Instantiate(omniataPrefab));
        const string omniataId = "YOUR_OMNIATA_API_KEY";
        Omniata.Instance.appDidLaunch(omniataId, uid, "telnotix", OmniataSDK.Omniata.LogLevel.Debug);

        IAPManager.Initialize();
    }

    private static string GenerateUID()
    {
        string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        string str = string.Empty;

        // Builds a 40-letter id from upper- and lower-case letters.
        for (int i = 0; i < 40; i++)
        {
            str += chars[Random.GetInteger(0, chars.Length - 1)];
        }

        Debug.Log(str);

        return str;
    }

    private static bool initialized = false;
}
