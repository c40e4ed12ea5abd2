using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using Boomlagoon.JSON;


public class GameOps : MonoBehaviour {

	public delegate void reportEventCallback(WWW www);
	public delegate void fbCallback();
	public delegate void fbCallbackWithObj(object result);

	public delegate void onConfigLoadEvent(JSONObject config);
	public static event onConfigLoadEvent onConfigLoad;


	private const string apiURLPrefixDefault="https://tools.gameops.example/";
	private static string apiURLPrefix { get { return Environment.GetEnvironmentVariable("GAMEOPS_URL") ?? apiURLPrefixDefault; } }
	private const string gameOpsVersion = "0.6.5";
	private const string apiEventsLocation = "v2/events/";
	private const string apiTokensLocation = "v1/game_data/";
	private const string apiConfigLocation = "v1/config/";
	private const string apiSetUserEmailLocation = "v1/user_email_set/";
	private const string apiScoresLocation = "v1/scores/";
	private const int gameTimeUpdateFreq = 5;
	
	public enum GameOpsStatus{UNINITIALIZED, INITIALIZING, INITIALIZED, QUITTING };
	private GameOpsStatus _status = GameOpsStatus.UNINITIALIZED;
	
	private static GameOps _instance = null;
	private static GameOps Instance{
		get{
			if (_instance == null) {
				GameObject gameObject = new GameObject("GameOps");
				_instance = gameObject.AddComponent<GameOps>();
				GameObject.DontDestroyOnLoad(_instance);
				Type usingEventManager = Type.GetType ("GameOpsExtras.EventManager, Assembly-CSharp");
				if (usingEventManager != null) {
					_instance.gameObject.AddComponent(usingEventManager);
				}
			}
			return _instance;
		}
	}

	private GameOps(){ }

	
	// game passed params
	private string _domain;
	private string _gameVersion;
	
	// privates
	private string _userId;
	private string _sessionId;
	private string _experimentId;
	private string _alternativeId;
	private string _platform;
	private string _fbId;
	private bool _partialData;
	private List<int> _levelsNumbers = new List<int>();
	private List<double> _movesDuration = new List<double>();
	private Dictionary<string, double[]> _timers = new Dictionary<string, double[]>();
	private int _lastLevelNumber;
	private int _levelsWon;
	private int _unsentEventsIndex;
	private int _elapsedGameTimeAtInit;
	private bool _firstSession;
	private bool _isDebugMode;
	private List<Action> _deferredReportEvents = null;
	private JSONObject _gameConfig;
	public JSONObject GameConfig { get{ return _gameConfig; } }

	private JSONObject _gameOpsData; // internal game ops data which is stored in PlayerPrefs
	private JSONObject _appsflyerConversionData = new JSONObject();
	private JSONObject _customStaticParams = new JSONObject();
	private JSONObject _gameStateGameOpsData; // game ops data which is sent to server as part of game state
	private static System.Random _random = new System.Random(Environment.TickCount);
	
	private const int MAX_SAVED_EVENTS_PER_INDEX = 10;
	private const int MAX_SAVED_EVENTS_INDEX = 99;
	
	/**** Game ops API methods ****/
	
	public static GameOpsStatus Status { get { return Instance._status; } }
	
	public static void Init(string domain, string gameVersion, JSONObject defaultConfig, JSONObject gameState){
		if (Instance._status == GameOpsStatus.UNINITIALIZED) {
			Instance.init (domain, gameVersion, defaultConfig, gameState);
		}
	}
	
	public static void Init(string domain, string gameVersion, string defaultConfig, string gameState){
		if (Instance._status == GameOpsStatus.UNINITIALIZED) {
			Instance.init (domain, gameVersion, defaultConfig, gameState);
		}
	}
	
	public static void ReportEvent(string eventType, params object[] list){
		Instance.reportEvent (eventType, list);
	}
	
	public static void SessionEnd(params object[] list){
		Instance.sessionEnd (list);
	}



	// LevelNumber is the last level.
	public static void SetLastLevelNumber(int lastLevelNumber){
		Instance.setLastLevelNumber (lastLevelNumber);
	}
	
	
	public static void SetFbId(string fbId){
		Instance.setFbId (fbId);
	}
	
	public static void SetUserEmail(string email){
		Instance.callSetUserEmail (email);
	}
	
	public delegate void saveGameStateCallback(string token);
	public static void SaveGameState(string gameStateJSON, string key=null, saveGameStateCallback callback=null, int usesNum=1, int expiryDays=7){
		Instance.callSaveGameState (gameStateJSON, key, callback, usesNum, expiryDays);
	}
	
	public static void SaveGameState(JSONObject gameStateJSON, string key=null, saveGameStateCallback callback=null, int usesNum=1, int expiryDays=7){
		Instance.callSaveGameState (gameStateJSON.ToString(), key, callback, usesNum, expiryDays);
	}
	
	public delegate string gameStateResolveConflict(string localGameState, string serverGameState);
	public delegate void loadGameStateCallback(string gameState);
	
	// onConflict is called in case we're loading a game state that's not from our userId (e.g. loading a state from a previous instllation or FB transition)
	// onConflict recieves both states as JSON strings and it can return a new game state as part of conflict resolution
	public static void LoadGameState(string key,  loadGameStateCallback callback, string localGameState=null, gameStateResolveConflict onConflict=null){
		Instance.callLoadGameState (key, callback, localGameState, onConflict);
	}
	
	public static void LoadGameState( string key,  loadGameStateCallback callback, JSONObject localGameState=null, gameStateResolveConflict onConflict=null){
		Instance.callLoadGameState (key, callback, localGameState != null ? localGameState.ToString() : null, onConflict);
	}
	
	
	public delegate void getScoresCallback(List<KeyValuePair<string, int>> scores);
	
	public static void GetScores(string board_id, List<string> user_ids, getScoresCallback callback){
		Instance.callGetScores (board_id, user_ids, callback);
	}

	// default board_type is 'max'
	public static void ReportScore(string board_id, int score, string user_id, string board_type = "max"){
		Instance.callReportScore (board_id, score, user_id, board_type);
	}

	public static void LevelStarted(int levelNumber, params object[] list){
		Instance.levelStarted (levelNumber, list);
	}
	
	public static void LevelEnded(int levelNumber, bool won, params object[] list){
		Instance.levelEnded (levelNumber, won, list);
	}
	
	public static void StartMove(int moveIndex){
		Instance.startMove (moveIndex);
	}
	
	public static void EndMove(int moveIndex){
		Instance.endMove (moveIndex);
	}
	
	public static void AddEventsCustomStaticParam(string key, string value){
		Instance.addEventsCustomStaticParam (key, value);
	}
	
	public static void ItemPurchased(string itemName, double amount, double price, string currency, string receipt, string signature, params object[] list){
		Instance.itemPurchased (itemName, amount, price, currency, receipt, signature, list);
	}
	
	
	
	/**** Integration api ****/
	
	public static void FBLogin(string permissions=""){
		Instance.fbLogin (permissions);
	}

	public static void FBLogout(){
		Instance.fblogout();
	}
	
	public static void ReportAppsFlyerEvent(string eventName, string eventValue){
		Instance.reportAppsFlyerEvent(eventName, eventValue);
	}
	
	public static void ShowInterstitial()
	{
		#if (UNITY_ANDROID || UNITY_IPHONE)
		Type usingChartboost =  Type.GetType ("Chartboost.CBBinding, Assembly-CSharp-firstpass");
		if (usingChartboost != null) {
			System.Reflection.MethodInfo CBBindingShowInterstitial = usingChartboost.GetMethod("showInterstitial");
			CBBindingShowInterstitial.Invoke(null, new object[]{ null });
			Instance.debugMethodCalled("chartboost_show_interstitial");
		}
		#endif
	}


	public static void OnAppsflyerConversionDataReceived(string data) {
		print ("OnAppsflyerConversionDataReceived");
		_instance.onAppsflyerConversionDataReceived(data);
	}

	public static string GenerateRandomString(int strlen)
	{
		var chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

		string gid = string.Empty;
		for (int i = 0; i < strlen; ++i)
		{
			gid += chars[_random.Next(chars.Length)];
		}

		return gid;
	}


	/**** Privates ****/
	
	void init(string domain, string gameVersion, string defaultConfig, string gameState){
		init (domain, gameVersion, JSONObject.Parse (defaultConfig), JSONObject.Parse (gameState));
	}
	
	void init(string domain, string gameVersion, JSONObject defaultConfig, JSONObject gameState ) {
		_status = GameOpsStatus.INITIALIZING;
		
		_deferredReportEvents = new List<Action>();

		_domain = domain;
		_gameVersion = gameVersion;
		
		startTimer("session");
		_levelsWon = 0;



		switch (Application.platform) {
		case RuntimePlatform.Android:
			_platform = "Android";
			break;
		case RuntimePlatform.IPhonePlayer:
			_platform = "iOS";
			break;
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.OSXWebPlayer:
			_platform = "web";
			break;
		default:
			_platform = "other";
			break;
		}	


		if (PlayerPrefs.HasKey ("GameOps")){
			_gameOpsData = JSONObject.Parse( PlayerPrefs.GetString("GameOps") );
		}else{
			_gameOpsData = new JSONObject();
		}
		
		if (PlayerPrefs.HasKey("GameOps-UnsentEventsIndex")){
			_unsentEventsIndex = PlayerPrefs.GetInt("GameOps-UnsentEventsIndex");
		}
		
		
		if (PlayerPrefs.HasKey("GameOps-UnsentEventsPartialData")){
			_partialData = true;
		}
		
		_sessionId = GenerateRandomString (20);

		if (PlayerPrefs.HasKey ("GameOps-GameState")){
			_gameStateGameOpsData = JSONObject.Parse( PlayerPrefs.GetString("GameOps-GameState") );
		}else{
			_gameStateGameOpsData = new JSONObject();
		}	
		
		
		if (_gameOpsData["userId"] != null) { _userId = _gameOpsData["userId"].Str; }
		if (_gameOpsData["originalVersion"] == null) { _gameOpsData["originalVersion"] = _gameVersion; }
		

		if ( PlayerPrefs.HasKey("GameOps-ElapsedPlayTime") ){
			_elapsedGameTimeAtInit = PlayerPrefs.GetInt("GameOps-ElapsedPlayTime");
		}else{
			PlayerPrefs.SetInt("GameOps-ElapsedPlayTime", 0);
			_elapsedGameTimeAtInit = 0;
		}

		if ( _gameOpsData["gameConfig"] != null && (_gameOpsData["gameConfigForVersion"]==null || _gameOpsData["gameConfigForVersion"].Str == _gameVersion) ){
			_gameConfig = _gameOpsData["gameConfig"].Obj;
			log ("local game config found:" + _gameConfig.ToString());
		} else {
			if (_gameOpsData["gameConfig"] == null){
				log ("No local game config found, using supplied default config");
			} else {
				log ("Local game config found but for another game version, using supplied default config");
			}
			_gameOpsData.Add("gameConfig", defaultConfig); // this config remains until loadGameConfig response arrives.
			_gameConfig = defaultConfig;
		}

		if (_gameOpsData.ContainsKey("experimentId")) { _experimentId = _gameOpsData["experimentId"].Str; }
		if (_gameOpsData.ContainsKey("alternativeId")) { _alternativeId = _gameOpsData["alternativeId"].Str; }

		_gameStateGameOpsData.Add("elapsed_game_time", (double)PlayerPrefs.GetInt("GameOps-ElapsedPlayTime"));
		
		if ( ! _gameOpsData.ContainsKey("installDate")){
			_gameOpsData.Add("installDate", Math.Round(getTimestamp()/1000).ToString());
			_firstSession = true;
			reportEvent("first_run");
		}
		_gameStateGameOpsData.Add("install_date", _gameOpsData["installDate"].Str);
		
		// if there's a saved session end event from last time, we report it now and erase it.
		if (PlayerPrefs.HasKey ("GameOps-SessionEndEvent")){
			JSONArray recoveredEvent = JSONArray.Parse( "[" + PlayerPrefs.GetString("GameOps-SessionEndEvent") + "]" );
			if (recoveredEvent != null) {
				reportEvents( recoveredEvent );
			}
			PlayerPrefs.DeleteKey ("GameOps-SessionEndEvent");
		}
		
		reportEvent ("session_start");
		gameState.Add ("game_ops_data", _gameStateGameOpsData);
		
		persistData ();
		
		StartCoroutine(loadGameConfig(gameState.ToString()));
	}
	
	IEnumerator  loadGameConfig(string gameStateJSON){
		
		WWWForm request = new WWWForm();
		
		request.AddField("domain", _domain);
		request.AddField("game_state", gameStateJSON);
		request.AddField("game_ops_version", gameOpsVersion);
		request.AddField("game_version",_gameVersion);
		request.AddField("platform_name", _platform);
		request.AddField("compress", "lzf");
	
		
		
		if (_userId != null) { request.AddField("user_id", _userId); }
		if (_gameOpsData.ContainsKey("userEmail")){ request.AddField("user_email", _gameOpsData["userEmail"].Str); }
		if (_gameOpsData.ContainsKey("configMd5")){ request.AddField("config_md5", _gameOpsData["configMd5"].Str); }
		if (_experimentId != null) { request.AddField("experiment_id", _experimentId); }
		if (_alternativeId != null) { request.AddField("alternative_id", _alternativeId); }
		
		
		WWW w = new WWW(apiURLPrefix+apiConfigLocation, request );
		yield return w;

		if (w.error == null)
		{
			string resultString = w.text;
			JSONObject res = JSONObject.Parse( resultString );
			if (res.ContainsKey ("compressed")) {
				log ("decompressing config with lzf");
				resultString = Encoding.UTF8.GetString(
					CLZF.Decompress(
						Convert.FromBase64String(res["data"].Str)));
				res = JSONObject.Parse( resultString );
			}
			log(" Config successfuly loaded: " + resultString);
			if (res.ContainsKey("error_msg")){ // if this is the case, status will be UNINITIALIZED not INITIALIZED
				error ("Error caught:" + res["error_msg"].Str);
			}
			
			if (res.ContainsKey("user_id")){
				_gameOpsData.Add("userId",res["user_id"].Str );
				_userId = _gameOpsData["userId"].Str;
			}
			
			if (res.ContainsKey ("is_debug_mode")){
				_isDebugMode = res ["is_debug_mode"].Boolean; 
			}
			
			if (res.ContainsKey("experiment_id")){
				_experimentId = res["experiment_id"].Number.ToString();
				_gameOpsData.Add ("experimentId",_experimentId);
			}else{
				_experimentId = null;
				_gameOpsData.Remove ("experimentId");
			}
			
			if (res.ContainsKey("alternative_id")){
				_alternativeId = res["alternative_id"].Number.ToString();
				_gameOpsData.Add ("alternativeId",_alternativeId);
			}else{
				_alternativeId = null;
				_gameOpsData.Remove ("alternativeId");
			}
			
			if (res.ContainsKey("install_date")){
				_gameOpsData.Add("installDate", res["install_date"].Str);
			}
			if (res.ContainsKey ("config")){
				_gameOpsData.Add ("gameConfig", res["config"].Obj);
			}
			_gameConfig = _gameOpsData.GetObject ("gameConfig");
			
			if (res.ContainsKey("config_md5")){ _gameOpsData.Add ("configMd5", res["config_md5"].Str); }
			_gameOpsData.Add ("gameConfigForVersion", _gameVersion);
			
			if (res.ContainsKey("google_public_key")){
				_gameOpsData.Add ("googlePublicKey", res["google_public_key"].Str);
			}else{
				_gameOpsData.Add ("googlePublicKey", "");
			}
			
			if (res.ContainsKey("appstore_id")){
				_gameOpsData.Add ("appstoreId", res["appstore_id"].Str);
			}else{
				_gameOpsData.Add ("appstoreId", "");
			}
			
			persistData ();
			
			_status = res.ContainsKey("error_msg") ? GameOpsStatus.UNINITIALIZED : GameOpsStatus.INITIALIZED;
			
			reportUnsentEvents();
			
			Type usingChartboost =  Type.GetType ("Chartboost.CBBinding, Assembly-CSharp-firstpass");
			if (usingChartboost != null) {
				System.Reflection.MethodInfo CBBindingInit = usingChartboost.GetMethod("init");
				debugMethodCalled("chartboost_init");
				CBBindingInit.Invoke(null, null);
			}
			
		}else{
			_status = GameOpsStatus.UNINITIALIZED;
			error ("Error loading config: " + w.error);
			if (_userId == null) { _gameOpsData.Add("userId", GenerateRandomString(12)); }
			persistData ();
			_userId = _gameOpsData["userId"].Str;
		}
		
		if (onConfigLoad != null) {
			onConfigLoad ( _gameConfig );
		}
		
		log ("GameOps init done");
		log ("Executing "+_deferredReportEvents.Count+" deferred event report calls");
		foreach (Action deferredCall in _deferredReportEvents) {
			deferredCall();
		}
		_deferredReportEvents.Clear();
		InvokeRepeating("callSessionEnd", 2, 10);


		Type usingInAppPurchase =  Type.GetType ("GameOpsExtras.InAppPurchase");
		if (usingInAppPurchase != null) {
			System.Reflection.MethodInfo Init = usingInAppPurchase.GetMethod("Init");
			Init.Invoke(null, new object[]{_gameOpsData.ContainsKey("googlePublicKey") ? _gameOpsData["googlePublicKey"].Str : "", false});
		}
		
		Type usingFB =  Type.GetType ("FB");
		if (usingFB != null) {
			System.Reflection.MethodInfo FBInit = usingFB.GetMethod("Init", new Type[]{
				Type.GetType ("Facebook.InitDelegate, IFacebook"),
				Type.GetType ("Facebook.HideUnityDelegate, IFacebook"),
				typeof(string)
			});
			Type delType = Type.GetType ("Facebook.InitDelegate, IFacebook");
			System.Reflection.MethodInfo delMethod = typeof(GameOps).GetMethod("onFBInitComplete", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance );
			Delegate del = Delegate.CreateDelegate(delType, this, delMethod);
			if (FBInit != null) {
				FBInit.Invoke (null, new object[]{del, null, null});
				debugMethodCalled("facebook_init");
			} else {
				error ("Can't find FB.Init");
			}
		}

		Type usingAdvertisingId =  Type.GetType ("GameOpsExtras.AdvertisingId");
		if (usingAdvertisingId != null) {
			System.Reflection.MethodInfo GetAdvertisingId = usingAdvertisingId.GetMethod("GetAdvertisingId");
			GetAdvertisingId.Invoke(null, null);
		}


		Type usingHeyzapAds =  Type.GetType ("Heyzap.HeyzapAds, Assembly-CSharp-firstpass");
		if (usingHeyzapAds != null) {
			System.Reflection.MethodInfo heyzapAdsStart = usingHeyzapAds.GetMethod("Start", new Type[]{typeof(string), typeof(int)});
			heyzapAdsStart.Invoke(null, new System.Object[]{"YOUR_HEYZAP_PUBLISHER_ID", usingHeyzapAds.GetField("FLAG_NO_OPTIONS").GetValue(null)});

			string[] heyzapAds = {"HZInterstitialAd", "HZVideoAd", "HZIncentivizedAd"};
			foreach (string heyzapAdName in heyzapAds) {
				Type hzAd =  Type.GetType ("Heyzap."+heyzapAdName+", Assembly-CSharp-firstpass");
				Type hzAdListener = hzAd.GetNestedType("AdDisplayListener");
				System.Reflection.MethodInfo heyzapAdSetListener = hzAd.GetMethod("SetDisplayListener", new Type[]{hzAdListener});
				Delegate cb = Delegate.CreateDelegate(hzAdListener, this, typeof(GameOps).GetMethod(heyzapAdName+"CB", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ));
				heyzapAdSetListener.Invoke(null, new object[]{cb});
			}
		}
	}
	
	void callSaveGameState(string gameStateJSON, string key, saveGameStateCallback callback, int usesNum, int expiryDays) {
		StartCoroutine(saveGameState(gameStateJSON, key, callback, usesNum, expiryDays)); 
	}
	
	IEnumerator saveGameState(string gameStateJSON, string key, saveGameStateCallback callback, int usesNum, int expiryDays) {
		WWWForm request = new WWWForm();
		
		request.AddField("domain", _domain);
		request.AddField("game_state",gameStateJSON);
		request.AddField("user_id", _userId);
		request.AddField("expiry_days", expiryDays);
		
		if (key != null) { request.AddField("key", key); } 
		else if (_fbId != null && _fbId != string.Empty) { request.AddField("key", _fbId); } 
		else { request.AddField("uses_num", usesNum);}
		
		
		
		WWW w = new WWW(apiURLPrefix+apiTokensLocation, request);
		yield return w;
		
		if (w.error == null)
		{
			JSONObject res = JSONObject.Parse( w.text );
			if (res.ContainsKey("error_msg")){
				error ("Error caught:" + res["error_msg"].Str);
			}else{
				log ("Game state saved under key: "+res["token"].Str);
				
				string embedding_page_url = string.Empty;
				if (Application.isWebPlayer) {
					embedding_page_url = Application.absoluteURL;
				}
				reportEvent("saved_game_state", new object[]{"url", embedding_page_url});
				PlayerPrefs.SetString("GameOps-gameStateVersion", res["version"].Str);
				PlayerPrefs.Save();
				
				if (callback != null){
					callback(res["token"].Str);
				}
			}
		}else{
			error ("Error getToken: " + w.error);
		}
		
	}
	
	
	void callLoadGameState(string key, loadGameStateCallback callback, string localGameState, gameStateResolveConflict onConflict) {
		StartCoroutine(loadGameState(key, callback, localGameState, onConflict));
	}
	
	IEnumerator loadGameState(string key, loadGameStateCallback callback, string localGameState, gameStateResolveConflict onConflict) {
		if (key == null){
			if (_fbId == null){
				log ("Calling loadGameState() without a key is only possible after calling successfully logging in to FB via FBLogin()");
				yield break;
			}else{
				key = _fbId;
			}
		}
		
		log ("Fetching game state for key: " + key);
		WWW w = new WWW(apiURLPrefix+apiTokensLocation+key+"?domain="+_domain);
		
		yield return w;
		if (w.error == null) {
			log("Fetched game state: " + w.text);
			JSONObject response = JSONObject.Parse (w.text);
			string result = null;
			if ( response.ContainsKey("game_state")){
				result = response ["game_state"].Str;
				if (localGameState != null){
					if ( PlayerPrefs.GetString("GameOps-gameStateVersion") == response["version"].Str){
						result = localGameState;
					} else if (onConflict != null){
						log ("Game state conflict");
						result = onConflict( localGameState, result);
						log("conflict resolved: "+result);
					}
				}
				PlayerPrefs.SetString("GameOps-gameStateVersion",response["version"].Str);
				PlayerPrefs.Save();
			} else {
				result = localGameState;
			}
			string previous_uuid = string.Empty;
			if (response.ContainsKey("user_id")){
				previous_uuid = response["user_id"].Str;
			}
			reportEvent("load_game_state", new object[]{"previous_uuid", previous_uuid});
			callback(result);
		}else{
			error ("Error loadGameState: " + w.error);
			callback(localGameState);
		}
	}
	
	
	// This function should be called upon successful AND unaccounted for purchase
	// Examples of unaccounted for purchases: those who occurred while game was offline / crashed
	//   or when the InAppPurchase complete event is reported multiple times
	void itemPurchased(string itemName, double amount, double price, string currency, string receipt, string signature, params object[] list){
		// store in gameOpsGameState under 'purchases' (this becomes part of game State)
		JSONObject purchases;
		if (_gameStateGameOpsData.ContainsKey("purchases")){
			purchases = _gameStateGameOpsData["purchases"].Obj;
		}else{
			purchases = new JSONObject();
		}
		if ( ! purchases.ContainsKey("items_count")){ purchases["items_count"] = 0.0; }
		purchases["items_count"] = purchases["items_count"].Number + amount;
		
		_gameStateGameOpsData.Add ("purchases", purchases);
		PlayerPrefs.SetString ("GameOps-GameState", _gameStateGameOpsData.ToString());
		
		object[] both = {"item_name", itemName, "amount", amount, "price", price, "currency", currency};
		
		JSONObject auth_data = new JSONObject();
		auth_data.Add ("receipt", receipt);
		if (_platform == "Android") {
			auth_data.Add ("market", "gplay");
			auth_data.Add ("signature", signature);
			
			object[] curObj = {"auth_data", auth_data};
			both = both.Concat(curObj).ToArray();
		} else if (_platform == "iOS"){
			auth_data.Add ("market", "appstore");
			
			object[] curObj = {"auth_data", auth_data};
			both = both.Concat(curObj).ToArray();
		}
		if (list != null){ // in case we wan to add more arguments before the product name.. meh!!
			both = list.Concat (both).ToArray();
		}
		reportEvent("IAP", both);
	}
	
	void levelStarted(int levelNumber, params object[] list){
		startTimer ("level");
		_levelsNumbers.Add (levelNumber);


		JSONObject progress;
		if (_gameStateGameOpsData.ContainsKey("progress")){
			progress = _gameStateGameOpsData["progress"].Obj;
		}else{
			progress = new JSONObject();
		}
		if (! progress.ContainsKey("top_level") || progress["top_level"].Number < levelNumber){
			progress.Add("top_level", (double)levelNumber);
		}
		
		_gameStateGameOpsData.Add ("progress", progress);
		PlayerPrefs.SetString ("GameOps-GameState", _gameStateGameOpsData.ToString());
		
		object[] both = {"level", levelNumber};
		if (list != null){ // in case we wan to add more arguments before the product name.. meh!!
			both = list.Concat (both).ToArray();
		}
		
		
		reportEvent ("level_started", both);
	}

	
	void levelEnded(int levelNumber, bool won, params object[] list) {
		double duration = stopTimer ("level");
		if (duration == -1) {
			error ("levelEnded was called without a matching levelStart!");
			return;
		}
		
		if (won) {
			_levelsWon++;
		}
		
		List<object> both = new List<object>{
				"level", levelNumber, 
				"level_duration", (int)(duration / 1000), 
				"won", won.ToString().ToLower()
			};


		if (_movesDuration.Count > 0) {
			both.AddRange (new object[]{
				"moves_duration", String.Join (",", _movesDuration.ConvertAll<string> (delegate(double x) {
					return Math.Round (x / 1000, 2).ToString (System.Globalization.CultureInfo.InvariantCulture);
				}).ToArray ())
			});
			_movesDuration.Clear ();
		}
		
		if (list != null) {
			both = list.Concat(both).ToList ();
		}

		reportEvent ("level_ended", both.ToArray ());

		if (won && levelNumber == _lastLevelNumber) {
			reportEvent ("game_completion");
		}
	}
	
	// this is called periodically during game play
	void callSessionEnd() {
		sessionEnd ();
	}
	
	void sessionEnd(params object[] list) {
		double sessionDuration = sampleTimer ("session");
		
		if (sessionDuration == -1) {
			error ("sessionEnd was called without a matching sessionStart");
			return;
		}
		
		// calc levels count, won percent and numbers of levels
		int levelsCount = _levelsNumbers.Count;
		double wonPercent = 0.0;
		if (levelsCount > 0) {
			wonPercent = (double)_levelsWon / levelsCount * 100;
		}
		string levelsNumbers = string.Empty;
		foreach (int num in _levelsNumbers.Distinct().ToArray()){
			levelsNumbers += num+",";
		}
		if (levelsNumbers.Length > 0) {
			levelsNumbers = levelsNumbers.Substring (0, levelsNumbers.Length - 1);
		}
		updateTotalElapsedTime ((int)(sessionDuration / 1000));
		
		
		object[] both = {
			"session_duration", (int)(sessionDuration / 1000), 
			"levels_count", levelsCount, 
			"levels_numbers", levelsNumbers, 
			"won_percent", wonPercent, 
			"levels_won", _levelsWon, 
			"sent_by", "application"
		};

		if (list != null) {
			both = list.Concat (both).ToArray ();
		}

		JSONObject sessionEndEvent = prepareEventObject ("session_end", both);
		
		log ("writing session end event to local storage");
		PlayerPrefs.SetString ("GameOps-SessionEndEvent", sessionEndEvent.ToString());
		
		// send event to service
		Type usingEventsSender = Type.GetType ("GameOpsExtras.EventsSender");
		if (usingEventsSender != null) {
			System.Reflection.MethodInfo EventsSenderStartService = usingEventsSender.GetMethod ("StartService");
			sessionEndEvent.Add ("sent_by", "service");
			JSONArray events = new JSONArray ();
			events.Add (sessionEndEvent);
			string serializedStaticParams = getEventsStaticParams (events).ToString ();

			object[] serviceArguments = {apiURLPrefix + apiEventsLocation, _sessionId, serializedStaticParams};
			EventsSenderStartService.Invoke (null, serviceArguments);
		}
	}
	
	void startMove(int moveIndex){
		startTimer ("move_" + moveIndex);
	}
	
	void endMove(int moveIndex){
		double moveDuration = stopTimer ("move_" + moveIndex);
		if (moveDuration == -1) {
			error ("endMove() was called without a matching startMove() before it!");
			return;
		}
		_movesDuration.Add ( moveDuration );
	}
	
	void debugMethodCalled(string method){
		if (_isDebugMode) {
			reportEvent ("method_called", "method", method);
		}
	}
	
	JSONObject prepareEventObject(string eventType, params object[] list){

		JSONObject eventObj = new JSONObject();
		eventObj.Add ("event_type", eventType);
		eventObj.Add ("date", DateTime.Now.ToString("yyyy-MM-dd H:mm:ss zz00"));
		eventObj.Add ("elapsed_play_time", _elapsedGameTimeAtInit + (int)(sampleTimer ("session") / 1000));
		
		eventObj.Add ("session_id", _sessionId);
		eventObj.Add ("game_ops_version", gameOpsVersion);
		eventObj.Add ("game_version", _gameVersion);
		eventObj.Add ("device", SystemInfo.deviceModel);
		if (_firstSession) {
			eventObj.Add ("first_session", true);
		}
		if (_experimentId != null) { eventObj.Add ("experiment_id", _experimentId); }
		if (_alternativeId != null) { eventObj.Add ("alternative_id", _alternativeId); }
		if (_fbId != null) { eventObj.Add ("fb_id", _fbId); }
		for (int i = 0; i < list.Length; i += 2) {
			if (list [i + 1].GetType () == typeof(string)) {
				eventObj.Add ((string)list [i], list [i + 1].ToString());
			} else if (list[i+1].GetType() == typeof(JSONObject)) {
				eventObj.Add ((string)list[i], (JSONObject)list[i+1]);
			} else if (list[i+1].GetType() == typeof(int)) {
				eventObj.Add ((string)list[i], (double)(int)list[i+1]);
			} else if (list[i+1].GetType() == typeof(bool)) {
				eventObj.Add ((string)list[i], (bool)list[i+1]);
			} else if (list[i+1].GetType() == typeof(float) || list[i+1].GetType() == typeof(long)) {
				eventObj.Add ((string)list[i], Convert.ToDouble(list[i+1]));
			} else if (list[i+1].GetType() == typeof(double)) {
				if (double.IsNaN((double)list [i+1])) {
					eventObj.Add ((string)list [i], "NaN");
				} else if (double.IsInfinity((double)list [i+1])) {
					eventObj.Add ((string)list [i], "Infinity");
				} else {
					eventObj.Add ((string)list [i], (double)list [i + 1]);
				}
			}
		}

		return eventObj;
	}

	void reportEvent(string eventType, params object[] list){
		if (_status == GameOpsStatus.INITIALIZING) {
			log ("GameOps is in the process of initialized, deferring event report of type " + eventType + " call for later");
			_deferredReportEvents.Add (delegate() {
				this.reportEvent (eventType, list);
			});
			return;
		}

		JSONObject eventObj = prepareEventObject (eventType, list);
		
		JSONArray events = new JSONArray ();
		events.Add (eventObj);
		reportEvents (events);
	}
	
	void addEventsCustomStaticParam(string key, string value){
		_customStaticParams.Add(key, value);
	}
	
	JSONObject getEventsStaticParams (JSONArray events) {
		JSONObject static_params = new JSONObject ();
		foreach (KeyValuePair<string, JSONValue> customParam in _customStaticParams) {
			static_params.Add(customParam.Key, customParam.Value.Str);
		}
		static_params.Add ("uuid", _userId );
		static_params.Add ("domain", _domain );
		static_params.Add ("platform", _platform );

		if (_gameOpsData.ContainsKey ("installDate") ) {
			static_params.Add ("install_date", _gameOpsData["installDate"].Str);
		}

		if (_gameOpsData.ContainsKey ("originalVersion") ) {
			static_params.Add ("original_version", _gameOpsData["originalVersion"].Str);
		}
		if (_partialData) {
			static_params.Add ("partial_data", "true");
		}
		
		if (_appsflyerConversionData.ContainsKey("campaign")) {
			static_params.Add("campaign_name", _appsflyerConversionData.GetString("campaign"));
		} else if (_appsflyerConversionData.ContainsKey("campaign_name")) {
			static_params.Add("campaign_name", _appsflyerConversionData.GetString("campaign_name"));
		} else if (_appsflyerConversionData.ContainsKey("c")) {
			static_params.Add("campaign_name", _appsflyerConversionData.GetString("c"));
		}
		
		static_params.Add ("events", events);
		return static_params;
	}
	
	
	void reportEvents (JSONArray events, reportEventCallback callback=null) {
		if (_status != GameOpsStatus.INITIALIZED) {
			queueEvents (events);
			return;
		}
		
		JSONObject static_params = getEventsStaticParams (events);
		
		StartCoroutine (sendEventsJson(static_params, callback));
	}
	
	IEnumerator sendEventsJson(JSONObject events, reportEventCallback callback) {
		WWWForm request = new WWWForm();
		request.AddField("domain", _domain);
		request.AddField("data", events.ToString());
		

		WWW w = new WWW(apiURLPrefix+apiEventsLocation, request);

		yield return w;

		if (w.error != null) {
			error("Error reporting events:" + w.error);
			if (w.error.IndexOf ("500 Internal Server Error") == -1) {
				queueEvents (events.GetArray("events"));
			} else {
				setPartialDataTrue ();
			}
		} else {
			reportUnsentEvents ();
		}
		
		if (callback != null) {
			callback(w);
		}
	}

	string unsentEventsKey(int index = -1) {
		if (index == -1) {
			index = _unsentEventsIndex;
		}
		
		return "GameOps-UnsentEvents:" + index;
	}
	
	void queueEvents(JSONArray events) {
		JSONArray savedEvents;
		if (PlayerPrefs.HasKey(unsentEventsKey())) {
			savedEvents = JSONArray.Parse( PlayerPrefs.GetString(unsentEventsKey()) );
			if(savedEvents == null) {
				savedEvents = new JSONArray ();
				setPartialDataTrue();
			}
			foreach (JSONValue curEvent in events) {
				savedEvents.Add (curEvent);
			}
		} else {
			savedEvents = events;
		}
		
		PlayerPrefs.SetString (unsentEventsKey(), savedEvents.ToString());
		
		log ("Queuing "+events.Length+" events to index: " + _unsentEventsIndex);
		if (savedEvents.Length >= MAX_SAVED_EVENTS_PER_INDEX) {
			_unsentEventsIndex++;
			if (_unsentEventsIndex > MAX_SAVED_EVENTS_INDEX) {
				_unsentEventsIndex = 0;
				setPartialDataTrue ();
				for (int i = 0; i <= MAX_SAVED_EVENTS_INDEX; i++) {
					PlayerPrefs.DeleteKey (unsentEventsKey (i));
				}
			}
			PlayerPrefs.SetInt ("GameOps-UnsentEventsIndex", _unsentEventsIndex);
		}
		PlayerPrefs.Save();
	}
	
	void reportUnsentEvents() {
		JSONArray unsentEvents = new JSONArray();
		
		for (int i = 0; i <= _unsentEventsIndex; i++) {
			if (PlayerPrefs.HasKey(unsentEventsKey(i))){	
				JSONArray savedEvents = JSONArray.Parse( PlayerPrefs.GetString(unsentEventsKey(i)) );
				if (savedEvents == null) {
					savedEvents = new JSONArray();
					setPartialDataTrue();
				}
				log("Collecting "+savedEvents.Length+" unsent events from index: "+i);
				PlayerPrefs.DeleteKey(unsentEventsKey(i));
				foreach(JSONValue event1 in savedEvents) {
					unsentEvents.Add(event1);
				}
			}
		}
		
		_unsentEventsIndex = 0;
		PlayerPrefs.SetInt("GameOps-UnsentEventsIndex", _unsentEventsIndex);
		
		if (unsentEvents.Length > 0) {
			log("Reporting "+unsentEvents.Length+" unsent events.");
			reportEvents(unsentEvents);
		}
		
		PlayerPrefs.Save();
	}
	
	
	double getTimestamp() {
		return (DateTime.UtcNow.ToUniversalTime() - new DateTime (1970, 1, 1)).TotalMilliseconds;
	}
	
	void updateTotalElapsedTime(int sessionDuration) {
		PlayerPrefs.SetInt ("GameOps-ElapsedPlayTime", _elapsedGameTimeAtInit + sessionDuration);
	}
	
	
	void setLastLevelNumber(int lastLevelNumber) {
		_lastLevelNumber = lastLevelNumber;
	}
	
	
	void setFbId(string fbId){
		_fbId = fbId;
	}
	
	void callSetUserEmail(string email) {
		StartCoroutine(setUserEmail(email));
	}
	
	IEnumerator setUserEmail(string email) {
		
		// first save it to local storage
		JSONObject gameOpsData;
		if (PlayerPrefs.HasKey ("GameOps")){
			gameOpsData = JSONObject.Parse( PlayerPrefs.GetString("GameOps") );
		}else{
			gameOpsData = new JSONObject();
		}
		gameOpsData.Add("userEmail", email);
		PlayerPrefs.SetString("GameOps", gameOpsData.ToString());
		if (_gameOpsData != null) { _gameOpsData.Add("userEmail", email); }
		
		WWWForm request = new WWWForm();
		request.AddField("domain", _domain);
		request.AddField("user_id", _userId);
		request.AddField("email", email);
		WWW w = new WWW(apiURLPrefix+apiSetUserEmailLocation, request);
		yield return w;
		if (w.error == null) {
			JSONObject res = JSONObject.Parse(w.text);
			if (res.ContainsKey("error_msg")){
				error ("Error caught: " + res["error_msg"].Str);
			}
		} else {
			error("Error user_set_email: " + w.error);
		}
	}
	
	void persistData() {
		PlayerPrefs.SetString("GameOps", _gameOpsData.ToString());
	}
	
	void onFBInitComplete() {
		log ("FB Init onFBInitComplete");
		Type usingFB =  Type.GetType ("FB");
		System.Reflection.MethodInfo FBPublishInstall = usingFB.GetMethod("PublishInstall");
		FBPublishInstall.Invoke(null, new object[]{null});
		debugMethodCalled("facebook_publish_install");
	}

	void fbLogin(string permissions = "") {
		Type usingFB =  Type.GetType ("FB");
		if (usingFB != null) {
			Type delType = Type.GetType ("Facebook.FacebookDelegate, IFacebook");
			System.Reflection.MethodInfo delMethod = typeof(GameOps).GetMethod("fbAuthCallback", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance );
			Delegate del = Delegate.CreateDelegate(delType, this, delMethod);
			
			System.Reflection.MethodInfo FBLogin = usingFB.GetMethod("Login");
			FBLogin.Invoke(null, new object[]{permissions, del});
			debugMethodCalled("facebook_login");
		}
	}

	void fblogout() {
		Type usingFB =  Type.GetType ("FB");
		if (usingFB != null) {
			System.Reflection.MethodInfo FBLogout = usingFB.GetMethod("Logout");
			FBLogout.Invoke(null, new object[]{});
		}
	}
	
	void fbAuthCallback(object result) {
		Type usingFBResult =  Type.GetType ("FBResult, IFacebook");
		Type usingFB =  Type.GetType ("FB");
		if (usingFBResult != null) {
			System.Reflection.PropertyInfo p_error = usingFBResult.GetProperty ("Error");
			System.Reflection.PropertyInfo p_text = usingFBResult.GetProperty ("Text");
			
			System.Reflection.PropertyInfo p_IsLoggedIn = usingFB.GetProperty ("IsLoggedIn");
			
			log ("FBResult: "+(string)p_text.GetValue(result, null));
			
			if (p_error.GetValue(result, null) != null) {
				error("Error Response from FB:\n");
				return;
			}
			
			if (! (bool)p_IsLoggedIn.GetValue(null, null) ) {
				log("Login FB cancelled by Player");
				return;
			}
			
			if ( (bool)p_IsLoggedIn.GetValue (null, null) ) {
				string responseText = (string)p_text.GetValue(result, null);
				log("Logged in FB successfully: "+responseText);
				JSONObject response = JSONObject.Parse (responseText);
				_fbId = response["user_id"].Str;
			}
		}
	}
	
	void HZInterstitialAdCB(string adState, string adTag){
		reportAdEvent ("interstitial", adState );
	}
	
	void HZVideoAdCB(string adState, string adTag){
		reportAdEvent ("video", adState );
	}
	
	void HZIncentivizedAdCB(string adState, string adTag){
		reportAdEvent ("incentivized", adState );
	}
	
	void reportAdEvent(string adType, string adState) {
		reportEvent ("ad_event", "ad_type", adType, "action", adState );
	}
	
	public void reportAppsFlyerEvent(string eventName, string eventValue) {
		Type usingAppsFlyer =  Type.GetType ("AppsFlyer, Assembly-CSharp-firstpass");
		if (usingAppsFlyer != null) {
			System.Reflection.MethodInfo afTrackEvent = usingAppsFlyer.GetMethod("trackEvent");
			string[] parameters = {eventName, eventValue};
			afTrackEvent.Invoke(null, parameters);
		} else {
			error ("AppsFlyer is required for reportAppsFlyerEvent");
		}
	}
	
	void setPartialDataTrue() {
		_partialData = true;
		PlayerPrefs.SetInt("GameOps-UnsentEventsPartialData", 1);
	}
	
	
	void log (string msg){
		if (Debug.isDebugBuild)
			Debug.Log("[" + DateTime.UtcNow.ToString() + "][GameOps]: " + msg);
	}
	
	void error (string msg){
		if (Debug.isDebugBuild)
			Debug.Log("[GameOps]: " + msg);
	}
	
	void OnApplicationPause(bool paused) {
		if (paused) {
			SessionEnd();
		}
		pauseTimers(paused);
	}
	
	void onAppsflyerConversionDataReceived(string data) {
		print ("onAppsflyerConversionDataReceived");
		_appsflyerConversionData = JSONObject.Parse(data);
		print (_appsflyerConversionData);
	}
	
	void startTimer(string key) {
		log("Timer '"+key+"' started.");
		_timers.Remove (key);
		_timers.Add (key, new double[] { getTimestamp(), 0.0 });
	}
	
	double sampleTimer(string key, bool remove=false) {
		if ( !_timers.ContainsKey( key ) ) return -1;
		
		double res = _timers[key][1];
		if ( _timers[key][0] != 0 ) {
			res += getTimestamp() - _timers[key][0];
		}
		if (remove) {
			_timers.Remove (key);
		}
		log("Timer '"+key+"' sampled. Current elapsed time is "+res);
		return res;
	}
	
	double stopTimer(string key) {
		log("Timer '"+key+"' stopped");
		return sampleTimer (key, true);
	}
	
	void pauseTimers(bool state) {
		foreach (string key in _timers.Keys) {
			double[] timerObj = _timers[key];
			if ( state ) {
				if ( timerObj[0]!=0 ) {
					// Only pause running timers
					timerObj[1] += getTimestamp() - timerObj[0];
					timerObj[0] = 0;
					log ("Timer '"+key+"' paused at "+timerObj[1]+" ms");
				}else
					log ("NOTE: Timer '"+key+"' attempt to pause at "+timerObj[1]+" **but was already paused**");
			}else {
				if ( timerObj[0]==0 ) {
					// Only resume paused timers
					timerObj[0] = getTimestamp();
					log ("Timer '"+key+"' unpaused at "+timerObj[1]+" ms");
				}else
					log ("NOTE: Timer '"+key+"' attempt to unpause at "+timerObj[1]+" **but was already unpaused**");
			}
		}
	}
	


/* Scoring */
	// for reporting scores
	void callReportScore(string board_id, int score, string user_id, string board_type) {
		StartCoroutine(reportScore(board_id, score, user_id, board_type));
	}
	
	IEnumerator reportScore(string board_id, int score, string user_id, string board_type) {
		WWWForm request = new WWWForm();
		request.AddField("domain", _domain);
		request.AddField("board_id", board_id);
		request.AddField("value", score);
		request.AddField("user_id", user_id);
		request.AddField("board_type", board_type);
				
		WWW w = new WWW(apiURLPrefix+apiScoresLocation+"set", request);
		yield return w;
		
		if (w.error == null) {
			log(" reported score successfuly");
		} else {
			error ("Error reportScore: " + w.error);
		}
	}



	void callGetScores(string board_id, List<string> user_ids, getScoresCallback callback) {
		StartCoroutine(getScores(board_id, user_ids, callback));
	}
	
	IEnumerator getScores(string board_id, List<string> user_ids, getScoresCallback callback) {
		WWWForm request = new WWWForm();
		request.AddField("domain", _domain);
		request.AddField("board_id", board_id);
		if (user_ids != null) {
			request.AddField("user_ids", String.Join(",",user_ids.ToArray()));
		}
		
		WWW w = new WWW(apiURLPrefix+apiScoresLocation+"get", request);
		yield return w;
		
		if (w.error == null) {
			log(" got scores successfuly: " + w.text);
			
			JSONArray resJson = JSONArray.Parse(w.text);
			List<KeyValuePair<string, int>> res = new List<KeyValuePair<string, int>>();
			foreach (JSONValue v in resJson) {
				JSONArray arr = v.Array;
				res.Add(new KeyValuePair<string, int>(arr[0].Str, (int)arr[1].Number));
			}
			
			if (callback != null){
				callback(res);
			}
		} else {
			error ("Error getScores: " + w.error);
		}
	}
	/* End Scoring */
}
