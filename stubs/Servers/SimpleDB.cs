// Stand-in for the friends-scores store the game keeps on Amazon SimpleDB (SimpleDBManager: one item per Facebook id,
// holding that player's best score per battle), which cannot be had. It keeps the items on this machine, in
// Application.persistentDataPath/simpledb.txt ("facebook_id battle score" a line); a new store starts from the
// friends' scores in FriendsScores.txt beside this file. Every answer comes on the next frame, through the engine loop,
// as a reply from the network would. Nothing dials out.
using System;
using System.Collections.Generic;
using System.IO;

public static class SimpleDB
{
    private const string STORE_FILE = "simpledb.txt";
    private const string SEED_FILE = "FriendsScores.txt";

    /// <summary>
    /// Writes the best scores (battle to score) of one player over what the store held for that player.
    /// </summary>
    public static void PutScores(string facebookId, Dictionary<int, int> scores)
    {
        Log("PutScores " + facebookId + " " + scores.Count + " battles");
        Dictionary<string, Dictionary<int, int>> items = Read();
        items[facebookId] = new Dictionary<int, int>(scores);

        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, Dictionary<int, int>> item in items)
            foreach (KeyValuePair<int, int> score in item.Value)
                lines.Add(item.Key + " " + score.Key + " " + score.Value);
        File.WriteAllLines(StorePath(), lines);
    }

    /// <summary>
    /// Asks for the scores of the given players; callback gets, on the next frame, each of them the store holds.
    /// </summary>
    public static void GetScores(string[] facebookIds, Action<Dictionary<string, Dictionary<int, int>>> callback)
    {
        Log("GetScores " + string.Join(",", facebookIds));
        UnityEngine.Engine.Post(() =>
        {
            Dictionary<string, Dictionary<int, int>> items = Read();
            Dictionary<string, Dictionary<int, int>> found = new Dictionary<string, Dictionary<int, int>>();
            foreach (string id in facebookIds)
                if (items.ContainsKey(id))
                    found[id] = items[id];
            Log("-> scores of " + found.Count + " players");
            callback(found);
        });
    }

    private static string StorePath()
    {
        return Path.Combine(UnityEngine.Application.persistentDataPath, STORE_FILE);
    }

    private static Dictionary<string, Dictionary<int, int>> Read()
    {
        string path = StorePath();
        if (!File.Exists(path))
            path = Path.Combine(UnityEngine.Engine.rootPath, "stubs", "Servers", SEED_FILE);

        Dictionary<string, Dictionary<int, int>> items = new Dictionary<string, Dictionary<int, int>>();
        foreach (string raw in File.ReadAllLines(path))
        {
            string[] words = raw.Trim().Split(' ');
            if (words.Length != 3 || words[0].StartsWith("#"))
                continue;
            if (!items.ContainsKey(words[0]))
                items[words[0]] = new Dictionary<int, int>();
            items[words[0]][int.Parse(words[1])] = int.Parse(words[2]);
        }
        return items;
    }

    private static void Log(string message)
    {
        UnityEngine.Debug.Log("[SimpleDB] " + message);
    }
}
