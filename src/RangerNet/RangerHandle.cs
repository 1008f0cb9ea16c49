using System.Collections.Generic;

namespace RangerNet
{
    public static class RangerHandle
    {
        public static bool isInBattleScene;
        internal static List<RangerMessage> cache = new List<RangerMessage>();

        public static void ClearCache()
        {
            cache.Clear();
        }

        public static void Handle(RangerMessage message)
        {
            if (message.cmd == "matched")
            {
                //旧房间的消息作废
                ClearCache();
                RangerNetwork.room = message.room;
                RangerNetwork.master = message.master;
                RangerNetwork.players = message.players ?? new Dictionary<string, string>();
                NetworkController.networkController.EnterGame();
                return;
            }
            //首波的monsterData就绪前，RandomMonster也要等待（GetBossInformation要用它）
            if (!isInBattleScene || (message.rpc == "RandomMonster" && PresetControl.pc.gc.monsterData == null))
            {
                cache.Add(message);
                return;
            }
            GameControl gc = PresetControl.pc.gc;
            switch (message.cmd)
            {
                case "rpc":
                    HandleRpc(message.rpc, RangerNetwork.ReadArgs(message.args));
                    break;
                case "element":
                    if (message.element.ViewCategory == ViewCategory.镜像)
                    {
                        gc.CreateElement(message.element.battleGridID, message.element.elementID, CampType.电脑);
                    }
                    break;
                case "destroy":
                    RangerNetwork.Remove(message.element.battleGridID, message.element.elementID, CampType.电脑, null);
                    break;
                case "left":
                    gc.LeaveRoom(true, message.userID);
                    break;
            }
        }

        private static void HandleRpc(string name, object[] args)
        {
            GameControl gc = PresetControl.pc.gc;
            switch (name)
            {
                case "SynchronizationBasicData":
                    foreach (object data in args)
                    {
                        PresetControl.pc.guic.ExecutionGlobRpcData((GlobRpcData)data);
                    }
                    break;
                case "IsItStrange":
                    GlobalManager.IsItStrange = true;
                    break;
                case "RandomMonster":
                    gc.GetBossInformation((int)args[0]);
                    break;
                case "SynchronousBlood":
                    gc.BloodLoss(CampType.电脑, (int)args[0]);
                    break;
                case "CollaborationFailed":
                    gc.GameFailure();
                    break;
                case "SendMandatorySuspension":
                    PresetControl.pc.guic.mandatoryStopPanel.gameObject.SetActive((bool)args[0]);
                    break;
            }
        }
    }
}
