/*
 * Game-scene panels reached through PresetControl.pc: the scroll bar shared by both sides, the
 * player's summon panel, a player list that ends the game once every other entry is out,
 * end-of-game results that also credit chests to the save, surrender, and a rising tip that
 * removes itself.
 */
using System.Collections.Generic;
using System.Linq;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

//玩家和对手面板共用的卷轴栏
public class ScrollStatePanel : MonoBehaviour
{
    public List<Image> scrollSlots, scrollIcons;
    public List<Text> scrollNumbers;

    public void ScrollStateDisplay(int[] state, int[] id, int[] number)
    {
        var guic = PresetControl.pc.guic;
        // Runs over four slots, so all three arrays and all three lists need at least four
        // entries; state 1 shows the unlocked sprite, any other value the locked one.
        for (int i = 0; i < Consts.ScrollSlots; i++)
        {
            scrollSlots[i].sprite = state[i] == 1 ? guic.unlockScroll : guic.NoUnlockScroll;
            scrollIcons[i].sprite = guic.scrollAbilityIcons[id[i]];
            scrollNumbers[i].text = number[i].ToString();
        }
    }
}

public class PlayerPanel : ScrollStatePanel
{
    //每次召唤的数量
    private const int CallCount = 3;
    public Text summon, level;

    public void CallableType()
    {
        // Shows the name of the stored call type.
        summon.text = "" + GlobalManager.GetReplicaModeData(ModeDataCategory.召唤类型);
    }

    public void InitData()
    {
        level.text = GameControl.callLevel.ToString();
    }

    //召唤按钮
    public void Call()
    {
        var gc = PresetControl.pc.gc;
        // With no free cell a tip is shown and nothing is summoned.
        if (!gc.CallorNot(CampType.玩家))
        {
            PresetControl.pc.guic.DisplayTips("没有空位了");
            return;
        }
        // Up to CallCount IDs for the current call level, null treated as empty, are shuffled and
        // placed on random free cells; a 0 cell means none are left, so the remaining IDs are
        // dropped.
        foreach (var id in gc.RandomSort(gc.GetCreateCollectionIDS(GameControl.callLevel, CallCount) ?? new List<int>()))
        {
            int ground = gc.RandomGroundID(CampType.玩家);
            if (ground == 0)
            {
                break;
            }
            gc.Create(ground, id, CampType.玩家);
        }
    }
}

public class ComputerPanel : ScrollStatePanel
{
    public void OpenPanel()
    {
        gameObject.SetActive(true);
    }
}

public class EatChickenPanel : MonoBehaviour
{
    private Dictionary<string, Text> avatars = new Dictionary<string, Text>();
    private HashSet<string> losers = new HashSet<string>();

    public void CreateAvatar()
    {
        foreach (var player in RangerNetwork.players)
        {
            var go = new GameObject(player.Key);
            go.transform.SetParent(transform, false);
            // One text per room player, keyed by player ID and showing the player's name.
            avatars[player.Key] = go.AddComponent<Text>();
            avatars[player.Key].text = player.Value;
        }
    }

    public void Losers(string id)
    {
        // Unknown or repeated IDs change no text, so " 出局" is appended once per player.
        if (avatars.ContainsKey(id) && losers.Add(id))
        {
            avatars[id].text += " 出局";
            avatars[id].color = new Color(0.5f, 0.5f, 0.5f);
        }
        //其他玩家全部出局，获胜
        if (avatars.Keys.All(k => k == RangerNetwork.userID || losers.Contains(k)))
        {
            // Checked on every call, unknown IDs included; with no avatars, or only the local one,
            // the condition already holds.
            PresetControl.pc.gc.GameFailure(true);
        }
    }
}

public class GameEndPanel : MonoBehaviour
{
    public Text result, time, wave;

    public void Display(int seconds, bool isVictory)
    {
        gameObject.SetActive(true);
        result.text = isVictory ? "胜利" : "失败";
        // 125 seconds shows as 02:05.
        time.text = string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
        wave.text = GameControl.wave.ToString();
        //结算宝箱，回到主页时打开
        var userData = GlobalManager.getUserData();
        // One ordinary scroll chest per five waves, rounded down: wave 12 gives 2.
        userData.SettlementBoxS[(int)TreasureBoxType.普通卷轴宝箱] += GameControl.wave / 5;
        if (isVictory)
        {
            userData.SettlementBoxS[(int)TreasureBoxType.普通精灵宝箱] += 1;
        }
        GlobalManager.saveUserData(userData);
    }

    public void Return()
    {
        // The room is left first when there is one, then the home page loads.
        if (RangerNetwork.room != null)
        {
            RangerNetwork.LeaveRoom();
        }
        GlobalManager.loadSceneLoading("HomePageScene");
    }
}

public class SingleModePanel : MonoBehaviour
{
    public Image image;
    public Text text;

    public void OpenImage(bool show)
    {
        image.gameObject.SetActive(show);
    }

    public void TaskRefresh()
    {
        text.text = GameControl.wave.ToString();
    }
}

public class SurrenderPanel : MonoBehaviour
{
    public void Confirm()
    {
        gameObject.SetActive(false);
        if (RangerNetwork.room != null)
        {
            RangerNetwork.LeaveRoom();
        }
        // Called with its default arguments after the panel closes and any room is left.
        PresetControl.pc.gc.GameFailure();
    }
}

//提示预制体
public class Tips : MonoBehaviour
{
    private const float MoveTime = 1f, Speed = 100f;
    public string tips;
    public GameUIController gameUIController;
    public bool isMove;
    public Text text;
    private float time;

    void Start()
    {
        // Text is copied once on start, so tips must be set before the first frame.
        text.text = tips;
    }

    void Update()
    {
        if (!isMove)
        {
            return;
        }
        // Rises 100 units a second for one second, then calls CachePlayback and destroys itself;
        // clearing isMove stops any further movement.
        transform.localPosition += new Vector3(0, Speed * Time.deltaTime);
        time += Time.deltaTime;
        if (time >= MoveTime)
        {
            isMove = false;
            gameUIController.CachePlayback();
            Destroy(gameObject);
        }
    }
}

public class MandatoryStopPanel : MonoBehaviour { }
public class ElementInformationPanel : MonoBehaviour { }
public class GameStartPanel : MonoBehaviour { }
public class ScrollInformationPanel : MonoBehaviour { }
public class ExpressionPanel : MonoBehaviour { }
public class AbilityReminder : MonoBehaviour { }
