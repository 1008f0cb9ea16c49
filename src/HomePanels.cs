/*
 * Home-page panels: a prompt that runs a callback on confirm, a chest summary, story and tutorial
 * pages that advance on each click and record completion in the save, sign-in, save-backed status
 * text, and the solo-game launcher that sets session state before loading the game scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PromptPanel : MonoBehaviour
{
    public Text title, content, button;
    private Action onConfirm;

    public void OpenPanel(string title, string content, string button, Action onConfirm, FontStyle style, TextAnchor anchor)
    {
        gameObject.SetActive(true);
        this.title.text = title;
        this.content.text = content;
        this.content.fontStyle = style;
        this.content.alignment = anchor;
        this.button.text = button;
        // The callback may be null; Confirm runs it after hiding.
        this.onConfirm = onConfirm;
    }

    public void Confirm()
    {
        gameObject.SetActive(false);
        // Hiding first lets the callback reopen this panel with new content.
        onConfirm?.Invoke();
    }
}

public class TreasureBoxPanel : MonoBehaviour
{
    public Text content;

    public void OpenMorePanel(TreasureBoxType[] types, int[] counts)
    {
        gameObject.SetActive(true);
        // counts is read in step with types and zero entries are left out: counts [2, 0] gives the
        // single line "普通卷轴宝箱 x2".
        content.text = string.Join("\n", Enumerable.Range(0, types.Length).Where(i => counts[i] > 0).Select(i => types[i] + " x" + counts[i]));
    }
}

public class StoryPanel : MonoBehaviour
{
    public Image image;
    public HomePageUIController homePageUIController;
    private int page;

    public void Click()
    {
        // With three pages, clicks one to three show pages 0 to 2 and the fourth closes the panel
        // and sets Novice to 2.
        if (page < homePageUIController.story.Length)
        {
            image.sprite = homePageUIController.story[page++];
            return;
        }
        //剧情结束
        gameObject.SetActive(false);
        var userData = GlobalManager.getUserData();
        userData.Novice = 2;
        GlobalManager.saveUserData(userData);
    }
}

public class NovicePanel : MonoBehaviour
{
    public List<GameObject> steps;
    private int step;

    public void Click()
    {
        // Click k shows only steps[k-1]; the click after the last step ends the tutorial.
        if (step < steps.Count)
        {
            for (int i = 0; i < steps.Count; i++)
            {
                steps[i].SetActive(i == step);
            }
            step++;
            return;
        }
        //新手教程结束
        gameObject.SetActive(false);
        GlobalManager.NoviceCourse = true;
        var userData = GlobalManager.getUserData();
        userData.NoviceCouresPlay = 0;
        GlobalManager.saveUserData(userData);
    }
}

public class SignInPanel : MonoBehaviour
{
    public void OpenPanel()
    {
        gameObject.SetActive(true);
    }

    public void SignIn()
    {
        var userData = GlobalManager.getUserData();
        // Stored as an eight-digit year-month-day number, the same form ApiManager's date takes.
        userData.SignInTime = int.Parse(GlobalManager.welfareTime.ToString("yyyyMMdd"));
        GlobalManager.saveUserData(userData);
        gameObject.SetActive(false);
    }
}

public class SpritePanel : MonoBehaviour
{
    public Text text;

    //每个配方选中的魔塔
    public void RefreshStatus()
    {
        var ids = GlobalManager.getUserData().MagicTowerChoiceIds;
        // Recipe IDs are treated as 1-based positions in the choice array, and each choice picks
        // one of that recipe's towers: recipe 2 with choice 1 shows its second tower.
        text.text = string.Join("\n", GameData.getAllData<FormulaData>().Select(fd => fd.ID + ": " + fd.SyntheticMagicTowerID[ids[fd.ID - 1]]));
    }
}

public class ScrollPanel : MonoBehaviour
{
    public Text text;

    //每个卷轴栏：卷轴 数量 状态
    public void RefreshStatus()
    {
        var userData = GlobalManager.getUserData();
        // One line per slot: scroll ID, count and unlock state.
        text.text = string.Join("\n", Enumerable.Range(0, Consts.ScrollSlots).Select(i => userData.EquiScrollID[i] + " x" + userData.EquiScrollNumber[i] + " " + userData.EquiScrollState[i]));
    }
}

public class CombatRewardPanel : MonoBehaviour
{
    private bool created;

    public void InitialCreation()
    {
        if (created)
        {
            // Rows are made once per panel, one text per chest type.
            return;
        }
        created = true;
        foreach (TreasureBoxType type in Enum.GetValues(typeof(TreasureBoxType)))
        {
            var go = new GameObject(type.ToString());
            go.transform.SetParent(transform, false);
            go.AddComponent<Text>().text = type.ToString();
        }
    }
}

public class CombatPanel : MonoBehaviour
{
    public List<ModeCombat> modes;

    //单人模式：新开一局，或继续存档记录的一局（没有记录时新开）
    public void SingleGame(bool isContinue, CallCreateCategory callCreateCategory)
    {
        GlobalManager.roomMode = RoomMode.单人;
        GlobalManager.gameMode = 0;
        // The saved record is taken only when continuing.
        GlobalManager.ReplicaModeDataPar = new ReplicaModeData { IsContinuePar = isContinue, RecordDataPar = isContinue ? GlobalManager.getUserData().RecordData : null, CallCreateCategoryPar = callCreateCategory };
        GlobalManager.loadSceneLoading("GameScene");
    }
}

public class ModeCombat : MonoBehaviour
{
    public GameObject adsButton;

    public void AdsButtonDisplay()
    {
        // Shown while fewer than three ads have been watched.
        adsButton.SetActive(GlobalManager.getUserData().AdsNumber < Consts.AdsDailyLimit);
    }
}

public class RankingListPanel : MonoBehaviour
{
    public void OpenPanel()
    {
        gameObject.SetActive(true);
    }
}

public class ElementDetailsPanel : MonoBehaviour { }
public class ScrollPurchasePanel : MonoBehaviour { }
public class FormationPanel : MonoBehaviour { }
public class NameRegistrationPanel : MonoBehaviour { }
public class SettingsPanel : MonoBehaviour { }
public class MatchWaitingPanel : MonoBehaviour { }
public class SelfBuiltRoomPanel : MonoBehaviour { }
public class AdvertisingPanel : MonoBehaviour { }
public class RewardListPanel : MonoBehaviour { }
