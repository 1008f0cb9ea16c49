/*
 * Process-wide session state, such as room and game mode, formations and bonus sets, plus the save
 * file. UserData is read from the persistent data folder on first use and then cached, and every
 * save writes the whole object back as JSON. It also pads older saves, copies save fields into the
 * session and snapshots the player's board for continuing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GlobalManager
{
    public static string serverIP = "127.0.0.1";
    public static RoomMode roomMode = RoomMode.单人;
    public static GameMode gameMode;
    public static NetworkingStatus networkingStatus;
    public static GameFormation PlayerGameFormation;
    public static GameFormation RivalGameFormation;
    public static int[] MagicTowerChoiceIds;
    public static string OpeningTime;
    public static string Version = "1.0.0";
    public static int NumberTemporaryDepartures;
    public static float TimeTemporaryDepartures;
    public static bool IsItStrange;
    public static bool BattleResult;
    public static List<SpiritBonus> SpiritBonusSet = new List<SpiritBonus>();
    public static List<GroundBonus> GroundBonusSet = new List<GroundBonus>();
    public static DateTime welfareTime;
    public static bool NoviceCourse;
    public static ReplicaModeData ReplicaModeDataPar = new ReplicaModeData();

    private static UserData userData;

    private static string SavePath(string file)
    {
        return Path.Combine(Application.persistentDataPath, file);
    }

    public static UserData getUserData()
    {
        if (userData == null)
        {
            string path = SavePath("UserData.json");
            // A missing file gives a fresh UserData that is written only at the next save.
            userData = File.Exists(path) ? JsonConvert.DeserializeObject<UserData>(File.ReadAllText(path)) : new UserData();
        }
        return userData;
    }

    public static void saveUserData(UserData data)
    {
        // The passed object replaces the cached one, so later getUserData calls return it.
        userData = data;
        File.WriteAllText(SavePath("UserData.json"), JsonConvert.SerializeObject(data));
    }

    //Stands in for the sign-in service: the account is read from BriefUser.json in the save folder.
    public static BriefUser GetBriefUser()
    {
        string path = SavePath("BriefUser.json");
        // Read anew on every call; a missing file gives an empty UserName.
        return File.Exists(path) ? JsonConvert.DeserializeObject<BriefUser>(File.ReadAllText(path)) : new BriefUser();
    }

    public static void loadSceneLoading(string scene)
    {
        SceneManager.LoadScene(scene);
    }

    //旧版存档修补：数组长度补齐，空列表补上
    public static void DataModificationReplacement()
    {
        UserData data = getUserData();
        // Array.Resize turns null into a zero-filled array, pads a short one with zeros and
        // truncates a long one: [2, 1] becomes [2, 1, 0, 0].
        data.SettlementBoxS = Resize(data.SettlementBoxS, 4);
        data.EquiScrollState = Resize(data.EquiScrollState, Consts.ScrollSlots);
        data.EquiScrollID = Resize(data.EquiScrollID, Consts.ScrollSlots);
        data.EquiScrollNumber = Resize(data.EquiScrollNumber, Consts.ScrollSlots);
        // One choice per recipe row.
        data.MagicTowerChoiceIds = Resize(data.MagicTowerChoiceIds, GameData.getAllData<FormulaData>().Count);
        data.SpiritBonusSet ??= new List<SpiritBonus>();
        data.GroundBonusSet ??= new List<GroundBonus>();
        saveUserData(data);
    }

    private static int[] Resize(int[] array, int length)
    {
        Array.Resize(ref array, length);
        return array;
    }

    public static void InitScrollData()
    {
        // Rewrites the save as it stands, creating the file when missing.
        saveUserData(getUserData());
    }

    public static void InitSpriteData()
    {
        UserData data = getUserData();
        // The session fields now share the save's array and list, so a change through either shows
        // in both.
        PlayerGameFormation = data.CurrentGameFormation;
        MagicTowerChoiceIds = data.MagicTowerChoiceIds;
        SpiritBonusSet = data.SpiritBonusSet;
    }

    public static object GetReplicaModeData(ModeDataCategory category)
    {
        switch (category)
        {
            case ModeDataCategory.人数类别:
                if (roomMode == RoomMode.匹配)
                {
                    // Matched 大乱斗 counts as single, every other matched mode as double; solo play
                    // uses the stored choice.
                    return gameMode == GameMode.大乱斗 ? NumberCategory.单人模式 : NumberCategory.双人模式;
                }
                return ReplicaModeDataPar.NumberCategoryPar;
            case ModeDataCategory.召唤类型:
                return ReplicaModeDataPar.CallCreateCategoryPar;
        }
        // Other categories give null.
        return null;
    }

    //记录前一波的地图，供继续游戏
    public static void RecordElementPlaceData(PlayerController pc)
    {
        RecordData record = new RecordData { Wave = GameControl.wave - 1, Level = GameControl.callLevel, ElementIDs = new List<ElementPlace>() };
        foreach (BattleGridPreset grid in pc.battleGridPresets)
        {
            ElementPreset ep = grid.elementPreset;
            if (ep == null)
            {
                continue;
            }
            ElementPlace place = new ElementPlace { GroundID = grid.latticeID, ElementID = ep.elementID };
            //魔塔记下所属配方，继续时按当前选择
            FormulaData fd = GameData.getAllData<FormulaData>().FirstOrDefault(a => a.SyntheticMagicTowerID.Contains(ep.elementID));
            // Only towers that belong to a recipe record the recipe and its towers.
            if (ep.elementData.Element == 1 && fd != null)
            {
                place.ElfGroupID = fd.ID;
                place.SameGroupIDS = fd.SyntheticMagicTowerID;
            }
            record.ElementIDs.Add(place);
        }
        // Kept both in the session and in the save.
        ReplicaModeDataPar.RecordDataPar = record;
        UserData data = getUserData();
        data.RecordData = record;
        saveUserData(data);
    }
}
