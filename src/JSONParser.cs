/*
 * Fetches the content database JSON, saves a copy on disk and builds from it an in-memory db_data
 * of hotspots, their resource items and galleries. DownloadServerData picks the remote path, falls
 * back to the saved SAVEDDATA/db.txt when the request fails or answers with an HTML page, then
 * runs ParseMenuElements and raises dbReady. Other code reads the result through the static
 * instance and myDB, and dbReady is false from the start of a download until parsing has finished.
 * Parsing also works out each item's local file paths under persistentDataPath/WR/Contents and
 * creates those folders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using SimpleJSON;

/// <summary>
/// Serve sia per parsare in scena ma anche per recuperare il menù negli hotspot
/// </summary>
public class JSONParser : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is valid only after this component has awoken; with several copies
    /// the last one to wake wins.
    /// </summary>
    public static JSONParser	instance;

    /// <summary>
    /// Cleared when DownloadServerData starts and set only after parsing completes; with no network
    /// and no saved copy, or if parsing throws, it stays false.
    /// </summary>
    public bool dbReady;

    public db_data myDB;

    /// <summary>
    /// When true, DownloadServerData requests URL_TEST_DB and ignores URL_DB_USED; as a public
    /// serialized field, the Inspector value overrides this default.
    /// </summary>
    public bool isTest = true;

    private static string URL_TEST_DB = "evnetor/db/testing/latest/db.json";

    [HideInInspector]
    public string URL_S3_DB = "db/release/db.json";

    [HideInInspector]
    public string URL_S3_DB_TEST = "db/test/db.json";

    [HideInInspector]
    public string URL_S3_DB_PRERELEASE = "db/beta/db.json";

    /// <summary>
    /// Remote path actually requested when isTest is false; left empty it becomes URL_S3_DB on the
    /// first download, so set it beforehand to pick another path such as URL_S3_DB_TEST.
    /// </summary>
    [HideInInspector]
    public string URL_DB_USED = string.Empty;

    #region SUBCLASS
    /// <summary>
    /// Root of the parsed database; resourceBasePath keeps only scheme and host, while
    /// resourceBaseFolder holds the rest of the URL path and prefixes every remote_* path. The
    /// constructor leaves resourceBaseFolder, homeBgPath and shareText null until ParseMenuElements
    /// sets them.
    /// </summary>
    public class db_data
    {
        public long updated;
        public string version;
        public string resourceBasePath;
        public string resourceBaseFolder;
        public bool homeBgDefault;
        public string homeBgPath;
        public List<hotspot> hotspots;
        public List<gallery> gallerys;
        public string shareText;

        public db_data()
        {
            this.updated = 0;
            this.version = string.Empty;
            this.resourceBasePath = string.Empty;							
            this.hotspots = new List<hotspot>();
            this.gallerys = new List <gallery>();
        }
    }

    /// <summary>
    /// One entry of the JSON "hotspots" array, with its resources collected in items; the angles
    /// and priority come from the "position" object.
    /// </summary>
    public class hotspot
    {
        public string 	id;
        public string 	type;
        public bool	  	info_featured;
        public string	info_title;
        public int    	position_priority;
        public bool   	position_override;
        public float   	position_h_angle;
        public float  	position_v_angle;
        public List<item> items;
        public List<item_gallery> items_gallery;

        public hotspot()
        {
            this.id 				= string.Empty;
            this.type 				= string.Empty;
            this.info_featured 		= false;
            this.info_title 		= string.Empty;
            this.position_priority 	= 0;
						this.position_override 	= false;
            this.position_h_angle 	= 0;
            this.position_v_angle 	= 0;	
            this.items 				= new List<item>();
            this.items_gallery 		= new List<item_gallery>();	
        }

        public void Print()
        {
            Debug.Log("***************\n*    HOTSPOT     *\nid = " + id + "\ntype = " + type + "\ninfo_featured = "+ info_featured+ 
              "\ninfo_title = " + info_title+
              "\nposition_priority = " + position_priority + 
              "\nposition_override = " + position_override + 
              "\nposition_h_angle = " + position_h_angle + 
              "\nposition_v_angle = " + position_v_angle +
              "\nitems_count = " + items.Count +
              "\nitems_gallery_count = " + items_gallery.Count +
              "\n***************");
        }
    }

    /// <summary>
    /// One resource of a hotspot. For type "gallery" ParseMenuElements fills only id, type, title,
    /// priority, local_folder and the cover and category-image fields; all others keep the
    /// constructor values. The *_timestamp fields hold the version strings read from the JSON, and
    /// local_content_4k_timestamp and the image-category fields start null because the constructor
    /// does not set them.
    /// </summary>
    public class item
    {
        public string 	id;
        public string 	type;
        public string 	title;
        public string 	subtitle;
        public string 	info_description;
        public string 	info_length;
        public bool 	info_4k = false;
        public int 		info_mb;
        public string   shot_author = "";
        public string   shot_desctiption ="";
        public string   shot_latitude ="";
        public string   shot_longitude ="";
        public string   shot_month ="";
        public string   shot_year ="";
        public int 		info_suggestedfov;
        public string 	priority;
        public string 	remote_content_path;
        public string 	remote_content_4k_path;
        public string 	remote_contentstr_path;
        public string 	local_content_timestamp;
        public string 	local_content_4k_timestamp;
        public string 	local_content_path;
        public string 	local_content_4k_path;
        public string 	local_folder;
        public bool 	local_content_downloaded = false;
        public bool 	local_content_4k_downloaded = false;
        public string 	remote_cover_path;
        public string 	local_cover_path;
        public string 	local_cover_timestamp;

        public string	remote_image_category_path;
        public string	local_image_category_path;
        public string	local_image_category_timestamp;

        public string 	external_facebook;
        public string 	external_web;
        public string 	external_youtube;
        public List<string> tags;
        public List<string> item_galleries;

        public item ()
        {
            this.id 					= string.Empty;
            this.type 					= string.Empty;
            this.title 					= string.Empty;
            this.subtitle				= string.Empty;
            this.info_description		= string.Empty;
            this.info_length			= string.Empty;
            this.info_4k 				= false;
            this.info_mb 				= 0;
            this.shot_author			= string.Empty;
            this.shot_desctiption		= string.Empty;
            this.shot_latitude			= string.Empty;
            this.shot_longitude			= string.Empty;
            this.shot_month				= string.Empty;
            this.shot_year				= string.Empty;
            this.info_suggestedfov 		= 0;
            this.priority 				= string.Empty;
            this.remote_content_path	= string.Empty;
            this.remote_content_4k_path	= string.Empty;
            this.remote_contentstr_path	= string.Empty;
            this.local_content_path		= string.Empty;
            this.local_content_4k_path	= string.Empty;
            this.local_content_timestamp=string.Empty;
            this.local_folder			= string.Empty;
            this.local_content_downloaded = false;
            this.local_content_4k_downloaded = false;
            this.remote_cover_path		= string.Empty;
            this.local_cover_path 		= string.Empty;
            this.local_cover_timestamp	= string.Empty;
            this.external_facebook		= string.Empty;
            this.external_web			= string.Empty;
            this.external_youtube 			= string.Empty;
            this.tags					= new List<string> ();
            this.item_galleries			= new List<string> ();
        }

        public void Print()
        {
            Debug.Log("***************\n*    ITEM     *\nid = " + id + 
              "\ntype = " + type +
              "\ntitle = " + title + 
              "\nsubtitle = " + subtitle + 
              "\ninfo_description = " + info_description + 
              "\ninfo_length = " + info_length + 
              "\ninfo_4k = " + info_4k + 
              "\ninfo_mb = " + info_mb + 
              "\nshot_author = " + shot_author + 
              "\nshot_desctiption = " + shot_desctiption + 
              "\nshot_latitude = " + shot_latitude + 
              "\nshot_longitude = " + shot_longitude + 
              "\nshot_month = " + shot_month + 
              "\nshot_year = " + shot_year + 
              "\ninfo_suggestedfov = " + info_suggestedfov + 
              "\npriority = " + priority + 
              "\nremote_path = " + remote_content_path +
              "\nremote_stream_path = " + remote_contentstr_path +
                "\ncover_path = " + remote_cover_path +
              "\nexternal_facebook = " + external_facebook +
              "\nexternal_web = " + external_web +
              "\nexternal_youtube = " + external_youtube +
              "\ntags_count = " + tags.Count +
              "\ngalleries_count = " + item_galleries.Count +
              "\n***************");
        }
    }

    /// <summary>
    /// Its constructor leaves remote_img_category and local_img_category null.
    /// </summary>
    public class item_gallery
    {
        public string 	id;
        public string 	name;
        public string 	type;
        public string 	title;
        public string 	local_folder;

        public string 	remote_cover_path;
        public string 	local_cover_path;
        public string 	local_cover_timestamp;

        public string 	remote_img_category;
        public string 	local_img_category;

        public item_gallery ()
        {
            this.id 					= string.Empty;
            this.name 					= string.Empty;
            this.type 					= string.Empty;
            this.title 					= string.Empty;
            this.local_folder			= string.Empty;
            this.remote_cover_path		= string.Empty;
            this.local_cover_path 		= string.Empty;
            this.local_cover_timestamp	= string.Empty;
        }

        public void Print()
        {
            Debug.Log("***************\n*    ITEM_GALLERY     *\nid = " + id + 
              "\nname = " + name +
              "\ntype = " + type + 
              "\ntitle = " + title + 
              "\ncover_path = " + remote_cover_path +
              "\n***************");
        }
    }

    /// <summary>
    /// One entry of the JSON "galleries" array; backgroundPath already carries the
    /// resourceBaseFolder prefix.
    /// </summary>
    public class gallery
    {
        public string backgroundPath;
        public string backgroundVersion;
        public string description;
        public string id;
        public string name;
    }

    #endregion

    void Awake()
    {
        instance = this;
    }

    void Start ()
    {
    }

    /// <summary>
    /// Coroutine: start it with StartCoroutine and wait for dbReady before reading myDB.
    /// </summary>
    public IEnumerator DownloadServerData()
    {
        dbReady = false;
        #region create directory for local db        
        // The folder must exist before db.txt is written below.
        if (!Directory.Exists (Application.persistentDataPath + "/SAVEDDATA/"))
        {
            Directory.CreateDirectory (Application.persistentDataPath + "/SAVEDDATA/");            
        }
        #endregion

        string _toBeParsed = string.Empty;

        // Defaults to the release path only when nothing was chosen earlier; a value set before
        // this call is kept.
        if (string.IsNullOrEmpty(URL_DB_USED)) {
            URL_DB_USED = URL_S3_DB;
        }

        WWW www = null;
        if (!isTest) {
            www = new WWW (AmazonS3Url.instance.prepareRequest(URL_DB_USED));
        }
        else {
            www = new WWW (AmazonS3Url.instance.prepareRequest(URL_TEST_DB));
        }

        yield return www;

        bool error = false;

        // A transport error, or any body containing the text "html" (taken as an error page rather
        // than JSON), counts as failure and switches to the saved copy.
        if (!string.IsNullOrEmpty (www.error))
        {               
            Debug.LogError ("Errore di connessione col server!\n" + www.error + "\n" + www.url);
            error = true;
        }
        else if (www.text.Contains ("html"))
        {            
            Debug.LogError ("Il server risponde "+www.text);
            error = true;
        }

        if (!error)
        {
            if (Application.isEditor)
            {
                Debug.Log("<color=green>Dati scaricati da WEB!</color>");
            }
            // Each good download overwrites the saved copy, so a later offline start parses the
            // latest database received.
            File.WriteAllText (Application.persistentDataPath + "/SAVEDDATA/db.txt", www.text);
            _toBeParsed = www.text;
        }
        else
        {            
            // Neither server nor saved copy: the coroutine ends here, leaving dbReady false and
            // myDB as it was.
            if (!File.Exists (Application.persistentDataPath + "/SAVEDDATA/db.txt"))
            {
                if (Application.isEditor)
                {
                    Debug.Log("<color=green>Nessun BD locale!</color>");
                }
                yield break;
            }

            if (Application.isEditor)
            {
                Debug.Log("<color=green>Dati caricati da FILE!</color>");
            }
            _toBeParsed = File.ReadAllText (Application.persistentDataPath + "/SAVEDDATA/db.txt");            
        }

        // Yielding the IEnumerator runs ParseMenuElements as a nested coroutine and waits for it,
        // so dbReady turns true only after myDB has been rebuilt.
        yield return ParseMenuElements (_toBeParsed);
        dbReady = true;
    }

    /// <summary>
    /// Replaces myDB with a new db_data rather than merging into it, and does all the parsing in
    /// one frame before its single yield.
    /// </summary>
    IEnumerator ParseMenuElements (string _jsonData)
    {
        myDB = new db_data ();
        hotspot tmpHotspot = new hotspot();
        gallery tmpGallery = new gallery();
        item 	tmpItem = new item ();
        JSONNode root = JSON.Parse (_jsonData);

        // The value is cast to int before being stored in the long field.
        myDB.updated 				= (int)root ["updated"];
        myDB.version 				= (string)root ["fileVersion"];    
        myDB.resourceBasePath 		= "https://"+ root ["resourceBasePath"].Value.Replace("https://","").Split("/"[0])[0];
        myDB.resourceBaseFolder 	= root ["resourceBasePath"].Value.Replace("https://","").Substring(root ["resourceBasePath"].Value.Replace("https://","").IndexOf("/") + 1);
        // bool.Parse accepts only "true" or "false" in any case; anything else throws and stops
        // the parse. When the default is used, homeBgPath stays empty.
        myDB.homeBgDefault 			= bool.Parse ((string)root ["homeBgDefault"]);
        myDB.homeBgPath 			= myDB.homeBgDefault ? string.Empty : myDB.resourceBaseFolder + root ["homeBgPath"].Value;
        myDB.shareText				= (string)root ["shareText"];
				
        JSONArray array = root ["hotspots"].AsArray;
        for (int i = 0; i < array.Count; i++) {
            tmpHotspot = new hotspot ();
            // Each element is re-parsed from its text, so N1 is a separate tree.
            JSONNode N1 = JSON.Parse (array [i].ToString ());		
            tmpHotspot.id 					= (string)N1 ["id"];
            tmpHotspot.type 				= (string)N1 ["type"];
            // bool.Parse and int.Parse throw on missing or malformed values, which ends the whole
            // parse, unlike the per-entry try blocks used for galleries.
            tmpHotspot.info_featured 		= bool.Parse ((string)N1 ["info"] ["featured"]);
            tmpHotspot.info_title 			= (string)N1 ["info"] ["title"];
            tmpHotspot.position_priority 	= int.Parse ((string)N1 ["position"] ["priority"]);
						tmpHotspot.position_override 	= bool.Parse ((string)N1 ["position"] ["coordinates"] ["override-priority"]);
            tmpHotspot.position_h_angle 	= (float)N1 ["position"] ["coordinates"] ["horizontal-angle"];
            tmpHotspot.position_v_angle 	= (float)N1 ["position"] ["coordinates"] ["vertical-angle"];		

            JSONArray itemsarray = N1 ["resources"].AsArray;
            for (int j = 0; j < itemsarray.Count; j++) {															
                tmpItem = new item ();
                JSONNode N2 			= JSON.Parse (itemsarray [j].ToString ());
                tmpItem.type 			= (string)N2 ["type"];
                tmpItem.id 				= (string)N2 ["id"];
                tmpItem.title 			= (string)N2 ["title"];

                // Items of type "gallery" skip every video and shot field guarded this way; their
                // values stay as set by the constructor.
                if (tmpItem.type != "gallery")
                {
                    tmpItem.subtitle 		= (string)N2 ["subtitle"];
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.info_description = (string)N2 ["info"] ["description"];
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.info_length 	= N2 ["info"] ["length"].Value;	
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.info_4k 		= (bool)N2 ["info"] ["4k"];
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.info_mb 		= (int)N2 ["info"] ["mb"];
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.shot_author     = (string)N2 ["info"]["shot"]["author"]; 
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.shot_desctiption = (string)N2 ["info"]["shot"]["geo"]["description"];
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.shot_latitude   = (string)N2 ["info"]["shot"]["geo"]["latitude"]; 
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.shot_longitude  = (string)N2 ["info"]["shot"]["geo"]["longitude"]; 
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.shot_month      = (string)N2 ["info"]["shot"]["month"]; 
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.shot_year       = (string)N2 ["info"]["shot"]["year"]; 
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.info_suggestedfov 	= (int)N2 ["info"] ["suggestedfov"];    
                }

                // Priority is read for every type, galleries included.
                tmpItem.priority 		= (string)N2 ["priority"];

                if (tmpItem.type != "gallery")
                {
                    tmpItem.remote_content_path 	= myDB.resourceBaseFolder + N2 ["remotePath"].Value;
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.remote_content_4k_path  = myDB.resourceBaseFolder + N2 ["remote4KPath"].Value;
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.remote_contentstr_path	= myDB.resourceBaseFolder + N2 ["remotePathStream"].Value;
                }

                // Create local folder if necessary
                if (tmpItem.type != "gallery")
                {
                    // Mirrors the folder part of remotePath: hotspot "h1", item "i7" and
                    // remotePath "videos/hd/clip.mp4" give ".../WR/Contents/h1/i7/videos/hd".
                    // remotePath must contain a "/", because with none Substring receives a length
                    // of -1 and throws.
                    tmpItem.local_folder 			= Application.persistentDataPath + "/WR/Contents/" + tmpHotspot.id + "/" + tmpItem.id + "/" + N2 ["remotePath"].Value.Substring (0, N2 ["remotePath"].Value.LastIndexOf ("/"));                    
                }
                else
                {
                    // Gallery items have no content file, so their covers go into a fixed "Cover"
                    // subfolder.
                    tmpItem.local_folder = Application.persistentDataPath + "/WR/Contents/" + tmpHotspot.id + "/" + tmpItem.id + "/Cover";
                }

                // Folders are created while parsing, so every item leaves a directory on disk even
                // before anything is downloaded.
                if (!Directory.Exists (tmpItem.local_folder))
                {
                    Directory.CreateDirectory (tmpItem.local_folder);
                }

                if (tmpItem.type != "gallery")
                {
                    // Appends the last segment of remotePath; with the example above this is
                    // ".../h1/i7/videos/hd/clip.mp4".
                    tmpItem.local_content_path 		= tmpItem.local_folder + "/" + N2 ["remotePath"].Value.Split (char.Parse("/"))[N2 ["remotePath"].Value.Split (char.Parse("/")).Length - 1];
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.local_content_4k_path 	= tmpItem.local_folder + "/" + N2 ["remote4KPath"].Value.Split (char.Parse("/"))[N2 ["remote4KPath"].Value.Split (char.Parse("/")).Length - 1];
                }

                // If reading either version throws, both are set to "0".
                try
                {
                    if (tmpItem.type != "gallery")
                    {
                        tmpItem.local_content_timestamp = N2 ["hdVersion"].Value;
                    }
                    if (tmpItem.type != "gallery")
                    {
                        tmpItem.local_content_4k_timestamp = N2 ["4kVersion"].Value;
                    }
                }
                catch
                {                    
                    if (tmpItem.type != "gallery")
                    {
                        tmpItem.local_content_timestamp = "0";
                    }                    
                    if (tmpItem.type != "gallery")
                    {
                        tmpItem.local_content_4k_timestamp = "0";
                    }
                }

                // Cover paths are built for every type, galleries included, by taking the file
                // name from coverPath and placing it in local_folder.
                tmpItem.remote_cover_path 		= myDB.resourceBaseFolder + N2 ["coverPath"].Value;
                tmpItem.local_cover_path 		= tmpItem.local_folder + "/" + N2 ["coverPath"].Value.Split(char.Parse("/")) [N2 ["coverPath"].Value.Split(char.Parse("/")).Length - 1];
                try
                {
                    tmpItem.local_cover_timestamp = N2 ["coverVersion"].Value;
                }
                catch
                {                    
                    tmpItem.local_cover_timestamp = "0";
                }

                // Same pattern as the cover: the remote path gets the folder prefix, and the local
                // path reuses the last segment in local_folder.
                tmpItem.remote_image_category_path = myDB.resourceBaseFolder + N2 ["imageCategoryPath"].Value;
                tmpItem.local_image_category_path = tmpItem.local_folder + "/" + N2 ["imageCategoryPath"].Value.Split(char.Parse("/")) [N2 ["imageCategoryPath"].Value.Split(char.Parse("/")).Length - 1];
                try
                {
                    tmpItem.local_image_category_timestamp = N2 ["imageCategoryVersion"].Value;
                }
                catch
                {                    
                    tmpItem.local_image_category_path = "0";
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.external_facebook   = (string)N2 ["external"] ["facebooklink"];
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.external_web 		= (string)N2 ["external"] ["web"];
                }

                if (tmpItem.type != "gallery")
                {
                    tmpItem.external_youtube 	= (string)N2 ["external"] ["youtubelink"];
                }

                // Tags and gallery ids are added without duplicates; an exception here is only
                // logged, and the item keeps whatever it collected so far.
                if (tmpItem.type != "gallery")
                {
                    try
                    { 
                        JSONArray tagsarray = N2 ["tags"].AsArray;
                        for (int k = 0; k < tagsarray.Count; k++)
                        {
                            if (!tmpItem.tags.Contains((string)tagsarray [k]))
                            {
                                tmpItem.tags.Add ((string)tagsarray [k]);
                            }
                        }
                        // The same variable now walks the item's "gallery" array, whose ids go
                        // into item_galleries.
                        tagsarray = N2 ["gallery"].AsArray;
                        for (int k = 0; k < tagsarray.Count; k++)
                        {
                            if (!tmpItem.item_galleries.Contains ((string)tagsarray [k]))
                                tmpItem.item_galleries.Add ((string)tagsarray [k]);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Problemi a creare la gallery\n"+e.Message);
                    }
                }
                                
                // The item is added even when reading its tags failed.
                tmpHotspot.items.Add (tmpItem);
            }
            myDB.hotspots.Add (tmpHotspot);
        }

        //GALLERY
        array = root ["galleries"].AsArray;
        // Each gallery entry has its own try, so a bad one is logged and skipped while the rest
        // still load.
        for (int i = 0; i < array.Count; i++) {
            try
            {
                tmpGallery = new gallery ();
                JSONNode N1 = JSON.Parse (array [i].ToString ());
                tmpGallery.backgroundPath   = myDB.resourceBaseFolder + (string)N1 ["backgroundPath"];
                tmpGallery.backgroundVersion = (string)N1 ["backgroundVersion"];
                tmpGallery.description = (string)N1 ["description"];
                tmpGallery.id = (string)N1 ["id"];
                tmpGallery.name = (string)N1 ["name"];
                myDB.gallerys.Add(tmpGallery);
            }
            catch (Exception e)
            {
                Debug.LogError("Problemi a creare 1 gallery: " + array[i].ToString() + "\n" + e.Message);
            }
        }

        // Dropping the temporary references before GC.Collect and Resources.UnloadUnusedAssets
        // lets the intermediate JSON trees be freed; the unload is started but not awaited.
        tmpItem = null;
        tmpHotspot = null;

        GC.Collect ();
        Resources.UnloadUnusedAssets ();
        yield return null;
    }
}
