/*
 * Base for the game tests. A static constructor registers the scenes and starts the local server
 * once, and each test instance resets the game's static state and points saves at a fresh folder
 * before any scene loads. Helpers load scenes, step frames of a fixed time, find objects including
 * inactive ones, set up continued runs and pack RPC arguments.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Newtonsoft.Json;
using RangerNet;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: its own save folder, the game's shared state as a new process has it, the host's scenes and the server stand-in.
public abstract class GameTest
{
    /// <summary>
    /// Runs once per process, so all tests share one server on the battle and time ports; together
    /// with the static game state, this is why tests run one at a time.
    /// </summary>
    static GameTest()
    {
        Host.RegisterScenes();
        RangerServer.Start(Consts.BattlePort, Consts.TimePort);
    }

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets an unused folder and starts with
    /// no save.
    /// </summary>
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
        // Clears the private cached userData so that data read by an earlier test does not carry
        // over into this one.
        typeof(GlobalManager).GetField("userData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        if (RangerNetwork.room != null) RangerNetwork.LeaveRoom();
        GlobalManager.serverIP = "127.0.0.1";
        GlobalManager.roomMode = RoomMode.单人;
        GlobalManager.gameMode = 0;
        GlobalManager.ReplicaModeDataPar = new ReplicaModeData();
        GlobalManager.MagicTowerChoiceIds = new int[2];
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // A fixed seed makes random picks, such as summons, repeat from run to run.
        UnityEngine.Random.InitState(1);
        GlobalManager.PlayerGameFormation = GameFormation.方阵;
        Time.timeScale = 1;
        RangerHandle.isInBattleScene = false;
    }

    protected UserData Saved() => JsonConvert.DeserializeObject<UserData>(File.ReadAllText(Path.Combine(saveFolder, "UserData.json")));

    protected void WriteSave(string file, object data)
    {
        Directory.CreateDirectory(saveFolder);
        File.WriteAllText(Path.Combine(saveFolder, file), JsonConvert.SerializeObject(data));
    }

    protected static void Load(string scene) => SceneManager.LoadScene(scene);

    protected static void Frames(int n, float seconds = 1 / 30f)
    {
        for (int i = 0; i < n; i++) SceneManager.Step(seconds);
    }

    protected static T Find<T>() where T : UnityEngine.Object => (T)UnityEngine.Object.FindObjectOfType(typeof(T), true);

    // A single-player game after its first frame.
    protected static GameControl StartGame(float seconds = 1 / 30f)
    {
        Load("GameScene");
        Frames(1, seconds);
        return Find<GameControl>();
    }

    // The next game continues a run recorded at the end of this wave.
    protected static void Continue(int wave, params ElementPlace[] elements) =>
        GlobalManager.ReplicaModeDataPar = new ReplicaModeData { IsContinuePar = true, RecordDataPar = new RecordData { Wave = wave, ElementIDs = elements.ToList() } };

    /// <summary>
    /// Steps up to 600 frames until done holds, sleeping between frames to give network threads
    /// time; the final assert fails the test if it never holds.
    /// </summary>
    protected static void Until(Func<bool> done, float seconds = 1 / 30f, int sleep = 0)
    {
        for (int i = 0; i < 600 && !done(); i++)
        {
            Frames(1, seconds);
            Thread.Sleep(sleep);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Matches sprite names starting with full, so both fullHeart and fullHeartHG count.
    /// </summary>
    protected static int FullHearts(BasicsUnitController side) => side.hearts.Count(h => h.sprite.name.StartsWith("full"));

#pragma warning disable SYSLIB0011
    /// <summary>
    /// Packs arguments as BinaryFormatter output in Base64, the form the RPC messages carry;
    /// ReadArgs reverses it.
    /// </summary>
    protected static string Args(params object[] args)
    {
        var stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, args);
        return Convert.ToBase64String(stream.ToArray());
    }

    protected static object[] ReadArgs(string args) => (object[])new BinaryFormatter().Deserialize(new MemoryStream(Convert.FromBase64String(args)));
}
