using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;

namespace RangerNet
{
    public static class RangerNetwork
    {
        public static bool OffLine;
        public static string userID;
        public static string playerName;
        public static string room;
        internal static bool master;
        public static Dictionary<string, string> players = new Dictionary<string, string>();
        internal static StreamWriter writer;

        static RangerNetwork()
        {
            AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
        }

        public static bool IsMasterClient
        {
            get { return room == null || master; }
        }

        public static void StartMatchGame(int mode)
        {
            Send(new RangerMessage { cmd = "match", mode = mode });
        }

        public static void JoinBattleScene()
        {
            RangerHandle.isInBattleScene = true;
            RangerMessage[] cached = RangerHandle.cache.ToArray();
            RangerHandle.ClearCache();
            foreach (RangerMessage message in cached)
            {
                RangerHandle.Handle(message);
            }
        }

        public static void SendGlobalRPC(string name, CustomTarget target, params object[] args)
        {
            if (room == null)
            {
                return;
            }
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, args);
            Send(new RangerMessage { cmd = "rpc", rpc = name, target = target, args = Convert.ToBase64String(stream.ToArray()) });
        }

        internal static object[] ReadArgs(string args)
        {
            return (object[])new BinaryFormatter().Deserialize(new MemoryStream(Convert.FromBase64String(args)));
        }

        public static ElementPreset InstantiateElement(int battleGridID, int elementID, CampType campType)
        {
            ElementPreset ep = PresetControl.pc.gc.CreateElement(battleGridID, elementID, campType);
            SendElement("element", battleGridID, elementID, campType);
            return ep;
        }

        public static void Destory(int battleGridID, int elementID, CampType campType, ElementPreset ep)
        {
            Remove(battleGridID, elementID, campType, ep);
            SendElement("destroy", battleGridID, elementID, campType);
        }

        //本地删除元素
        internal static void Remove(int battleGridID, int elementID, CampType campType, ElementPreset ep)
        {
            ElementPreset removed = PresetControl.pc.gc.RemoveGem(battleGridID, elementID, campType, ep);
            if (ep != null)
            {
                removed = ep;
            }
            if (removed != null)
            {
                removed.RemoveDestroy();
            }
        }

        public static void LeaveRoom()
        {
            Send(new RangerMessage { cmd = "leave" });
            room = null;
            players.Clear();
        }

        private static void SendElement(string cmd, int battleGridID, int elementID, CampType campType)
        {
            if (room != null && PresetControl.pc.gc.NoticeOrNot())
            {
                Send(new RangerMessage { cmd = cmd, target = CustomTarget.Othter, element = new ElementDataEstablish { UserID = userID, battleGridID = battleGridID, elementID = elementID, campType = campType, ViewCategory = ViewCategory.镜像 } });
            }
        }

        private static void Send(RangerMessage message)
        {
            if (writer == null)
            {
                return;
            }
            message.userID = userID;
            message.name = playerName;
            lock (writer)
            {
                try
                {
                    writer.WriteLine(JsonConvert.SerializeObject(message));
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
