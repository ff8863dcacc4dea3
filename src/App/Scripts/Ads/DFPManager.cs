using System.Collections.Generic;
using UnityEngine;

public class DFPManager : MonoBehaviour
{
    public static DFPManager Instance;

    public string GameName = "ActionNews";

    public DFPConfiguration Config = new DFPConfiguration
    {
        Version = 1,
        MaxInstalledApps = DFPConfiguration.UNLIMITED_APPS,
        GameConfigs = new List<DFPGameConfiguration>
        {
            new DFPGameConfiguration
            {
                GameName = "ActionNews",
                PropertyName = "breakingnews",
                SchemeName = "breakingnews",
                AdUnitId = "/0000000/App/ActionNews",
                Promo = "ActionNews",
                PackageName = "com.example.game",
                TimesPlayedThresholds = new List<int> { 5, 20 },
                TimeSpentThresholds = new List<int> { 30, 120 },
                MoneySpentThresholds = new List<int> { 1, 10 }
            }
        }
    };

    void Awake()
    {
        Instance = this;
        // queued until the module is initialized in Start
        DFP.Instance.RequestBanner();
    }

    void Start()
    {
        DFP.Instance.Initialize(new DFPGameConfiguration(Config.GetGameConfigByName(GameName)));
    }
}
