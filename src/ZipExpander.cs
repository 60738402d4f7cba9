/*
 * Unpacks a zip bundled with the app into a folder under persistentDataPath once, then raises
 * isUnzipped. A PlayerPrefs key named after the folder marks a finished extraction, and while it
 * exists later launches skip the work. In the editor, or with sovrascrivi set, the key is deleted
 * so every run extracts again. Start copies the zip out of the package, then Espandi unpacks it
 * beside itself and deletes it.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.Collections;
using System.IO;
using UnityEngine;

public class ZipExpander : MonoBehaviour
 {
    public static ZipExpander instance;
    public bool sovrascrivi;

    WWW www;
    [HideInInspector]
    public bool isUnzipped;
    public string folderName;
    public string fileName;
    
    void Awake ()
    {
        instance = this;
        // Without a folder or file name there is nothing to do, so isUnzipped is set at once.
        if (string.IsNullOrEmpty(folderName))
        {
            Debug.Log("<color=white>[ZIP] NESSUNA CARTELLA DA USARE</color>");
            isUnzipped = true;
            return;
        }
        if (string.IsNullOrEmpty(fileName))
        {
            Debug.Log("<color=white>[ZIP] NESSUN FILE DA SCOMPATTARE</color>");
            isUnzipped = true;
            return;
        }
	}

    IEnumerator Start()
    {
        if (Application.isEditor || sovrascrivi)
        {
            PlayerPrefs.DeleteKey(folderName);
        }

        // The key's stored value is never read; only its presence counts.
        if (!PlayerPrefs.HasKey(folderName))
        {
            string myFolder = Application.dataPath + "/" + folderName;
            
            if (Application.isEditor)
            {
                myFolder = Application.dataPath + "/StreamingAssets/" + folderName;
            }
            if (!Directory.Exists(Application.persistentDataPath + "/" + folderName))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + folderName);
            }

            Debug.Log("<color=white>[ZIP] CREO LA CARTELLA " + Application.persistentDataPath + "/" + folderName + "</color>");
            // The jar:file URL reads from inside the Android package, where bundled assets are not
            // plain files; the editor reads the folder under StreamingAssets.
            WWW loadDB = new WWW(Application.isEditor ? "file://" + myFolder + "/" + fileName : "jar:file://" + Application.dataPath + "!/assets/" + folderName + "/" + fileName);
            if (loadDB != null)
            {
                while (!loadDB.isDone) yield return 0;

                // Without the package data nothing is marked done, so the next launch tries again.
                if (!string.IsNullOrEmpty(loadDB.error))
                {
                    Debug.LogError("[ZIP] " + loadDB.error);
                    yield break;
                }

                // Writes the downloaded bytes into the target folder, replacing any earlier copy,
                // so Espandi finds the zip there.
                File.WriteAllBytes(Application.persistentDataPath + "/" + folderName + "/" + fileName, loadDB.bytes);
            }

            Espandi();

            // Set only after Espandi returns, so an exception while unpacking leaves the key unset
            // and the next launch retries.
            PlayerPrefs.SetString(folderName, "done");

            Debug.Log("<color=white>[ZIP] ESTRATTI I DATI DA " + fileName + "</color>");
        }

        yield return null;

        isUnzipped = true;
    }
    
    private void Espandi()
    {
        string filePath = (Application.persistentDataPath + "/" + folderName + "/" + fileName);
        if (File.Exists(filePath))
        {
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(filePath)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Path.GetFileName returns empty for entries ending in a slash, so pure
                    // directory entries are skipped. Their folders are made when a file inside
                    // them is written.
                    string directoryName = Path.GetFileName(theEntry.Name);
                    if (directoryName != string.Empty)
                    {
                        // Entry names are joined as they are: "img/a.png" becomes
                        // <persistent>/<folder>/img/a.png, and <persistent>/<folder>/img is
                        // created first.
                        string fileNameToUnzip = Application.persistentDataPath + "/" + folderName + "/" + theEntry.Name;
                        string pathToCreate = fileNameToUnzip.Substring(0, fileNameToUnzip.LastIndexOf("/")); // togliamo il nome del file per crearci la directory
                        if (!Directory.Exists(pathToCreate))
                        {
                            Directory.CreateDirectory(pathToCreate);
                        }
                        // File.Create overwrites an existing file. The loop copies the entry in
                        // 2048-byte chunks until Read returns 0 at its end.
                        using (FileStream streamWriter = File.Create(fileNameToUnzip))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // The zip is deleted after extraction, so a retry needs Start to copy it out again.
            File.Delete(filePath);
        }
    }
}
