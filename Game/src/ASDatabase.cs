using System;
using System.IO;
using UnityEngine;

public class ASDatabase {

    // This database is for persistent structured data

    // These data have moved from playerpref xml hacks to somewhere a bit more sensible

    SQLiteDB db;

    SQLiteQuery songSelect;
    SQLiteQuery songInsert;
    SQLiteQuery artistSelect;
    SQLiteQuery artistInsert;
    SQLiteQuery songCounter;
    SQLiteQuery songByID;

    static ASDatabase _instance;

    public ASDatabase() {
        if (_instance != null) {
            Debug.LogError("ASDatabase.cs DOH: tried to create a second singleton");
            return;
        }
        OneTimeInit();
        _instance = this;
    }

    public void Shutdown() {
        if (db != null) {
            db.Close();
            db = null;
        }
    }

    private void OneTimeInit() {
        string dir = Application.persistentDataPath;
        string filename = "AudiosurfMusicLibrary.aml";
        string path = dir + "/" + filename;

        // Copy from the installation directory to the persistent data directory, if necessary
        if (File.Exists(path) == false) {

            byte[] bytes = null;

            string wwwPath;
            // Hack to use streamingAssetsPath across platforms
            // Althought, that being said, iOS still maintains that its path cannot be used in this hack - but, it isn't.
#if UNITY_ANDROID && !UNITY_EDITOR
            wwwPath = Application.streamingAssetsPath + "/" + filename;
#elif UNITY_IPHONE
            wwwPath = "file://" + Application.dataPath + "/Raw/" + filename;
#else
			wwwPath = "file://" + Application.streamingAssetsPath + "/" + filename;
#endif
            WWW www = new WWW(wwwPath);
            while (www.isDone == false) {
                // block
            }
            bytes = www.bytes;

            if (bytes != null) {
                // write it out
                try {
                    using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write)) {
                        fs.Write(bytes, 0, bytes.Length);
                    }
                    db = new SQLiteDB();
                    db.Open(path);
                }
                catch (Exception e) {
                    db = null;
                    Debug.LogError("Sqlite creation problem. " + e.ToString());
                }
            }

            www.Dispose();
        }
        else {
            try {
                db = new SQLiteDB();
                db.Open(path);
            }
            catch (Exception e) {
                db = null;
                Debug.LogError("Sqlite creation problem. " + e.ToString());
            }
        }
    }

    private int GetArtistID(Song theSong) {
        int retVal = -1;
        string theArtist = theSong.artist.Name.ToLower();

        if (artistSelect == null)
            artistSelect = new SQLiteQuery(db, "SELECT * FROM artists WHERE name=?");

        artistSelect.Bind(theArtist);
        if (artistSelect.Step()) {
            retVal = artistSelect.GetInteger("artistid");
        }
        artistSelect.Reset();
        if (retVal < 0) {
            // not found, so insert
            if (artistInsert == null)
                artistInsert = new SQLiteQuery(db, "INSERT INTO artists (name) VALUES (?)");
            artistInsert.Bind(theArtist);
            artistInsert.Step();
            retVal = (int)db.LastInsertRowId();
            artistInsert.Reset();
        }

        return retVal;
    }

    public Song GetRandomSong() {
        Song retVal = null;

        // get total count of songs

        if (songCounter == null)
            songCounter = new SQLiteQuery(db, "SELECT COUNT(*) AS n FROM songs;");

        int numSongs = 0;
        if (songCounter.Step()) {
            if (songCounter.IsNULL("n") == false) {
                numSongs = songCounter.GetInteger("n");
            }
        }
        songCounter.Reset();

        if (numSongs > 0) {
            // pick a random one of these 

            if (songByID == null) {
                songByID = new SQLiteQuery(db, "SELECT * FROM songs WHERE songid=?");
            }

            songByID.Bind(UnityEngine.Random.Range(1, numSongs + 1));
            if (songByID.Step()) {
                if (songByID.IsNULL("path") == false) {
                    string pathToSong = songByID.GetString("path");
                    retVal = Music.Instance.GetSongWithMetaData(pathToSong);
                }
            }
            songByID.Reset();
        }

        return retVal;
    }

    public void AddSong(Song theSong) {

        if (theSong.Path.StartsWith("http")) {
            // we don't store this in the database
            return;
        }
        if (theSong.Path.StartsWith("sc")) {
            // we don't store this in the database
            return;
        }

#if UNITY_IPHONE
        if(theSong.Path.Contains(Music.Instance.gameLibraryPath) == false)
        {
            return;
        }
#endif


        int theArtistId = GetArtistID(theSong);
        int theSongID = -1;

        if (theArtistId >= 0) {

            string theLowerCaseSongName = theSong.Name.ToLower();

            if (songSelect == null)
                songSelect = new SQLiteQuery(db, "SELECT * FROM songs WHERE artistid=? AND name=? AND duration=?");

            songSelect.Bind(theArtistId);
            songSelect.Bind(theLowerCaseSongName);
            songSelect.Bind(Mathf.RoundToInt(theSong.DurationSeconds));
            if (songSelect.Step()) {
                if (songSelect.IsNULL("songid") == false) {
                    theSongID = songSelect.GetInteger("songid");
                    // already there
                }
            }
            songSelect.Reset();

            if (theSongID < 0) {

                if (songInsert == null)
                    songInsert = new SQLiteQuery(db, "INSERT INTO songs (name, artistid, duration, path) VALUES (?, ?, ?, ?)");

                songInsert.Bind(theLowerCaseSongName);
                songInsert.Bind(theArtistId);
                songInsert.Bind(Mathf.RoundToInt(theSong.DurationSeconds));
                songInsert.Bind(theSong.Path);
                songInsert.Step();
                songInsert.Reset();
                theSongID = (int)db.LastInsertRowId();
            }
        }
        else {
            Debug.LogError("Failed to find/insert artist while adding song to db");
        }
    }

    public static ASDatabase instance
    {
        get
        {
            if (_instance == null) {
                new ASDatabase();
            }
            return _instance;
        }
    }
}
