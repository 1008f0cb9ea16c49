/*
 * Fetches the server's date as a number over HTTP on the time port, returning 0 on any failure,
 * including the three-second timeout.
 */
using System;
using System.Net.Http;

public static class ApiManager
{
    private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

    //服务器日期 yyyyMMdd，取不到时为0
    public static long AcquisitionTime()
    {
        try
        {
            return long.Parse(client.GetStringAsync("http://" + GlobalManager.serverIP + ":" + Consts.TimePort + "/time").Result);
        }
        catch (Exception)
        {
            return 0;
        }
    }
}
