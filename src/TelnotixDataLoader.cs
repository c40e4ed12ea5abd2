/*
 * Sets up remote game settings. Load builds a JSON object of defaults, passes it to GameOps.Init
 * with the version string, and then subscribes OnConfigLoad. That handler unsubscribes itself and
 * stores the config it receives, which the config property exposes. The property returns null
 * until the handler has run, and because the handler is removed after its first call, a
 * subscription stores at most one config.
 */
using Boomlagoon.JSON;
using UnityEngine;

public class TelnotixDataLoader
{
	private static JSONObject _config;

	private static string version = "1.0.1";

	public static JSONObject config => _config;

	public static void Load()
	{
		JSONObject config = CreateConfig();
		GameOps.Init("YOUR_GAMEOPS_APP_ID", version, config, new JSONObject());
		GameOps.onConfigLoad += OnConfigLoad;
	}

	private static void OnConfigLoad(JSONObject config)
	{
		// Removing the handler here keeps a later onConfigLoad event from overwriting the stored
		// config.
		GameOps.onConfigLoad -= OnConfigLoad;
		_config = config;
	}

	private static JSONObject CreateConfig()
	{
		// Every value is added as a double, so whole counts such as stage numbers sit beside
		// prices such as 4.99.
		JSONObject config = new JSONObject();
		config.Add("npc_cooldown_minutes_1", 30.0);
		config.Add("npc_cooldown_minutes_2", 45.0);
		config.Add("npc_unlocking_stage_1", 3.0);
		config.Add("npc_unlocking_stage_2", 5.0);
		config.Add("npc_skip_gold_base", 750.0);
		config.Add("npc_skip_gold_increment", 750.0);
		config.Add("npc_skip_gold_limit", 21000.0);
		config.Add("second_chance_hp", 5.0);
		config.Add("free_iap_cooldown_hours", 24.0);
		config.Add("free_item_qty", 1.0);
		config.Add("free_gold_modifier", 2.0);
		config.Add("gold_pack_value_1", 50000.0);
		config.Add("gold_pack_value_2", 125000.0);
		config.Add("gold_pack_value_3", 300000.0);
		config.Add("item_price_1", 10000.0);
		config.Add("item_price_2", 15000.0);
		config.Add("item_price_3", 20000.0);
		config.Add("gold_pack_price_1", 4.99);
		config.Add("gold_pack_price_2", 9.99);
		config.Add("gold_pack_price_3", 19.99);
		// Rewards grow by about 23% per stage, for example 100, 123 and 151 (each roughly ×1.23),
		// up to 40000 at stage 30.
		config.Add("stage_reward_1", 100.0);
		config.Add("stage_reward_2", 123.0);
		config.Add("stage_reward_3", 151.0);
		config.Add("stage_reward_4", 185.0);
		config.Add("stage_reward_5", 227.0);
		config.Add("stage_reward_6", 279.0);
		config.Add("stage_reward_7", 343.0);
		config.Add("stage_reward_8", 421.0);
		config.Add("stage_reward_9", 517.0);
		config.Add("stage_reward_10", 635.0);
		config.Add("stage_reward_11", 781.0);
		config.Add("stage_reward_12", 960.0);
		config.Add("stage_reward_13", 1180.0);
		config.Add("stage_reward_14", 1451.0);
		config.Add("stage_reward_15", 1768.0);
		config.Add("stage_reward_16", 2194.0);
		config.Add("stage_reward_17", 2698.0);
		config.Add("stage_reward_18", 3318.0);
		config.Add("stage_reward_19", 4081.0);
		config.Add("stage_reward_20", 5019.0);
		config.Add("stage_reward_21", 6173.0);
		config.Add("stage_reward_22", 7592.0);
		config.Add("stage_reward_23", 9338.0);
		config.Add("stage_reward_24", 11485.0);
		config.Add("stage_reward_25", 14126.0);
		config.Add("stage_reward_26", 17374.0);
		config.Add("stage_reward_27", 21370.0);
		config.Add("stage_reward_28", 26285.0);
		config.Add("stage_reward_29", 32330.0);
		config.Add("stage_reward_30", 40000.0);
		config.Add("stage_reward_31", 30000.0);
		config.Add("video_ads_frequency_minutes", 5.0);
		config.Add("interstitial_ads_frequency_minutes", 5.0);
		// Logs the full default set before it is handed to GameOps.Init.
		Debug.Log(config);
		return config;
	}
}
