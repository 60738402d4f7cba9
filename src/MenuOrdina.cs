/*
 * Lays out the children of this object as a fan of Y rotations and relays actions to them.
 * LeggiItems must run first: it rebuilds listaItems from the current children, and ApplyCover,
 * SetPins and the S-key sort use that list. ApplyBgdCover is a coroutine that loads the home
 * background from a local copy when PlayerPrefs shows it is current, and from a request URL
 * otherwise.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class MenuOrdina : MonoBehaviour
{
	#region Variabili

	public static MenuOrdina instance;

	public int type;

	public List<GameObject> listaItems;

	#endregion
	
	#region Unity Main Functions

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Crea un HostSpot Figlio della Sfera
	/// </summary>
	public GameObject CreaHotSpot(string _name)
	{
		var tempGo = new GameObject();

		tempGo.transform.SetParent(transform);
		// New hotspots start 3 units below this object's origin, unrotated and at unit scale.
		tempGo.transform.localPosition = new Vector3(0, -3, 0);
		tempGo.transform.localEulerAngles = Vector3.zero;
		tempGo.transform.localScale = Vector3.one;

		tempGo.name = _name;

		return tempGo;
	}

	/// <summary>
	/// Legge i figli trovati
	/// </summary>
	public void LeggiItems()
	{
		listaItems = new List<GameObject>();

		foreach (Transform child in transform)
			listaItems.Add(child.gameObject);

		// The default step spreads the items over 180 degrees. Type 0 or 1 fixes the step at 50 or
		// about 25.7, and with fewer than 7 items the step grows by a quarter.
		float rot = 180f/listaItems.Count;

		if (type == 0)
		{
			rot = 50;
		}
		else if (type == 1)
		{
			rot = 25.714285f;
		}

		if (listaItems.Count < 7)
		{
			rot *= 1.25f;
		}

		var disp = listaItems.Count % 2 == 1;

		var a = 0;
		bool pos = false;
		foreach (var t in listaItems)
		{
			int mult;
			if (pos)
			{
				mult = 1;
				pos = !pos;
			}
			else
			{
				mult = -1;
				pos = !pos;
			}

			// Items alternate left and right of centre. With 4 items the step is 45, or 56.25
			// after the quarter, giving angles -28.125, 28.125, -84.375 and 84.375. Odd counts add
			// half a step, so the first item sits at 0.
			var offset = mult * a / 2f - (pos ? 0.5f : 0);
			t.transform.localEulerAngles = new Vector3(0, ((offset + (disp ? 0.5f : 0)) * rot), 0);
			a++;
		}
	}
	
	/// <summary>
	/// Applica l'immagine nel cliccabile
	/// </summary>
	public void ApplyCover()
	{
		foreach (var item in listaItems)
		{
			item.BroadcastMessage("SetDownloadCover", SendMessageOptions.DontRequireReceiver);
		}
	}

	public System.Collections.IEnumerator ApplyBgdCover()
	{
		string url;

		// The cached file is used only when the value stored under homeBgPath equals the
		// database's updated value.
		if (PlayerPrefs.GetString(JSONParser.instance.myDB.homeBgPath, "0") == JSONParser.instance.myDB.updated.ToString()
			&& System.IO.File.Exists(Application.persistentDataPath + "/WR/bgd.jpg"))
		{
			url = "file://" + Application.persistentDataPath + "/WR/bgd.jpg";
			
			if (Application.isEditor)
				Debug.Log("<color=orange>Carico il BGD della HALL da LOCAL</color>");
		}
		else
		{
			url = AmazonS3Url.instance.prepareRequest(JSONParser.instance.myDB.homeBgPath);

			if (Application.isEditor)
				Debug.Log("<color=orange>Carico il BGD della HALL da WEB</color>");
		}

		WWW www = new WWW(url);

		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("[ApplyBgdCover] " + www.error);
			yield break;
		}

		Debug.Log("APPLICO IMMAGINE DI SFONDO NELLA HALL");

		Texture2D bgd = www.texture;
		UI_Mgr.instance.mtHomeBgd.SetTexture("_MainTex", bgd);
		UI_Mgr.instance.mtHomeBgdSfera.SetTexture("_MainTex", bgd);
		System.IO.File.WriteAllBytes(Application.persistentDataPath + "/WR/bgd.jpg", www.bytes);

		// Recording the version after the write makes the next call load the local file.
		PlayerPrefs.SetString(JSONParser.instance.myDB.homeBgPath, JSONParser.instance.myDB.updated.ToString());
	}
	
	/// <summary>
	/// Applica le pins
	/// </summary>
	public void SetPins()
	{
		foreach (var item in listaItems)
		{
			item.BroadcastMessage("SetPins", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.S))
		{
			listaItems.Sort((a, b) => string.Compare(a.name, b.name));
		}
	}

	#endregion
}
