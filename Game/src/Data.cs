/*
 * Keeps the best score for each song and universe pair in a dictionary and turns it into a flat
 * byte array and back. mergeScore updates an entry only when the new score is higher, then calls
 * save. save serializes the whole dictionary and passes it to StorageManager under the name
 * scores.bin. unserialize rebuilds the dictionary from bytes in the same layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class Data {
    public String name;
    public Dictionary<string, Item> data;
    /// <summary>
    /// There is one entry per song and universe pair. Character, stat1 and stat2 come from the same
    /// run that set score.
    /// </summary>
    public struct Item {
        public string songName;
        public int universe;
        public int songLength;
        public int score;
        public int character;
        public int stat1;
        public int stat2;
    }

    public Data() {
        data = new Dictionary<string, Item>();        
    }

    /// <summary>
    /// The layout is a 4-byte entry count, then for each entry a 4-byte name length, the UTF-8 name
    /// bytes and six 4-byte ints in field order, all in the machine's byte order. For example, one
    /// entry named "Ab" takes 4 + (4 + 2 + 24) = 34 bytes.
    /// </summary>
    private byte[] serialize() {
        UTF8Encoding utf8 = new UTF8Encoding();
        byte[] theBits = BitConverter.GetBytes(data.Count).ToArray();
        foreach (var item in data.Values) {
            byte[] theString = utf8.GetBytes(item.songName);
            theBits = theBits
                .Concat(BitConverter.GetBytes(theString.Length))
                .Concat(theString)
                .Concat(BitConverter.GetBytes(item.universe))
                .Concat(BitConverter.GetBytes(item.songLength))
                .Concat(BitConverter.GetBytes(item.score))
                .Concat(BitConverter.GetBytes(item.character))
                .Concat(BitConverter.GetBytes(item.stat1))
                .Concat(BitConverter.GetBytes(item.stat2)).ToArray();
        }
        return theBits;
    }

    public void unserialize(byte[] bits) {
        UTF8Encoding utf8 = new UTF8Encoding();
        // Any current entries are replaced, not merged.
        data = new Dictionary<string, Item>();
        int pos = 0;
        int count = BitConverter.ToInt32(bits, pos);
        pos += 4;
        for (int i = 0; i < count; i++) {
            Item item = new Item();
            int length = BitConverter.ToInt32(bits, pos);
            pos += 4;
            item.songName = utf8.GetString(bits, pos, length);
            pos += length;
            item.universe = BitConverter.ToInt32(bits, pos);
            pos += 4;
            item.songLength = BitConverter.ToInt32(bits, pos);
            pos += 4;
            item.score = BitConverter.ToInt32(bits, pos);
            pos += 4;
            item.character = BitConverter.ToInt32(bits, pos);
            pos += 4;
            item.stat1 = BitConverter.ToInt32(bits, pos);
            pos += 4;
            item.stat2 = BitConverter.ToInt32(bits, pos);
            pos += 4;
            // The key is the name followed by the universe as text, so "Song" and 3 give "Song3",
            // the same key that mergeScore builds.
            data[item.songName + item.universe] = item;
        }
    }

    public void save() {
        StorageManager.instance.save(StorageManager.Content.User,
            "scores.bin",
            serialize());
    }

    public void mergeScore(string songName, int universe, int songLength, int score, int character, int stat1, int stat2) {
        Item value;
        if (data.ContainsKey(songName + universe)) {
            value = data[songName + universe];
        } else {
            value = new Item();
            value.songName = songName;
            value.universe = universe;
            value.songLength = songLength;
            // Starting at -1000 means the first score above that value is stored. songLength is
            // set only here, when the entry is new.
            value.score=-1000;
        }
        // An equal or lower score leaves the entry unchanged and does not save.
        if (value.score < score) {
            value.score = score;
            value.character = character;
            value.stat1 = stat1;
            value.stat2 = stat2;
            data[songName + universe] = value;
            save();
        }
    }
}
