using System.Collections.Generic;
using UnityEngine;

namespace RangerNet
{
    public enum CampType { 玩家, 电脑 }
    public enum UnitCategory { 喽啰, 精英, 首领 }
    public enum CustomTarget { All, Othter }
    public enum ViewCategory { 本地, 镜像 }

    public class RangerMonoBehaviour : MonoBehaviour
    {
    }

    //一行一条的消息
    public class RangerMessage
    {
        public string cmd;
        public string userID;
        public string name;
        public int mode;
        public CustomTarget target;
        public string rpc;
        public string args;
        public ElementDataEstablish element;
        public bool master;
        public string room;
        public Dictionary<string, string> players;
    }
}
