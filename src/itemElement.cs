/// <summary>
/// Plain data holder for one item's text, file name, location and duration, plus a tick count and
/// ready flag. It has no logic.
/// </summary>
public class itemElement
{

    public string _itemType;
    public string _itemFileName;
    public string _itemFileDuration;
    public string _itemTitle;
    public string _itemSubTitle;
    public string _itemDescription;
    public string _itemAltreInfo;
    public string _itemFileUrl;
    public string _itemFileFolder;
    public string _itemFilePath;
    public string _itemAPT { get; set; }
    public long _ticks;
    public bool fileReady;
}
