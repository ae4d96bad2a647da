/*
 * Keeps per-convoy combat statistics for one game, saves and loads them with ES2, and reports them
 * on screen and to an online stats service. Convoys is null until Start or Load runs (or
 * currentConvoy is read), and AddConvoy and Save do nothing while it is null. AddConvoy appends a
 * record numbered by convoyCount. The Add* and EndConvoy helpers then write into the last record
 * through currentConvoy, and Save writes the game header plus that record to a key built from its
 * index. Load reads the header, then keys 1 to convoyCount, in the same field order.
 * AskSaveNetworkHighScore posts the game, its convoys and the score, then opens the leaderboard
 * with the returned id and rank.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class GameStats : MonoBehaviour
{
    /// <summary>
    /// One convoy's counters. An index of 0 marks a record that AddConvoy never registered, and
    /// registered records are numbered from 1.
    /// </summary>
    public class ConvoyStats
    {
        public int index = 0;

        public int torpedoesFired = 0;
        public int torpedoesHit = 0;
        public int spreadsFired = 0;
        public int shellsFired = 0;
        public int shellsHit = 0;
        public int decoysFired = 0;
        public int subPinged = 0;
        public int decoyPinged = 0;

        public int enemyShellsFired = 0;
        public int enemyShellsHit = 0;
        public int depthChargesDropped = 0;
        public int depthChargeDamageTaken = 0;
        public int collisionDamageTaken = 0;

        public DateTime realStartTime;
        public DateTime realEndTime;

        public float gameStartTime = 0f;
        public float gameDuration = 0f;

        public GameSettings.e_MissionEndState endState;

        /// <summary>
        /// Both arrays are indexed by ShipDatabase type index and sized to ShipTypeCount when
        /// created, while Load replaces them with whatever length the saved data holds.
        /// </summary>
        public int[] shipTypesEncountered = new int[ShipDatabase.ShipTypeCount];
        public int[] shipTypesSunk = new int[ShipDatabase.ShipTypeCount];
    }

    public DateTime startTime;
    public DateTime endTime;

    public int resupplies = 0;

    /// <summary>
    /// Counts every convoy ever added, including ones whose saved data later fails to load, so it
    /// can be larger than Convoys.Count.
    /// </summary>
    public int convoyCount = 0;
    public List<ConvoyStats> Convoys;

    /// <summary>
    /// Game id returned by PostGame. 0 means none, and both the convoy posts and the rank parsing
    /// need it to be positive.
    /// </summary>
    int m_gameID = 0;
    public int m_rank = 0;

    static GameStats instance = null;

    /// <summary>
    /// With no convoys, this returns a new unregistered record on each call, so anything written
    /// through it is lost, and SaveConvoy skips it because its index is 0. Reading this property
    /// also creates an empty list when Convoys is null, after which AddConvoy and Save no longer
    /// bail out.
    /// </summary>
    public static ConvoyStats currentConvoy
    {
        get
        {
            if (Instance.Convoys == null)
            {
                Instance.Convoys = new List<ConvoyStats>();
            }

            if (Instance.Convoys.Count == 0)
            {
                return new ConvoyStats();
            }
            else
            {
                return Instance.Convoys[Instance.Convoys.Count - 1];
            }
        }
    }

    /// <summary>
    /// Finds the object named GameStats, or creates one with this component if none exists. Unlike
    /// GameState.Instance, the result is not left null.
    /// </summary>
    public static GameStats Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gameStatsObj = GameObject.Find("GameStats");

                if (gameStatsObj)
                {
                    instance = gameStatsObj.GetComponent<GameStats>();
                }

                if (instance == null)
                {
                    GameObject go = new GameObject("GameStats");
                    instance = go.AddComponent<GameStats>();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Clears the static cache, so the next Instance call searches again.
    /// </summary>
    public void OnApplicationQuit()
    {
        instance = null;
    }

    public void SaveConvoy(ConvoyStats convoy)
    {
        //convoy zero is empty. won't save it.
        if (convoy.index == 0)
            return;

        try
        {
            // Each convoy gets its own save key; for example, index 3 is written to
            // "ConvoyStats_3". Load reads these keys in sequence, so the write order here must
            // match its read order field for field.
            using (ES2Writer writer = ES2Writer.Create("ConvoyStats_" + convoy.index, GameSettings.Instance.m_ES2Settings))
            {
                writer.Write(convoy.index);

                writer.Write(convoy.torpedoesFired);
                writer.Write(convoy.torpedoesHit);
                writer.Write(convoy.spreadsFired);
                writer.Write(convoy.shellsFired);
                writer.Write(convoy.shellsHit);
                writer.Write(convoy.decoysFired);
                writer.Write(convoy.subPinged);
                writer.Write(convoy.decoyPinged);

                writer.Write(convoy.enemyShellsFired);
                writer.Write(convoy.enemyShellsHit);
                writer.Write(convoy.depthChargesDropped);
                writer.Write(convoy.depthChargeDamageTaken);
                writer.Write(convoy.collisionDamageTaken);

                // Dates are stored as text in the default DateTime format and parsed back with
                // DateTime.TryParse on load.
                writer.Write(convoy.realStartTime.ToString());
                writer.Write(convoy.realEndTime.ToString());

                writer.Write(convoy.gameStartTime);
                writer.Write(convoy.gameDuration);

                // Stored as its int value and cast back on load, so reordering the enum members
                // would change what loaded records mean.
                writer.Write((int)convoy.endState);

                // Sunk is written before encountered, the same order in which Load reads them.
                writer.Write(convoy.shipTypesSunk);
                writer.Write(convoy.shipTypesEncountered);

                writer.Save(false);
            }
        }
        catch (System.Exception e)
        {
            // Write failures are shown through ErrorHandler instead of being thrown to the caller.
            ErrorHandler.ShowWriteErrorMessage(e.Message);
        }
    }


    /// <summary>
    /// The header holds start time, resupplies and convoyCount. Only the latest convoy is written;
    /// the saved data of earlier convoys is left as it is.
    /// </summary>
    public void Save()
    {
        //don``t save if we haven't loaded.
        if (Convoys == null)
            return;

        using (ES2Writer writer = ES2Writer.Create("gameStatsSave", GameSettings.Instance.m_ES2Settings))
        {
            writer.Write(startTime.ToString());

            writer.Write(resupplies);
            writer.Write(convoyCount);  //number of convoys played

            writer.Save(false);
        }

        //save current convoy
        Instance.SaveConvoy(currentConvoy);
    }

    public void Load()
    {
        // Without a header save nothing changes, and Convoys keeps its current value.
        if (!ES2.Exists("gameStatsSave"))
            return;

        using (ES2Reader reader = ES2Reader.Create("gameStatsSave", GameSettings.Instance.m_ES2Settings))
        {
            // Read the string.
            string startTimeText = reader.Read<string>();
            // When the text does not parse, TryParse leaves startTime at DateTime.MinValue.
            DateTime.TryParse(startTimeText, out startTime);

            resupplies = reader.Read<int>();
            convoyCount = reader.Read<int>();

            //initialize convoys list
            Convoys = new List<ConvoyStats>();
        }

        // Runs from 1 to convoyCount to match AddConvoy's numbering. A missing convoy key is
        // logged and skipped, which leaves Convoys shorter than convoyCount.
        for (int i = 1; i <= convoyCount; i++)
        {
            Debug.Log("Loading Convoy #" + i);

            string indexString = "ConvoyStats_" + i;

            if (!ES2.Exists(indexString))
            {
                Debug.LogError("GameStats.Load error: Could not find convoy #" + i);
                continue;
            }

            using (ES2Reader reader = ES2Reader.Create(indexString, GameSettings.Instance.m_ES2Settings))
            {
                ConvoyStats convoy = new ConvoyStats();

                convoy.index = reader.Read<int>();

                convoy.torpedoesFired = reader.Read<int>();
                convoy.torpedoesHit = reader.Read<int>();
                convoy.spreadsFired = reader.Read<int>();
                convoy.shellsFired = reader.Read<int>();
                convoy.shellsHit = reader.Read<int>();
                convoy.decoysFired = reader.Read<int>();
                convoy.subPinged = reader.Read<int>();
                convoy.decoyPinged = reader.Read<int>();

                convoy.enemyShellsFired = reader.Read<int>();
                convoy.enemyShellsHit = reader.Read<int>();
                convoy.depthChargesDropped = reader.Read<int>();
                convoy.depthChargeDamageTaken = reader.Read<int>();
                convoy.collisionDamageTaken = reader.Read<int>();

                // Read the string.
                string startTimeText = reader.Read<string>();
                // Unparseable dates become DateTime.MinValue instead of stopping the load.
                DateTime.TryParse(startTimeText, out convoy.realStartTime);
                string endTimeText = reader.Read<string>();
                DateTime.TryParse(endTimeText, out convoy.realEndTime);

                convoy.gameStartTime = reader.Read<float>();
                convoy.gameDuration = reader.Read<float>();

                convoy.endState = (GameSettings.e_MissionEndState)reader.Read<int>();

                convoy.shipTypesSunk = reader.ReadArray<int>();
                convoy.shipTypesEncountered = reader.ReadArray<int>();

                Convoys.Add(convoy);

            }
        }

    }

    /// <summary>
    /// Builds a yellow key and a white value, each preceded by the color code from
    /// Colors.ColorToHex. Without a newline, three spaces follow so that the next row continues on
    /// the same line; for example, "Patrol days" and "tonnage sunk" share one line.
    /// </summary>
    public static string GetStatsRow(string key, string value, bool includeNewLine)
    {
        string strStats = Colors.ColorToHex(Color.yellow) + key + ": ";

        strStats += Colors.ColorToHex(Color.white) + value;

        if (includeNewLine)
        {
            strStats += "\n";
        }
        else
        {
            strStats += "   ";
        }

        return strStats;
    }

    public static string GetStatsRow(string key, string value)
    {
        return GetStatsRow(key, value, true);
    }

    /// <summary>
    /// Returns an empty string for a total of 0 so nothing is divided by zero. Otherwise part 1 and
    /// total 3 give 33.3, which rounds to " (33%)".
    /// </summary>
    public static string getPercentageString(int part, int total)
    {
        if (total == 0)
        {
            return string.Empty;
        }

        float ratio = (float)part / total * 100f;

        return " (" + Mathf.RoundToInt(ratio) + "%)";
    }

    public IEnumerator DisplayStats()
    {
        Patrol.UpdateScoreCard();

        string msg = string.Empty;

        // summary stats

        int tonnageSunk = 0;


        //sub actions
        int torpedoesFired = 0;
        int spreadsFired = 0;
        int torpedoesHit = 0;

        int shellsFired = 0;
        int shellsHit = 0;

        int decoysFired = 0;

        //enemy actions
        int enemyShellsFired = 0;
        int enemyShellsHit = 0;
        int depthChargesDropped = 0;
        int depthChargeDamageTaken = 0;

        //detections
        int subPinged = 0;
        int decoyPinged = 0;

        //collisions
        int collisionDamageTaken = 0;

        //totals
        int shipsEncountered = 0;
        int shipsSunk = 0;
        int escortsEncountered = 0;
        int escortsSunk = 0;
        int transportsEncountered = 0;
        int transportsSunk = 0;

        //load data first if we don't have it
        if (Convoys.Count < convoyCount)
        {
            // Load replaces the whole list with the saved records, so it never duplicates entries.
            // If a convoy's saved data is missing, the count stays short and Load runs again on
            // every display.
            Load();
        }


        //summarize the convoy data
        foreach (ConvoyStats convoy in Convoys)
        {
            torpedoesFired += convoy.torpedoesFired;
            spreadsFired += convoy.spreadsFired;
            torpedoesHit += convoy.torpedoesHit;

            shellsFired += convoy.shellsFired;
            shellsHit += convoy.shellsHit;

            decoysFired += convoy.decoysFired;

            enemyShellsFired += convoy.enemyShellsFired;
            enemyShellsHit += convoy.enemyShellsHit;

            depthChargesDropped += convoy.depthChargesDropped;
            depthChargeDamageTaken += convoy.depthChargeDamageTaken;

            subPinged += convoy.subPinged;
            decoyPinged += convoy.decoyPinged;

            collisionDamageTaken += convoy.collisionDamageTaken;

            // Walks ShipTypeCount type indexes, so each convoy's arrays must be at least that
            // long.
            for (int i = 0; i < ShipDatabase.ShipTypeCount; i++)
            {
                ShipInfo info = ShipDatabase.GetShipInfo(i);

                int encCount = convoy.shipTypesEncountered[i];
                int sunkCount = convoy.shipTypesSunk[i];

                shipsEncountered += encCount;
                shipsSunk += sunkCount;

                // Every role other than Escort is counted as a transport.
                if (info.Role == ShipInfo.RoleType.Escort)
                {
                    escortsEncountered += encCount;
                    escortsSunk += sunkCount;
                }
                else
                {
                    transportsEncountered += encCount;
                    transportsSunk += sunkCount;
                }

                // For example, 2 sunk of a type with Displacement 5000 add 10000 tons, shown with
                // group separators by "N0".
                tonnageSunk += (sunkCount * info.Displacement);
            }
        }

        //write the output string
        msg += Colors.ColorToHex(Color.cyan) + "Game Statistics:\n";

        // Real time between Start and Stop. Only the Hours, Minutes and Seconds components are
        // shown, two digits each.
        TimeSpan span = endTime.Subtract(startTime);
        // m_progress is read as minutes, so Days counts whole 1440-minute days; for example, 4000
        // gives 2.
        TimeSpan gameSpan = TimeSpan.FromMinutes(Patrol.Instance.m_progress);

        msg += GetStatsRow("Patrol days", gameSpan.Days.ToString(), false);
        msg += GetStatsRow("tonnage sunk", tonnageSunk.ToString("N0"));
        msg += GetStatsRow("play time", span.Hours.ToString("D2") + ":" + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2"));
        msg += GetStatsRow("resupplies", resupplies.ToString(), false);
        // Uses the number of loaded records, not convoyCount.
        msg += GetStatsRow("convoys encountered", Convoys.Count.ToString());

        msg += GetStatsRow("ships sunk/encountered", shipsSunk + "/" + shipsEncountered + getPercentageString(shipsSunk , shipsEncountered));
        msg += GetStatsRow("escorts", escortsSunk + "/" + escortsEncountered + getPercentageString(escortsSunk, escortsEncountered), false);
        msg += GetStatsRow("transports", transportsSunk + "/" + transportsEncountered + getPercentageString(transportsSunk, transportsEncountered));

        // stats for your ship's actions

        msg += Colors.ColorToHex(Color.cyan) + "\nyour actions:\n";

        msg += GetStatsRow("torpedoes hit/fired", torpedoesHit + "/" + torpedoesFired + getPercentageString(torpedoesHit, torpedoesFired));
        msg += GetStatsRow("shells hit/fired", shellsHit + "/" + shellsFired + getPercentageString(shellsHit, shellsFired));
        msg += GetStatsRow("torpedoes spreads fired", spreadsFired.ToString(), false);
        msg += GetStatsRow("decoys launched", decoysFired.ToString());


        // enemy's actions

        msg += Colors.ColorToHex(Color.cyan) + "\nenemy actions:\n";

        msg += GetStatsRow("enemy shells hit/fired", enemyShellsHit + "/" + enemyShellsFired + getPercentageString(enemyShellsHit, enemyShellsFired));
        msg += GetStatsRow("depth charges dropped", depthChargesDropped.ToString());
        msg += GetStatsRow("depth charge damage", depthChargeDamageTaken.ToString());
        msg += GetStatsRow("collision damage", collisionDamageTaken.ToString());

        // This coroutine finishes only after the info box coroutine it starts has ended.
        yield return StartCoroutine(GUIInfoBox.Instance.Display(msg, 1f));
    }

    public static void AddConvoy()
    {
        //don't add if we haven't loaded.
        if (Instance.Convoys == null)
            return;

        // Incrementing first makes the new record's index equal to the new convoyCount; for
        // example, the third convoy gets index 3 and is saved under "ConvoyStats_3".
        Instance.convoyCount += 1;
        Instance.Convoys.Add(new ConvoyStats());
        // currentConvoy now returns the record just appended.
        currentConvoy.index = Instance.convoyCount;
        currentConvoy.realStartTime = DateTime.Now;

        // Patrol mode records the patrol progress at the start; other modes use 0.
        if (GameSettings.PatrolMode())
        {
            currentConvoy.gameStartTime = Patrol.Instance.m_progress;
        }
        else
        {
            currentConvoy.gameStartTime = 0f;
        }
    }

    /// <summary>
    /// Stamps end time, encounter duration and end state on the last record. If no convoy has been
    /// added, these values go into a throwaway record.
    /// </summary>
    public static void EndConvoy()
    {
        currentConvoy.realEndTime = DateTime.Now;
        currentConvoy.gameDuration = Convoy.Instance.m_encounterTime;
        currentConvoy.endState = GameSettings.Instance.m_endState;
    }

    /// <summary>
    /// Takes the index from ShipDatabase.GetIndexOfType, the same index space that DisplayStats
    /// passes to GetShipInfo.
    /// </summary>
    public static void AddShipSunk(ShipInfo shipInfo)
    {
        int index = ShipDatabase.GetIndexOfType(shipInfo.Type);

        currentConvoy.shipTypesSunk[index]++;
    }

    public static void AddShipEncountered(ShipInfo shipInfo)
    {

        currentConvoy.shipTypesEncountered[ShipDatabase.GetIndexOfType(shipInfo.Type)]++;
    }


    void Awake()
    {
        //never destroy gamestats object.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Begins a new game by resetting the start time and replacing Convoys with an empty list,
    /// which lets AddConvoy and Save run.
    /// </summary>
    public static void Start()
    {
        Instance.startTime = DateTime.Now;

        Instance.Convoys = new List<ConvoyStats>();
    }

    /// <summary>
    /// Sets endTime, which DisplayStats uses for play time and PostGame sends as end_time.
    /// </summary>
    public static void Stop()
    {
        Instance.endTime = DateTime.Now;
    }

    /// <summary>
    /// Posts the game summary and then each convoy as query parameters, keeping the returned id in
    /// m_gameID. If the connection check fails, it returns early and leaves m_gameID unchanged.
    /// </summary>
    IEnumerator PostGame()
    {
        //Check network connection
        yield return StartCoroutine(Database.Instance.CheckNetworkConnection());

        if (Database.Instance.m_connected != true)
            yield break;

        //Game URL
        string post_url = Database.GetAddStatsURL();
        post_url += "&mode=game";

        //parameters
        post_url = post_url + "&model=" + WWW.EscapeURL(SystemInfo.deviceModel);
        post_url = post_url + "&platform=" + Application.platform;
        post_url = post_url + "&graphics_hardware=" + WWW.EscapeURL(SystemInfo.graphicsDeviceVendor + ' ' + SystemInfo.graphicsDeviceName + ' ' + SystemInfo.graphicsDeviceVersion);
        post_url = post_url + "&graphics_ram=" + SystemInfo.graphicsMemorySize;
        post_url = post_url + "&system_ram=" + SystemInfo.systemMemorySize;
        post_url = post_url + "&resolution=" + Screen.width + "x" + Screen.height;
        // Times use a fixed yyyy-MM-dd HH:mm:ss format and are escaped because that format
        // contains a space.
        post_url = post_url + "&start_time=" + WWW.EscapeURL(startTime.ToString("yyyy-MM-dd HH:mm:ss"));
        post_url = post_url + "&end_time=" + WWW.EscapeURL(endTime.ToString("yyyy-MM-dd HH:mm:ss"));
        // Patrol mode reports patrol progress and the patrol end state, while other modes report
        // the convoy encounter time and the GameSettings end state.
        post_url = post_url + "&game_end_time=" + (GameSettings.PatrolMode() ? Patrol.Instance.m_progress : Convoy.Instance.m_encounterTime);
        post_url = post_url + "&version=" + GameInfo.Instance.bundleVersion;
        post_url = post_url + "&game_type=" + (int)GameSettings.Instance.m_gameType;
        post_url = post_url + "&difficulty=" + (int)GameSettings.Difficulty;
        post_url = post_url + "&end_state=" + (GameSettings.PatrolMode() ? (int)Patrol.Instance.m_endState : (int)GameSettings.Instance.m_endState);
        post_url = post_url + "&resupplies=" + resupplies;

        // Post the URL to the site and create a download object to get the result.
        WWW game_post = new WWW(post_url);
        yield return game_post; // Wait until the download is done
        if (game_post.error != null)
        {
            print("There was an error posting the game: " + game_post.error);
            m_gameID = 0;
        }
        else
        {
            // The response body is read as the id. If it does not parse, TryParse sets m_gameID to
            // 0, and the convoy posts below are skipped.
            bool res = int.TryParse(game_post.text, out m_gameID);

            if (!res)
            {
                print("Failed to get gameID: " + game_post.text);
            }
            else
            {
                print("Saved Game stats. Game # " + m_gameID);
            }
        }


        //post convoys if we got a gameid
        //DONT POST IT IF WE DIDN'T LOAD!
        if (m_gameID > 0 && Convoys != null)
        {
            //post each individual convoy
            foreach (ConvoyStats convoy in Convoys)
            {
                string convoypost_url = Database.GetAddStatsURL();

                convoypost_url += "&mode=convoy";
                convoypost_url = convoypost_url + "&gameid=" + m_gameID;

                convoypost_url = convoypost_url + "&torpedoes_fired=" + convoy.torpedoesFired;
                convoypost_url = convoypost_url + "&torpedoes_hit=" + convoy.torpedoesHit;
                convoypost_url = convoypost_url + "&spreads_fired=" + convoy.spreadsFired;
                convoypost_url = convoypost_url + "&shells_fired=" + convoy.shellsFired;
                convoypost_url = convoypost_url + "&shells_hit=" + convoy.shellsHit;
                convoypost_url = convoypost_url + "&decoys_fired=" + convoy.decoysFired;
                convoypost_url = convoypost_url + "&sub_pinged=" + convoy.subPinged;
                convoypost_url = convoypost_url + "&decoy_pinged=" + convoy.decoyPinged;

                convoypost_url = convoypost_url + "&enemy_shells_fired=" + convoy.enemyShellsFired;
                convoypost_url = convoypost_url + "&enemy_shells_hit=" + convoy.enemyShellsHit;
                convoypost_url = convoypost_url + "&depth_charges_dropped=" + convoy.depthChargesDropped;
                convoypost_url = convoypost_url + "&depth_charge_damage_taken=" + convoy.depthChargeDamageTaken;
                convoypost_url = convoypost_url + "&collision_damage_taken=" + convoy.collisionDamageTaken;

                convoypost_url = convoypost_url + "&real_start_time=" + WWW.EscapeURL(convoy.realStartTime.ToString("yyyy-MM-dd HH:mm:ss"));
                convoypost_url = convoypost_url + "&real_end_time=" + WWW.EscapeURL(convoy.realEndTime.ToString("yyyy-MM-dd HH:mm:ss"));

                convoypost_url = convoypost_url + "&game_start_time=" + convoy.gameStartTime;
                convoypost_url = convoypost_url + "&game_duration=" + convoy.gameDuration;

                //append each entry in both arrays to convoypost_url with array[] syntax
                foreach (int count in convoy.shipTypesEncountered)
                {
                    // For example, counts {2,0,1} append three ship_types_encountered[] pairs in
                    // type-index order.
                    convoypost_url = convoypost_url + "&ship_types_encountered[]=" + count.ToString();
                }

                foreach (int count in convoy.shipTypesSunk)
                {
                    convoypost_url = convoypost_url + "&ship_types_sunk[]=" + count.ToString();
                }


                // Post the URL to the site and create a download object to get the result.
                WWW convoy_post = new WWW(convoypost_url);
                yield return convoy_post; // Wait until the download is done
                // A failed convoy post is logged, and the loop carries on with the next convoy.
                if (convoy_post.error != null)
                {
                    Debug.LogError("Error posting convoy stats: " + convoy_post.error);
                }
            }
        }
    }
    
    /// <summary>
    /// Coroutine that asks the user whether they would like to save their high score and go to the highscores page when done.
    /// </summary>
    /// <param name="score"></param>
    /// <returns></returns>
    public IEnumerator AskSaveNetworkHighScore(int score, float time)
    {
        // Order matters here: PostGame runs before SaveNetworkHighScore so the score carries the
        // new m_gameID, and the rank that SaveNetworkHighScore sets is then passed to
        // Highscores.Show.
        yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser("Would you like to post your score to\nthe Crash Dive leaderboard?", "Menu"));

        if (GUIYesNoBox.Instance.m_response == true)
        {
            string username = GameSettings.LoadUserName();

                yield return StartCoroutine(GUITextInput.Instance.GetUserString("Enter your name for high score list:", username));

            // A null response ends the coroutine without posting anything.
            if (GUITextInput.Instance.m_response == null)
                yield break;

            username = GUITextInput.Instance.m_response;
            GameSettings.SaveUserName(username);

            yield return StartCoroutine(Database.Instance.CheckNetworkConnection(true));

            if (Database.Instance.m_connected != true)
                yield break;

            // The info box stays up while both posts run and is hidden once they finish.
            GUIInfoBox.Instance.Show("Saving High Score...", false);

            yield return StartCoroutine(Instance.PostGame());
            yield return StartCoroutine(Instance.SaveNetworkHighScore(username, score, time));

            GUIInfoBox.Instance.Hide();

            yield return StartCoroutine(Highscores.Instance.Show(Highscores.e_Mode.Network, GameSettings.Difficulty, GameSettings.Instance.m_gameType, GameSettings.GetGameIndex(), m_rank, m_gameID));
        }
    }

    /// <summary>
    /// Sends the score with the current m_gameID. When m_gameID is 0, the response is not parsed
    /// and m_rank keeps its earlier value.
    /// </summary>
    public IEnumerator SaveNetworkHighScore(string playername, int score, float time)
    {
        //gameID - id of zero means will not be saved
        //version 0,1 = V.A.C.
        //version 2 = pre patrol.
        //version 3 has patrol mode support.
        //version 4 has network game support.
        //version 8 has new game URL scheme.
        string post_url = Database.GetAddStatsURL();

        post_url += "&mode=highscore";

        post_url = post_url + "&version=" + 8;
        post_url = post_url + "&playername=" + WWW.EscapeURL(playername);
        post_url = post_url + "&gameid=" + m_gameID;
        post_url = post_url + "&difficulty=" + (int)GameSettings.Difficulty;
        post_url = post_url + "&gametype=" + (int)GameSettings.Instance.m_gameType;
        post_url = post_url + "&gameindex=" + GameSettings.GetGameIndex();
        post_url = post_url + "&score=" + score.ToString();
        post_url = post_url + "&time=" + time.ToString();
        // Post the URL to the site and create a download object to get the result.
        WWW hs_post = new WWW(post_url);
        yield return hs_post; // Wait until the download is done
        if (hs_post.error != null)
        {
            print("There was an error posting the high score: " + hs_post.error);
        }
        else
        {
            if (m_gameID > 0)       //don't parse if we don't actually get a valid response
            {
                // On a parse failure, TryParse sets m_rank to 0.
                bool res = int.TryParse(hs_post.text, out Instance.m_rank);

                if (!res)
                {
                    Debug.LogError("SaveNetworkHighScore: Failed to get rank: " + hs_post.text);
                }
                else
                {
                    print("Saved high score. Rank: " + Instance.m_rank);
                }
            }
        }
    }
}
