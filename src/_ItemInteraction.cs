/*
 * Drives one selectable content item in a Unity scene. It loads the item's cover, its extra covers
 * and its category image into textures, fills a shared info panel, and downloads or deletes the
 * item's regular and 4K content files. SetDownloadCover, DownloadContentNet and
 * DownloadContentNet_4k start the requests, and Update polls for their results each frame. Update
 * then applies textures, writes cache files, renames finished downloads and refreshes the panel
 * buttons through InitItem. Gaze calls to SetGazedAt and SetPlayMe feed Update's fade and fill
 * timers, and a full fill opens the info panel through OnBtn_ShowInfoContent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

[RequireComponent(typeof(Collider))]
public class _ItemInteraction : MonoBehaviour
{

    /// <summary>
    /// Awake assigns this, so with several items in the scene it holds whichever item woke last.
    /// </summary>
    private static _ItemInteraction instance;

    public Image imgItemPlay;

    /// <summary>
    /// Opacity of the play icon. Update raises it toward 1 while gazed and lowers it to a floor of
    /// 0.3 otherwise.
    /// </summary>
    private float _alphaImage = 0.3f;
    private bool _gazed;
    public Image imgProgressBgd, imgProgressColor;
    /// <summary>
    /// Set by SetPlayMe. While it is true, Update grows _progressValue, and reaching 1 opens the
    /// info panel.
    /// </summary>
    private bool _playme;
    private float _alphaProgress;
    /// <summary>
    /// Fill fraction from 0 to 1, shown on imgProgressColor. It is reset to 0 whenever _playme is
    /// false.
    /// </summary>
    private float _progressValue;
    /// <summary>
    /// Fill rate per second. With 1, a continuous gaze takes about one second to open the panel;
    /// with 2, about half a second.
    /// </summary>
    public float _speedLoading = 1;
    /// <summary>
    /// The entry whose data the panel shows and whose files are downloaded. NextItem and PrewItem
    /// replace it with an entry of myItems.
    /// </summary>
    public JSONParser.item myItem;

    /// <summary>
    /// Awake replaces this with a new empty list, so entries must be added after Awake.
    /// DownloadSubCover skips index 0.
    /// </summary>
    public List<JSONParser.item> myItems;
    /// <summary>
    /// Position of myItem inside myItems, used by NextItem and PrewItem. It wraps at both ends.
    /// </summary>
    public int selectedItemsPage;
    WWW www;
    /// <summary>
    /// DownloadContentNet and Completed write these three flags, and Update reads them to drive the
    /// panel. Completed sets isCancelled together with isDownloadCompleted on a cancel or error.
    /// </summary>
    bool isDownloading;
    bool isCancelled;
    bool isDownloadCompleted;
    /// <summary>
    /// Fraction from 0 to 1, written by ProgressChanged and shown by Update while isDownloading is
    /// true.
    /// </summary>
    public float progressDownload;
    WebClient webClient;
    bool downloadCover;
    bool isCoverLoaded;
    WebClient webClientCover;
    public GameObject goCanvasInfo;
    [HideInInspector]
    public canvasInfo_mgr uiInfoMgr;
    public Button btn2DContentInfo;
    /// <summary>
    /// Placeholder until Start stores the result of CheckAvailableSpace. It is compared directly
    /// with info_mb.
    /// </summary>
    private int diskspace = 100000;

    void ShowInfoContent()
    {
        // Only one info panel is shown at a time. The panel recorded by the item that last opened
        // one is hidden before this one is filled.
        if (UI_Mgr.instance.goItemInfoPanelSelected != null)
        {
            UI_Mgr.instance.goItemInfoPanelSelected.SetActive(false);
        }

        // Type strings map to sprite slots: video 0, photosphere 1, gallery 2. Any other type
        // keeps the button's current sprite.
        if (myItem.type == "video")
        {
            uiInfoMgr.goBtnPlay.GetComponent<Image>().sprite = UI_Mgr.instance.imgItemType[0];
        } else if (myItem.type == "photosphere")
        {
            uiInfoMgr.goBtnPlay.GetComponent<Image>().sprite = UI_Mgr.instance.imgItemType[1];
        } else if (myItem.type == "gallery")
        {
            uiInfoMgr.goBtnPlay.GetComponent<Image>().sprite = UI_Mgr.instance.imgItemType[2];
        }
        

        uiInfoMgr.myItem = myItem;
        // The preview starts as a default sprite. If a cached cover exists, it is read from disk,
        // and Update swaps it in once wwwCoverInfo is done.
        uiInfoMgr.imgPreview.sprite = UI_Mgr.instance.imgInfoCover[0];
        if (File.Exists(myItem.local_cover_path))
        {
            wwwCoverInfo = new WWW("file://" + myItem.local_cover_path);
        }
        uiInfoMgr.txtTitolo.text = myItem.title;
        uiInfoMgr.txtSottotitolo.text = myItem.subtitle;
        uiInfoMgr.txtDescrizione.text = myItem.info_description;

        // Free space is read again each time the panel opens, so the size warning reflects the
        // current disk state.
        diskspace = SimpleDiskUtils.DiskUtils.CheckAvailableSpace(true);
        string sizemb = string.Empty;
        // Example: info_mb 200 with diskspace 5000 gives "<color=#0058a5>200MB</color>", and
        // info_mb 80 gives "80MB". If info_mb exceeds diskspace, an orange localized warning
        // replaces the size.
        if (myItem.info_mb > diskspace)
        {
            sizemb = "<color=orange>" + Languages.instance.infoAltreInfo1[UI_Mgr.instance.lingua] + "</color>";
        }
        else
        {
            sizemb = (myItem.info_mb > 150 ? "<color=#0058a5>" : string.Empty) + myItem.info_mb.ToString() + "MB" + (myItem.info_mb > 150 ? "</color>" : string.Empty);
        }

        // The localized template carries AAA and BBB markers, replaced by the shot description and
        // by "month year". The size text is appended, and for videos a second localized line ends
        // with info_length.
        uiInfoMgr.txtAltreInfo.text = Languages.instance.infoAltreInfo2[UI_Mgr.instance.lingua].Replace("AAA",myItem.shot_desctiption).Replace("BBB",myItem.shot_month + " " + myItem.shot_year) + sizemb + "\n" + ((myItem.type.ToUpper() == "VIDEO") ? Languages.instance.infoAltreInfo3[UI_Mgr.instance.lingua] + myItem.info_length.ToString() : string.Empty);
        if (uiInfoMgr.txtAltreInfoDuration != null)
        {
            uiInfoMgr.txtAltreInfoDuration.text = (myItem.type.ToUpper() == "VIDEO") ? myItem.info_length.ToString() : string.Empty;
        }
        if (uiInfoMgr.txtAltreInfoSize != null)
        {
            uiInfoMgr.txtAltreInfoSize.text = sizemb;
        }
        

        uiInfoMgr.txtInfoCategory.text = UI_Mgr.instance.txtGalleryTitle.text.ToUpper();
        // The key is "GALLERY-" plus the uppercased gallery title. The dictionary indexer throws
        // KeyNotFoundException if no entry has that key.
        uiInfoMgr.imgInfoCategory.sprite = UI_Mgr.instance.categoryImage["GALLERY-" + UI_Mgr.instance.txtGalleryTitle.text.ToUpper()];

        // Recording this item and its panel lets the next ShowInfoContent call from any item hide
        // this panel first.
        UI_Mgr.instance.goItemSelected = gameObject;
        UI_Mgr.instance.goItemInfoPanelSelected = goCanvasInfo;
        
        // InitItem runs before the panel is activated, so the buttons already match the file state
        // when the panel appears.
        InitItem();

        goCanvasInfo.SetActive(true);
        // DownloadCover only arms a 0.1 second timer; Update then calls SetDownloadCover when the
        // timer runs out.
        StartCoroutine(DownloadCover());
    }

    public void NextItem()
    {
        // Example with three entries: from page 2 the index becomes 3, which exceeds Count - 1 =
        // 2, so it wraps to 0. With an empty list the index lands on 0 and the indexer throws.
        selectedItemsPage++;
        if (selectedItemsPage > (myItems.Count - 1))
        {
            selectedItemsPage = 0;
        }
        myItem = myItems[selectedItemsPage];
        if (myItem.type == "video")
        {
            imgItemPlay.sprite = UI_Mgr.instance.imgItemType[0];
        } else if (myItem.type == "photosphere")
        {
            imgItemPlay.sprite = UI_Mgr.instance.imgItemType[1];
        } else if (myItem.type == "gallery")
        {
            imgItemPlay.sprite = UI_Mgr.instance.imgItemType[2];
        }
    }

    public void PrewItem()
    {
        // Example with three entries: from page 0 the index becomes -1 and wraps to Count - 1 = 2.
        selectedItemsPage--;
        if (selectedItemsPage < 0)
        {
            selectedItemsPage = myItems.Count-1;
        }
        myItem = myItems[selectedItemsPage];
        if (myItem.type == "video")
        {
            imgItemPlay.sprite = UI_Mgr.instance.imgItemType[0];
        }
        else if (myItem.type == "photosphere")
        {
            imgItemPlay.sprite = UI_Mgr.instance.imgItemType[1];
        }
        else if (myItem.type == "gallery")
        {
            imgItemPlay.sprite = UI_Mgr.instance.imgItemType[2];
        }
    }

    void SetDownloadCover()
    {
        if (!File.Exists(myItem.local_cover_path) || PlayerPrefs.GetString(myItem.local_cover_path, "0") != myItem.local_cover_timestamp)
        {
            if (File.Exists(myItem.local_cover_path))
            {
                File.Delete(myItem.local_cover_path);
            }
            wwwCover = new WWW(AmazonS3Url.instance.prepareRequest(myItem.remote_cover_path)); 
        }
        else
        {
            wwwCover = new WWW("file://" + myItem.local_cover_path);
        }

        // The flag and the non-null request together let Update process the result once, since
        // Update clears both afterward.
        downloadingCover = true;
        // The category image is requested only when a remote path is given. Otherwise
        // categoryImage gets no entry for this item's id.
        if (!string.IsNullOrEmpty(myItem.remote_image_category_path))
        {
            if (!File.Exists(myItem.local_image_category_path) || (PlayerPrefs.GetString(myItem.local_image_category_path, "0") != myItem.local_image_category_timestamp))
            {
                if (File.Exists(myItem.local_image_category_path))
                {
                    File.Delete(myItem.local_image_category_path);
                }
                wwwCategory = new WWW(AmazonS3Url.instance.prepareRequest(myItem.remote_image_category_path));
            }
            else
            {
                wwwCategory = new WWW("file://" + myItem.local_image_category_path);
            }


            downloadingCategory = true;
        }

        // Extra covers start only after the main requests have been created.
        StartCoroutine(DownloadSubCover(0));
    }

    /// <summary>
    /// Loads covers for myItems entries 1 to Count - 1, keeping at most one request in flight. Each
    /// loop step waits until Update has consumed and nulled wwwSubCover. subCoverID tells Update
    /// which slot the finished texture belongs to. Only file existence is checked here, not the
    /// stored timestamp.
    /// </summary>
    public IEnumerator DownloadSubCover(int _index)
    {
        int index = 0;
        foreach (JSONParser.item item in myItems)
        {
            if (index == 0)
            {
                index++;
                continue;
            }
            while (wwwSubCover != null)
            {
                yield return null;
            }

            subCoverID = index;
            if (!File.Exists(myItems[index].local_cover_path))
            {
                wwwSubCover = new WWW(AmazonS3Url.instance.prepareRequest(item.remote_cover_path));
            }
            else
            {
                wwwSubCover = new WWW("file://" + item.local_cover_path);
            }
            downloadingSubCover = true;
            index++;
        }
    }

    /// <summary>
    /// Arms time2Download. Update counts it down and calls SetDownloadCover on a later frame,
    /// outside this coroutine.
    /// </summary>
    public IEnumerator DownloadCover()
    {
        time2Download = 0.1f;
        yield break;
    }

    /// <summary>
    /// Reloads the cover from disk into wwwCover, but logs an error and stops if the file is
    /// missing. downloadingCover is not set here, so Update leaves this request alone.
    /// </summary>
    IEnumerator ApplyCover()
    {
        if (!File.Exists(myItem.local_cover_path))
        {
            Debug.LogError("FILE DELLA COVER NON TROVATO " + myItem.local_cover_path);
            yield break;
        }

        wwwCover = new WWW("file://" + myItem.local_cover_path);

        yield break;
    }

    /// <summary>
    /// Update handles wwwCover only while downloadingCover is also true. Both are cleared once the
    /// texture is applied.
    /// </summary>
    WWW wwwCover;
    bool downloadingCover;

    /// <summary>
    /// wwwCoverInfo holds the preview request for the info panel. wwwCategory holds the category
    /// image request and is paired with downloadingCategory.
    /// </summary>
    WWW wwwCoverInfo;
    WWW wwwCategory;
    bool downloadingCategory;


    /// <summary>
    /// A single slot for extra-cover requests, which DownloadSubCover refills only after Update
    /// sets it to null.
    /// </summary>
    WWW wwwSubCover;
    bool downloadingSubCover;
    int subCoverID;
    /// <summary>
    /// onItem is set by SetGazedAt and drives the hover scale in Update.
    /// </summary>
    bool onItem;

    /// <summary>
    /// These fields mirror the regular download fields for the 4K file and are handled by the _4k
    /// methods and the 4K block in Update.
    /// </summary>
    WebClient webClient_4k;
    bool isCancelled_4k;
    bool isDownloading_4k;
    bool isDownloadCompleted_4k;
    public float progressDownload_4k;

    void Awake()
    {
        instance = this;
        // When no panel is assigned, it is taken from the parent's Hotspot_Mgr, so the parent must
        // then carry that component and a non-null uiinfomgr.
        if (goCanvasInfo == null)
        {
            goCanvasInfo = transform.parent.GetComponent<Hotspot_Mgr>().uiinfomgr.gameObject;
        }
        uiInfoMgr = goCanvasInfo.GetComponent<canvasInfo_mgr>();
        // This overwrites any list assigned in the Inspector.
        myItems = new List<JSONParser.item>();
        
    }
    
    void Start()
    {
        _gazed = false;
        diskspace = SimpleDiskUtils.DiskUtils.CheckAvailableSpace(true);
        _playme = false;
        // Both progress images start fully transparent and become visible only while _playme is
        // true.
        imgProgressBgd.color = new Color(imgProgressBgd.color.r, imgProgressBgd.color.g, imgProgressBgd.color.b, 0f);
        imgProgressColor.color = new Color(imgProgressColor.color.r, imgProgressColor.color.g, imgProgressColor.color.b, 0f);
        if (goCanvasInfo.activeSelf)
        {
            goCanvasInfo.SetActive(false);
        }

        // The buttons are set from the file state once at start; later changes come from
        // downloads, deletes and ShowInfoContent.
        InitItem();
    }

    public void InitItem()
    {
        // A content file counts as downloaded only under its _DONE name: "a/b.mp4" is checked as
        // "a/b_DONE.mp4". A partial download under the plain name therefore never counts.
        myItem.local_content_downloaded = File.Exists(myItem.local_content_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg"));
        myItem.local_content_4k_downloaded = File.Exists(myItem.local_content_4k_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg"));

        // Scale 3 matches the rest scale that Update lerps to for items whose parent name contains
        // "Circle".
        if (gameObject.name.Contains("circular"))
        {
            transform.localScale = new Vector3(3f, 3f, 3f);
        }

        // Downloaded: delete and play are shown, while download and streaming are hidden. Stop
        // stays visible only if a download is still running.
        if (myItem.local_content_downloaded)
        {
            Debug.Log("Il file esiste già");
            uiInfoMgr.goBtnDelete.SetActive(true);
            uiInfoMgr.goBtnPlay.SetActive(true);
            uiInfoMgr.goBtnPlay.GetComponent<Button>().interactable = true;
            uiInfoMgr.goBtnDownload.SetActive(false);
            uiInfoMgr.goBtnDownload.GetComponent<Button>().interactable = false;
            uiInfoMgr.goBtnPlayStream.SetActive(false);
            uiInfoMgr.pnlStream.SetActive(false);
            uiInfoMgr.goBtnStopDownload.SetActive(isDownloading);
        }
        else
        {
            Debug.Log("Il file NON esiste ancora");
            // Not enough space: download is shown but disabled together with its
            // _ControlInteraction, so gaze cannot trigger it either. Streaming is shown, disabled,
            // for videos only.
            if (myItem.info_mb > diskspace)
            {
                uiInfoMgr.goBtnDelete.SetActive(false);
                uiInfoMgr.goBtnPlay.SetActive(false);
                uiInfoMgr.goBtnPlay.GetComponent<Button>().interactable = false;
                uiInfoMgr.goBtnPlay.GetComponent<_ControlInteraction>().enabled = false;
                uiInfoMgr.goBtnDownload.SetActive(true);
                uiInfoMgr.goBtnDownload.GetComponent<Button>().interactable = false;
                uiInfoMgr.goBtnDownload.GetComponent<_ControlInteraction>().enabled = false;
                uiInfoMgr.goBtnPlayStream.SetActive((myItem.type == "video"));
                uiInfoMgr.pnlStream.SetActive((myItem.type == "video"));
                uiInfoMgr.goBtnPlayStream.GetComponent<Button>().interactable = false;
                uiInfoMgr.goBtnPlayStream.GetComponent<_ControlInteraction>().enabled = false;
                uiInfoMgr.goBtnStopDownload.SetActive(false);
            }
            else
            {
                // Enough space: while downloading, the play button is visible but not
                // interactable, because its image serves as the progress fill that Update sets.
                uiInfoMgr.goBtnDelete.SetActive(false);
                uiInfoMgr.goBtnPlay.SetActive(isDownloading);
                uiInfoMgr.goBtnPlay.GetComponent<Button>().interactable = !isDownloading;
                uiInfoMgr.goBtnDownload.SetActive(!isDownloading);
                uiInfoMgr.goBtnDownload.GetComponent<Button>().interactable = !isDownloading;
                // In this branch local_content_downloaded is already false, so streaming depends
                // only on the type being video.
                uiInfoMgr.goBtnPlayStream.SetActive((myItem.type == "video" && !myItem.local_content_downloaded));
                uiInfoMgr.pnlStream.SetActive((myItem.type == "video" && !myItem.local_content_downloaded));
                uiInfoMgr.goBtnPlayStream.GetComponent<Button>().interactable = true;
                uiInfoMgr.goBtnStopDownload.SetActive(isDownloading);
            }
        }

        //4k
        if (myItem.local_content_4k_downloaded)
        {
            Debug.Log("Il file 4K esiste già");
            uiInfoMgr.goBtn4KDelete.SetActive(true);
            uiInfoMgr.goBtn4KPlay.SetActive(true);
            uiInfoMgr.goBtn4KPlay.GetComponent<Button>().interactable = true;
            uiInfoMgr.goBtn4KDownload.SetActive(false);
            uiInfoMgr.goBtn4KDownload.GetComponent<Button>().interactable = false;
            uiInfoMgr.goBtn4KStopDownload.SetActive(isDownloading_4k);
        }
        else
        {
            Debug.Log("Il file 4K NON esiste ancora");
            // The 4K branch tests the same info_mb against free space as the regular file.
            if (myItem.info_mb > diskspace)
            {
                uiInfoMgr.goBtn4KDelete.SetActive(false);
                uiInfoMgr.goBtn4KPlay.SetActive(false);
                uiInfoMgr.goBtn4KPlay.GetComponent<Button>().interactable = false;
                uiInfoMgr.goBtn4KPlay.GetComponent<_ControlInteraction>().enabled = false;
                uiInfoMgr.goBtn4KDownload.SetActive(true);
                uiInfoMgr.goBtn4KDownload.GetComponent<Button>().interactable = false;
                uiInfoMgr.goBtn4KDownload.GetComponent<_ControlInteraction>().enabled = false;
                uiInfoMgr.goBtn4KStopDownload.SetActive(false);
            }
            else
            {
                uiInfoMgr.goBtn4KDelete.SetActive(false);
                uiInfoMgr.goBtn4KPlay.SetActive(isDownloading_4k);
                uiInfoMgr.goBtn4KPlay.GetComponent<Button>().interactable = !isDownloading_4k;
                uiInfoMgr.goBtn4KDownload.SetActive(!isDownloading_4k);
                uiInfoMgr.goBtn4KDownload.GetComponent<Button>().interactable = !isDownloading_4k;
                uiInfoMgr.goBtn4KStopDownload.SetActive(isDownloading_4k);
            }
        }
    }

    /// <summary>
    /// Has an effect only in VR mode. While the interface is loading, gaze is forced off and the
    /// progress opacity is reset.
    /// </summary>
    public void SetGazedAt(bool gazedAt)
    {
        if (UI_Mgr.instance._isVR)
        {
            if (!_InterfaceCommon.instance.isLoading)
            {
                _gazed = gazedAt;
                onItem = gazedAt;
            }
            else
            {
                _gazed = false;
                _alphaProgress = 0f;
                onItem = false;
            }
        }
    }

    /// <summary>
    /// Same VR and loading rules as SetGazedAt, but it drives the fill that opens the info panel.
    /// </summary>
    public void SetPlayMe(bool gazedAt)
    {
        if (UI_Mgr.instance._isVR)
        {
            if (!_InterfaceCommon.instance.isLoading)
            {
                _playme = gazedAt;
            }
            else
            {
                _playme = false;
                _alphaProgress = 0f;
            }
        }
    }

    /// <summary>
    /// -1 means idle. A positive value counts down in Update, and SetDownloadCover runs once when
    /// it reaches zero.
    /// </summary>
    float time2Download = -1;

    void Update()
    {

        if (btn2DContentInfo!=null)
        {
            // Re-evaluated every frame, so the 2D info button follows VR mode switches
            // immediately.
            btn2DContentInfo.gameObject.SetActive(!UI_Mgr.instance._isVR);
        }

        if (UI_Mgr.instance._isVR)
        {
            if (transform.parent.name.Contains("Circle"))
            {
                if (onItem)
                {
                    // Each frame moves deltaTime*2 of the remaining distance toward 3.5 while
                    // gazed, and deltaTime*4 back toward 3 otherwise. At 60 fps that is about 3.3%
                    // and 6.7% per frame.
                    transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(3.5f, 3.5f, 3.5f), Time.deltaTime * 2);
                }
                else
                {
                    transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(3f, 3f, 3f), Time.deltaTime * 4);
                }
            }
        }
        
        if (time2Download>0f)
        {
            time2Download -= Time.deltaTime;
            if (time2Download<=0)
            {
                time2Download = -1;
                SetDownloadCover();
            }
        }

        if (wwwCover != null)
        {
            if (downloadingCover && wwwCover.isDone)
            {
                downloadingCover = false;
                // The main cover is applied once per component. It goes to slot 0 of elencoImages
                // and to both shader texture properties.
                if (!isCoverLoaded)
                {
                    GetComponent<ItemMultiMaterial_Mgr>().elencoImages[0] = wwwCover.texture;
                    GetComponent<Renderer>().material.SetTexture("_TexMat1", wwwCover.texture);
                    GetComponent<Renderer>().material.SetTexture("_MainTex", wwwCover.texture);

                    isCoverLoaded = true;
                }
                // The bytes are saved and the timestamp recorded only when no file exists and the
                // request succeeded. A cover read from the local cache is not written again.
                if (!File.Exists(myItem.local_cover_path) && string.IsNullOrEmpty(wwwCover.error))
                {
                    File.WriteAllBytes(myItem.local_cover_path, wwwCover.bytes);
                    PlayerPrefs.SetString(myItem.local_cover_path, myItem.local_cover_timestamp);
                }
                wwwCover = null;
            }
        }

        if (wwwCategory != null)
        {
            if (downloadingCategory && wwwCategory.isDone)
            {
                downloadingCategory = false;
                // On success the sprite is cached under myItem.id and the file is written once. On
                // failure a transparent sprite is stored under the same id, so the key still
                // exists for later lookups.
                if (string.IsNullOrEmpty(wwwCategory.error))
                {
                    if (UI_Mgr.instance.categoryImage == null)
                    {
                        UI_Mgr.instance.categoryImage = new Dictionary<string, Sprite>();
                    }

                    if (!UI_Mgr.instance.categoryImage.ContainsKey(myItem.id))
                    {
                        UI_Mgr.instance.categoryImage.Add(myItem.id, Sprite.Create(wwwCategory.texture, new Rect(0, 0, wwwCategory.texture.width, wwwCategory.texture.height), new Vector2(0.5f, 0.5f)));
                    }

                    if (!File.Exists(myItem.local_image_category_path))
                    {
                        File.WriteAllBytes(myItem.local_image_category_path, wwwCategory.bytes);
                        PlayerPrefs.SetString(myItem.local_image_category_path, myItem.local_image_category_timestamp);
                    }
                }
                else
                {
                    if (Application.isEditor)
                    {
                        Debug.LogError("Immagine logo non trovata");
                    }
                    if (UI_Mgr.instance.categoryImage == null)
                    {
                        UI_Mgr.instance.categoryImage = new Dictionary<string, Sprite>();
                    }

                    if (!UI_Mgr.instance.categoryImage.ContainsKey(myItem.id))
                    {
                        UI_Mgr.instance.categoryImage.Add(myItem.id, UI_Mgr.instance.imgTransparent);
                    }
                }
                wwwCategory = null;
            }
        }

        if (wwwCoverInfo != null)
        {
            if (wwwCoverInfo.isDone)
            {
                // The preview sprite uses the full texture, with its pivot at the center.
                uiInfoMgr.imgPreview.sprite = Sprite.Create(wwwCoverInfo.texture, new Rect(0, 0, wwwCoverInfo.texture.width, wwwCoverInfo.texture.height), new Vector2(0.5f, 0.5f));
                wwwCoverInfo = null;
            }
        }
        if (wwwSubCover != null)
        {
            if (downloadingSubCover)
            {
                if (wwwSubCover.isDone)
                {
                    downloadingSubCover = false;
                    // Example: with elencoImages holding only the main cover (Count 1), subCoverID
                    // 1 exceeds Count - 1 = 0, so the texture is appended at index 1. Otherwise
                    // the existing slot is overwritten.
                    if (subCoverID > GetComponent<ItemMultiMaterial_Mgr>().elencoImages.Count - 1)
                    {
                        GetComponent<ItemMultiMaterial_Mgr>().elencoImages.Add(wwwSubCover.texture);
                    }
                    else
                    {
                        GetComponent<ItemMultiMaterial_Mgr>().elencoImages[subCoverID] = wwwSubCover.texture;
                    }

                    // Extra covers are written to disk, but no timestamp is stored for them,
                    // unlike the main cover and the category image.
                    if (!File.Exists(myItems[subCoverID].local_cover_path) && string.IsNullOrEmpty(wwwSubCover.error))
                    {
                        File.WriteAllBytes(myItems[subCoverID].local_cover_path, wwwSubCover.bytes);
                    }

                    
                    wwwSubCover = null;
                }
            }
        }

        if (_gazed)
        {
            // The fade runs at 2 per second, so going from 0.3 to 1 takes about 0.35 seconds. The
            // step is added after the check, so the value can pass 1 slightly.
            if (_alphaImage < 1f)
            {
                _alphaImage += Time.deltaTime * 2;
            }
        }
        else
        {
            if (_alphaImage > 0.3f)
            {
                _alphaImage -= Time.deltaTime * 2;
            }
        }
        imgItemPlay.color = new Color(imgItemPlay.color.r, imgItemPlay.color.g, imgItemPlay.color.b, _alphaImage);

        if (_playme)
        {
            if (_alphaProgress < 1f)
            {
                _alphaProgress += Time.deltaTime * 5;
            }

            if (_progressValue < 1f)
            {
                _progressValue += Time.deltaTime * _speedLoading;
                // OnBtn_ShowInfoContent resets _progressValue and clears _playme, so one
                // continuous gaze opens the panel once.
                if (_progressValue >= 1f)
                {
                    OnBtn_ShowInfoContent();
                }
            }
        }
        else
        {
            if (_alphaProgress > 0f)
            {
                // Unlike the icon, the progress images vanish at once when _playme drops.
                _alphaProgress = 0f;
            }
            _progressValue = 0f;
        }

        imgProgressBgd.color = new Color(imgProgressBgd.color.r, imgProgressBgd.color.g, imgProgressBgd.color.b, _alphaProgress);
        imgProgressColor.color = new Color(imgProgressColor.color.r, imgProgressColor.color.g, imgProgressColor.color.b, _alphaProgress);
        imgProgressColor.fillAmount = _progressValue;

        if (isDownloading)
        {
            uiInfoMgr.imgBtnPlay.fillAmount = progressDownload;
            // Example: progress 0.256 is shown as "26%" and fills the play image to 0.256.
            uiInfoMgr.txtDownloadProgress.text = Mathf.RoundToInt(progressDownload * 100).ToString() + "%";
        } else
        {
            // The cancel flag is checked before the completion flag. Completed sets both on a
            // cancel or error, so this branch runs first and refreshes the buttons.
            if (isCancelled)
            {
                isCancelled = false;
                InitItem();
            } else
            {
                if (isDownloadCompleted)
                {
                    isDownloadCompleted = false;
                    // Finished downloads are renamed to their _DONE name, which is what InitItem
                    // treats as downloaded. Exceptions from the move are caught and discarded, and
                    // InitItem then shows whatever file state exists.
                    if (myItem.local_content_path.Contains("_DONE."))
                    {
                        Debug.LogError("C'è qualcosa che non va");
                    }

                    try
                    {
                        Debug.Log("***** RINOMINO " + myItem.local_content_path + " con " + myItem.local_content_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg"));
                        File.Move(myItem.local_content_path, myItem.local_content_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg"));
                    }
                    catch (System.Exception)
                    {

                    }
                    
                    uiInfoMgr.imgBtnPlay.fillAmount = 1;
                    uiInfoMgr.imgBtnPlay.raycastTarget = true;
                    Debug.Log("<color=orange>FILE CREATO CON SUCCESSO</color>");
                    InitItem();
                }
            }
        }



        //4K
        if (isDownloading_4k)
        {
            // The 4K block repeats the regular flow using the _4k flags, the 4K play image and the
            // 4K content path.
            uiInfoMgr.imgBtn4KPlay.fillAmount = progressDownload_4k;
            uiInfoMgr.txt4KDownloadProgress.text = Mathf.RoundToInt(progressDownload_4k * 100).ToString() + "%";
        }
        else
        {
            if (isCancelled_4k)
            {
                isCancelled_4k = false;
                InitItem();
            }
            else
            {
                if (isDownloadCompleted_4k)
                {
                    isDownloadCompleted_4k = false;
                    if (myItem.local_content_4k_path.Contains("_DONE."))
                    {
                        Debug.LogError("C'è qualcosa che non va");
                    }

                    try
                    {
                        Debug.Log("***** RINOMINO " + myItem.local_content_4k_path + " con " + myItem.local_content_4k_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg"));
                        File.Move(myItem.local_content_4k_path, myItem.local_content_4k_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg"));
                    }
                    catch (System.Exception)
                    {

                    }

                    uiInfoMgr.imgBtn4KPlay.fillAmount = 1;
                    uiInfoMgr.imgBtn4KPlay.raycastTarget = true;
                    Debug.Log("<color=orange>FILE 4K CREATO CON SUCCESSO</color>");
                    InitItem();
                }
            }
        }


    }

    public void OnBtn_ShowInfoContent()
    {
        // Clearing the gaze state stops Update from filling the bar again and re-triggering this
        // call on the next frame.
        _progressValue = 0f;
        _gazed = false;
        _playme = false;

        if (UI_Mgr.instance.pnlInfoCOMMON.activeSelf)
        {
            UI_Mgr.instance.pnlInfoCOMMON.SetActive(false);
        }

        SoundsMgr.instance.sndClick.Play();

        // Gallery items navigate to a new gallery through UI_Mgr instead of opening the info
        // panel.
        if (myItem.type != "gallery")
        {
            ShowInfoContent();
        }
        else
        {
            Debug.Log("<color=orange>AVVIO UNA NUOVA GALLERY</color>");
            UI_Mgr.instance.goItemSelected = gameObject;
            UI_Mgr.instance.GoToGallery();
        }
    }

    /// <summary>
    /// Rejects a certificate with a name mismatch or no certificate at all. If there are no policy
    /// errors, it accepts. For each chain status other than RevocationStatusUnknown, it rebuilds
    /// the chain with online revocation checks over the whole chain and a one-minute retrieval
    /// timeout, and any failed build makes the result false.
    /// </summary>
    public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
        bool isOk = true;
        if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) != 0 || (sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
        {
            return false;
        }
        // If there are errors in the certificate chain, look at each error to determine the cause.
        if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
        {
            for (int i = 0; i < chain.ChainStatus.Length; i++)
            {
                if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new System.TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                    bool chainIsValid = chain.Build((X509Certificate2)certificate);
                    if (!chainIsValid)
                    {
                        isOk = false;
                    }
                }
            }
        }
        return isOk;
    }

    /// <summary>
    /// Ensures the folder exists, installs the certificate callback, creates a new WebClient wired
    /// to ProgressChanged and Completed, switches the panel into its downloading layout, and starts
    /// the transfer without waiting for it. The handlers only set fields, and Update turns them
    /// into UI changes.
    /// </summary>
    public IEnumerator DownloadContentNet()
    {

        Debug.Log("<color=orange>DOWNLOAD CONTENT</color>");
        FireBase_Analytics.instance.OnDownloadVideo(myItem.title);

        isDownloading = false;
        isCancelled = false;

        Debug.Log("<color=orange>FOLDER = </color>" + myItem.local_folder + "\n" + myItem.local_content_path);
        if (!Directory.Exists(myItem.local_folder))
        {
            Debug.Log("<color=orange>La cartella non esiste, la creo</color>");
            Directory.CreateDirectory(myItem.local_folder);
        }

        // ServicePointManager is process-wide, so this callback applies to every later request
        // that goes through it, not just this download.
        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);

        webClient = new WebClient();
        webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Completed);
        webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);

        string url_remote_video = myItem.remote_content_path;
        string url_local_video = myItem.local_content_path;

        // The flag is set before the transfer starts, so Update shows progress from the next
        // frame.
        isDownloading = true;

        uiInfoMgr.goBtnPlay.SetActive(true);
        uiInfoMgr.imgBtnPlay.raycastTarget = false;

        uiInfoMgr.goBtnDownload.SetActive(false);
        uiInfoMgr.goBtnStopDownload.SetActive(true);
        uiInfoMgr.goBtnDownload.GetComponent<Button>().interactable = false;
        uiInfoMgr.goBtnPlay.GetComponent<Button>().interactable = false;

        // The file is written under the plain local path and renamed to its _DONE name only after
        // Update sees a successful completion.
        webClient.DownloadFileAsync(new System.Uri(AmazonS3Url.instance.prepareRequest(url_remote_video)), url_local_video);
        yield return null;
    }

    public void StopDownloadContentNet()
    {
        if (webClient !=null)
        {
            // CancelAsync makes WebClient raise DownloadFileCompleted with Cancelled true, so
            // Completed deletes the partial file and sets isCancelled.
            webClient.CancelAsync();
        }
    }

    void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        // WebClient reports -1 when the total size is unknown, which gives 0 here. Example: 25 MB
        // of 100 MB gives 0.25.
        progressDownload = e.TotalBytesToReceive > 0 ? (float)e.BytesReceived / e.TotalBytesToReceive : 0;
    }

    void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        // On cancel or error, the partial plain-named file is deleted, so no stale content remains
        // under the path the next download writes to.
        if (e.Cancelled || e.Error != null)
        {
            Debug.Log("<color=red>DOWNLOAD CANCELLATO</color> " + e.Error);
            string filePath = myItem.local_content_path;
            Debug.Log("<color=red>STATO FILE</color>" + filePath + " = " + File.Exists(filePath));
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            isCancelled = true;
        }
        isDownloading = false;
        isDownloadCompleted = true;
    }



    /// <summary>
    /// Same flow as DownloadContentNet for the 4K remote and local paths, with its own WebClient
    /// and _4k handlers. isCancelled_4k is not cleared here.
    /// </summary>
    public IEnumerator DownloadContentNet_4k()
    {

        Debug.Log("<color=orange>DOWNLOAD CONTENT 4K</color>");
        FireBase_Analytics.instance.OnDownloadVideo(myItem.title);

        isDownloading_4k = false;

        Debug.Log("<color=orange>FOLDER = </color>" + myItem.local_folder + "\n" + myItem.local_content_path);
        if (!Directory.Exists(myItem.local_folder))
        {
            Debug.Log("<color=orange>La cartella non esiste, la creo</color>");
            Directory.CreateDirectory(myItem.local_folder);
        }

        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);

        webClient_4k = new WebClient();
        webClient_4k.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Completed_4k);
        webClient_4k.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged_4k);

        string url_remote_video = myItem.remote_content_4k_path;
        string url_local_video = myItem.local_content_4k_path;

        isDownloading_4k = true;

        uiInfoMgr.goBtn4KPlay.SetActive(true);
        uiInfoMgr.imgBtn4KPlay.raycastTarget = false;

        uiInfoMgr.goBtn4KDownload.SetActive(false);
        uiInfoMgr.goBtn4KStopDownload.SetActive(true);
        uiInfoMgr.goBtn4KDownload.GetComponent<Button>().interactable = false;
        uiInfoMgr.goBtn4KPlay.GetComponent<Button>().interactable = false;

        webClient_4k.DownloadFileAsync(new System.Uri(AmazonS3Url.instance.prepareRequest(url_remote_video)), url_local_video);
        yield return null;
    }

    public void StopDownloadContentNet_4k()
    {
        if (webClient_4k != null)
        {
            webClient_4k.CancelAsync();
        }
    }

    void ProgressChanged_4k(object sender, DownloadProgressChangedEventArgs e)
    {
        progressDownload_4k = e.TotalBytesToReceive > 0 ? (float)e.BytesReceived / e.TotalBytesToReceive : 0;
    }

    /// <summary>
    /// Mirrors Completed for the 4K path and flags.
    /// </summary>
    void Completed_4k(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        if (e.Cancelled || e.Error != null)
        {
            Debug.Log("<color=red>DOWNLOAD 4k CANCELLATO</color> " + e.Error);
            string filePath = myItem.local_content_4k_path;
            Debug.Log("<color=red>STATO FILE</color>" + filePath + " = " + File.Exists(filePath));
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            isCancelled_4k = true;
        }
        isDownloading_4k = false;
        isDownloadCompleted_4k = true;
    }


    /// <summary>
    /// Clears downloadCover and, on cancel or error, removes any partial cover file before
    /// returning.
    /// </summary>
    void CompletedCover(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        downloadCover = false;
        if (e.Cancelled || e.Error != null)
        {

            Debug.Log("<color=red>DOWNLOAD CANCELLATO</color>");
            if (File.Exists(myItem.local_cover_path))
            {
                File.Delete(myItem.local_cover_path);
            }

            return;
        }

        Debug.Log("<color=orange>FILE CREATO CON SUCCESSO</color>");

    }

    /// <summary>
    /// Deletes the _DONE file of the regular or 4K content, chosen by _is4K, but only when the
    /// item's folder exists. InitItem always runs afterward so the buttons match the disk.
    /// </summary>
    public IEnumerator DeleteContent(bool _is4K = false)
    {

        if (Directory.Exists(myItem.local_folder))
        {
            string _localpath = myItem.local_content_path;
            if (_is4K)
            {
                _localpath = myItem.local_content_4k_path;
            }
            if (File.Exists(_localpath.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg")))
            {
                File.Delete(_localpath.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg"));
                Debug.Log("<color=orange>Il file è stato eliminato</color>");
            }
        }
        else
        {
            Debug.Log("<color=orange>La cartella non esiste</color>");
        }
        InitItem();
        yield return null;
    }

    /// <summary>
    /// Disposes any WebClients this item created, then forces a garbage collection and unloads
    /// unreferenced assets. Disabling many items at once repeats that work for each one.
    /// </summary>
    void OnDisable()
    {
        if (webClient != null)
        {
            webClient.Dispose();
        }
        if (webClient_4k != null)
        {
            webClient_4k.Dispose();
        }
        if (webClientCover != null)
        {
            webClientCover.Dispose();
        }

        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
