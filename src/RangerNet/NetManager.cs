using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;

namespace RangerNet
{
    public class NetManager : MonoBehaviour
    {
        private readonly ConcurrentQueue<string> queue = new ConcurrentQueue<string>();

        void Start()
        {
            try
            {
                TcpClient client = new TcpClient();
                client.Connect(GlobalManager.serverIP, Consts.BattlePort);
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream);
                RangerNetwork.writer = new StreamWriter(stream) { AutoFlush = true };
                new Thread(() =>
                {
                    try
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            queue.Enqueue(line);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    queue.Enqueue(null);
                }) { IsBackground = true }.Start();
            }
            catch (Exception)
            {
                queue.Enqueue(null);
            }
        }

        void Update()
        {
            //战斗中重放还在等待的消息
            if (RangerHandle.isInBattleScene && RangerHandle.cache.Count > 0)
            {
                RangerNetwork.JoinBattleScene();
            }
            string line;
            while (queue.TryDequeue(out line))
            {
                //连不上或已断线：移除自己，主页再次加载时重新连接
                if (line == null)
                {
                    Destroy(gameObject);
                    return;
                }
                RangerHandle.Handle(JsonConvert.DeserializeObject<RangerMessage>(line));
            }
        }
    }
}
